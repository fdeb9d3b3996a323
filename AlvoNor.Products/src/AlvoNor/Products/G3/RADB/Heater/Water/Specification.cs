using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.RADB.Heater.Water
{
    /// <summary>
    /// Represents the specification (catalog entry data) of a water heater
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification
    {
        #region Protected Methods

        /// <summary>
        /// No 3D model is produced for this water heater.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory() => null;

        #endregion
    }
}
