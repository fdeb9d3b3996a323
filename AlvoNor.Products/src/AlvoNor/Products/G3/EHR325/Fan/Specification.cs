/*
 * Specification for the EHR325 fan: it hides the regulator setting from the base settings list,
 * accepts only DIGIREG and MINIREG fan specifications as regulators and supplies no 3D appearance
 * factory.
 */
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G3.EHR325.Actuator;
using AlvoNor.Products.G3.EHR325.Filter;
using AlvoNor.Products.G9.MINIREG.Fan;
using AlvoNor.Products.Properties;
using System.Collections.Generic;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.DIGIREG.Fan;

namespace AlvoNor.Products.G3.EHR325.Fan
{
    public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
    {
        /// <summary>
        /// Lists the base settings except ProductRegulatorProperty, so that property is not offered
        /// for this fan.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                return base.SettingsProperties.Except(ProductRegulatorProperty);
            }
        }

        /// <summary>
        /// The is checks also accept subclasses, so EHR325.Regulator.Specification, which derives
        /// from the DIGIREG fan specification, is valid here; any other specification, or null,
        /// gives false.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            return specification is AlvoNor.Products.G9.DIGIREG.Fan.Specification || specification is AlvoNor.Products.G9.MINIREG.Fan.Specification;
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
