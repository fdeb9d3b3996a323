using LorsaRa.Common.XML;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// Base of the data of compound specifications (units): the components of the owner are
    /// listed by <see cref="ProductContent"/>.
    /// </summary>
    public abstract class CompoundSpecificationData : Data
    {
        #region Properties

        /// <summary>The component products, in flow order where the subclass has one; none by default.</summary>
        public virtual IEnumerable<Product> ProductContent => Enumerable.Empty<Product>();

        #endregion

        #region Class Activator

        public new abstract class Activator : Data.Activator
        {
        }

        #endregion
    }
}
