/*
 * Electric heater specification that accepts only one regulator type and creates no 3D model
 * factory.
 */
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.RADB.Heater.Electric
{
    /// <summary>
    /// Represents the specification (catalog entry data) of an electric heater
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification
    {
        #region Public Methods

        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // True only for a DIGIREG electric heater specification; null and every other type
            // give false.
            return specification is AlvoNor.Products.G9.DIGIREG.ElectricHeater.Specification;
        }

        #endregion
        #region Protected Methods

        protected override IProductAppearanceFactory CreateModel3DFactory() => null;

        #endregion
    }
}
