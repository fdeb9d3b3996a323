/*
 * EASY220 filter specification. It deserializes to a new instance and creates no 3D appearance
 * factory.
 */
#region Using Directives

using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

#endregion

namespace AlvoNor.Products.G3.EASY220.Filter
{
	public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification
	{
		public class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
		{
		    public override object CreateObject(IDeserializationData data)
		    {
		        return new Specification();
		    }
		}

		protected override IProductAppearanceFactory CreateModel3DFactory() => null;
	}
}
