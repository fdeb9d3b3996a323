/*
 * Filter specification for this line that keeps all base behaviour except the 3D appearance
 * factory, which it replaces with null; the nested activator returns a new instance for
 * deserialization.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G3.LORVILIA.Filter;

namespace AlvoNor.Products.G3.LORVILIA.Filter
{
	public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification
	{
		#region New-Methods

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}

		#endregion

		public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
		{
			#region IActivator Members

			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}

			#endregion
		}
	}
}
