/*
 * Specification for the EHR300 recuperator component with no 3D model factory; the parameterless
 * constructor lets the nested Activator create an instance when stored data is deserialized.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.EHR300.Recuperator
{
    public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
    {
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }

        public Specification()
        {
        }
    }
}
