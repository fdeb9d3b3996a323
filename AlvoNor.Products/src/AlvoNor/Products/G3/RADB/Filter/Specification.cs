using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.RADB.Filter
{
    /// <summary>
    /// Represents the specification (catalog entry data) of a filter
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification
    {
        #region Protected Methods

        /// <summary>
        /// No 3D model is produced for this filter.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory() => null;

        #endregion
    }
}
