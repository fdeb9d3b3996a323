/*
 * A specification listing its required siphons as string and integer pairs.
 */
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products
{
  public interface ISpecificationWithSiphon : ISpecification
  {
    System.Tuple<string, int>  [] RequiredSiphons { get; }
  }
}
