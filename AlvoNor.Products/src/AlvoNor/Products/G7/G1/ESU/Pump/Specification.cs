/*
 * Pump specification with no 3D appearance factory; the ESU valve specification accepts only pumps
 * of this type in IsValidPump.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G7.G1.ESU.Pump
{
	public class Specification : LorsaRa.Products.HVAC.Components.Pump.Specification
	{
		protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}

		/// <summary>
		/// Deserializes as this pump specification.
		/// </summary>
		public class Activator : ContextualSpecification.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Products.G7.G1.ESU.Pump.Specification();
			}
		}
	}
}
