/*
 * Electric heater specification that limits which regulators fit and supplies no 3D appearance
 * factory. IsValidRegulator accepts only the DIGIREG, MINIREG and Universal electric heater
 * specifications.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.CADB_S.Heater.Electric
{
    /// <summary>
    /// Heater with electric Specification.      
    /// </summary>    
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification
    {
        public override bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification)
        {
            // Any other specification type, and null, fails every is test, so the method returns
            // false for it.
            return specification is AlvoNor.Products.G9.DIGIREG.ElectricHeater.Specification || 
                specification is AlvoNor.Products.G9.MINIREG.ElectricHeater.Specification||
                specification is AlvoNor.Products.G9.Universal.ElectricHeater.Specification;
        }

        #region Methods
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        #endregion Methods

        #region Nested Types

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }

        #endregion Nested Types
    }
}
