/*
 * Specification for the EHR325 filter; its only changes to the base filter specification are a
 * null 3D appearance factory and its own deserialization activator.
 */
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.Properties;

namespace AlvoNor.Products.G3.EHR325.Filter
{
    public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification
    {
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
