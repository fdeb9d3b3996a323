/*
 * Specification for the EHR300 filter with no 3D model factory. Its FiltrationClass is what the
 * unit's inlet filter condition compares, and the nested Activator creates it on deserialization.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.EHR300.Filter
{
    public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification
    {
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
