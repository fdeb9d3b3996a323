using LorsaRa.Products.Specifications;

namespace AlvoNor.Products
{
  /// <summary>
  /// Interface of specification that can be reversed.
  /// </summary>
  public interface IReversibleSpecification
  {
    /// <summary>
    /// Make the specification reversed.
    /// </summary>
    void Reverse();
  }
}
