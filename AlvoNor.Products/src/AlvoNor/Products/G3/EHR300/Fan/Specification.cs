/*
 * Specification for the EHR300 fan that hides the product regulator setting, accepts only DIGIREG
 * or MINIREG fan specifications as regulators, and provides no 3D model; the nested Activator
 * creates it on deserialization.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G9.DIGIREG.Fan;
using AlvoNor.Products.G9.MINIREG.Fan;
using System.Collections.Generic;

namespace AlvoNor.Products.G3.EHR300.Fan
{
    public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
    {
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                // The inherited settings list minus ProductRegulatorProperty, so that setting is
                // not offered for this fan.
                return base.SettingsProperties.Except(ProductRegulatorProperty);
            }
        }

        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // Any other specification, including null, is rejected because both type checks fail.
            return (specification is G9.DIGIREG.Fan.Specification) ||
                   (specification is G9.MINIREG.Fan.Specification);
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }
        public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
