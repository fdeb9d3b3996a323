using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.RADB.Recuperator
{
    /// <summary>
    /// Represents the specification (catalog entry data) of a recuperator
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
    {
        #region Protected Methods

        /// <summary>
        /// No 3D model is produced for this recuperator.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory() => null;

        #endregion
    }
}
