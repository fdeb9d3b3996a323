/*
 * Specifies the Duovent electric heater, which accepts only a G9 DIGIREG electric heater
 * specification as its regulator; any other type, and null, fails the type test.
 * CreateModel3DFactory returns null, so no 3D appearance factory is supplied. The nested Activator
 * returns a new instance for deserialization.
 */
using AlvoNor.Products.G9.DIGIREG.ElectricHeater;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.Duovent.Heater.Electric
{
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification
    {
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            return specification is AlvoNor.Products.G9.DIGIREG.ElectricHeater.Specification;
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
