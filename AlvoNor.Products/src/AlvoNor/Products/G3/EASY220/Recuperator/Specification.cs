/*
 * EASY220 recuperator specification. It deserializes to a new instance, reports ByPassOnInlet as
 * false, and creates no 3D appearance factory.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.EASY220.Recuperator
{
	public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
	{
		public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
		{
		    public override object CreateObject(IDeserializationData data)
		    {
		        return new Specification();
		    }
		}

		public override bool ByPassOnInlet => false;

		protected override IProductAppearanceFactory CreateModel3DFactory() => null;
	}
}
