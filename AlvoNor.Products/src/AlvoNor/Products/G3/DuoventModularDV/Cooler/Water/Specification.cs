/*
 * Water cooler specification whose Activator creates an empty instance on deserialization. Its
 * display name is the base name followed by a space and the DuoventModularDV resource text.
 * CreateModel3DFactory returns null, so no 3D appearance factory is supplied.
 */
using System;
using LorsaRa.Common.Connections;
using LorsaRa.Common.XML;
using AlvoNor.Products.Properties;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications.Flows;

namespace AlvoNor.Products.G3.DuoventModularDV.Cooler.Water
{
	public class Specification : LorsaRa.Products.HVAC.Components.Cooler.Water.Specification
	{
		public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Specification();
			}
		}

		public override string Name
		{
			get
			{
				return base.Name + " " + Resources.DuoventModularDV_SpecificationName;
			}
		}

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}
	}
}
