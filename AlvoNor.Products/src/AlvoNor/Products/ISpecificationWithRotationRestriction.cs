using LorsaRa.Products.Specifications;

namespace AlvoNor.Products
{
  /// <summary>
  /// Does not extend ISpecification, so any type can implement it.
  /// </summary>
  public interface ISpecificationWithRotationRestriction
  {
    /// <summary>
    /// If product can change its value of rotation.
    /// </summary>
    bool CanRotate { get; }
  }
}
