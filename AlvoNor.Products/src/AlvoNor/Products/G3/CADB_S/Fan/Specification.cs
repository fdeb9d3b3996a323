/*
 * Fan specification that narrows the inherited behaviour: it drops the regulator property from the
 * settings list, accepts only three regulator specification types and supplies no 3D appearance
 * factory.
 */
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.CADB_S.Fan
{
    /// <summary>
    /// Fan Specification.      
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
    {
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                // Leaves ProductRegulatorProperty out of the settings the base lists, so the
                // regulator cannot be chosen from them.
                return base.SettingsProperties.Except(ProductRegulatorProperty);
            }
        }

        public override bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification)
        {
            // Only DIGIREG, MINIREG and Universal fan specifications pass. Any other type, and
            // null, fails every is test and is rejected.
            return specification is AlvoNor.Products.G9.DIGIREG.Fan.Specification ||
                specification is AlvoNor.Products.G9.MINIREG.Fan.Specification||
                specification is AlvoNor.Products.G9.Universal.Fan.Specification;
        }

        #region Methods
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // Returns no 3D appearance factory for this fan.
            return null;
        }

        #endregion Methods


        #region Nested Types

        public class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }

        #endregion Nested Types
    }
}
