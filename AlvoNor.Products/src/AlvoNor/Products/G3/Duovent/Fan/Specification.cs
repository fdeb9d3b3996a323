/*
 * Specifies a Duovent fan that accepts only a G9 DIGIREG fan specification as its regulator and
 * supplies no 3D model factory. Its settings are the inherited ones minus the product regulator
 * property. The nested Activator returns a new instance for deserialization.
 */
using AlvoNor.Products.G9.DIGIREG.Fan;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System.Collections.Generic;

namespace AlvoNor.Products.G3.Duovent.Fan
{
    public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
    {
        public override IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> SettingsProperties
        {
            // Filters ProductRegulatorProperty out of the inherited settings list, so that
            // property is not offered as a setting.
            get { return base.SettingsProperties.Except(ProductRegulatorProperty); }
        }

        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            return specification is AlvoNor.Products.G9.DIGIREG.Fan.Specification;
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
