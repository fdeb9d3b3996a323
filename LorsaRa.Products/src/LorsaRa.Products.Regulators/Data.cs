using LorsaRa.Common.XML;

namespace LorsaRa.Products.Regulators
{
    /// <summary>
    /// Base of the data of regulators.
    /// </summary>
    public abstract class Data : Specifications.Data
    {
    }

    /// <summary>
    /// The data of a compound regulator: the regulator products it is made of.
    /// </summary>
    public abstract class CompoundData : Data
    {
        /// <summary>The regulator products; none by default.</summary>
        public virtual IEnumerable<Product> Components => Enumerable.Empty<Product>();
    }
}
