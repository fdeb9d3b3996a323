/*
 * A specification exposing its current construction and the constructions it allows.
 */
using System.Collections.Generic;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products
{
  public interface ISpecificationWithConstruction : ISpecification
  {
    Construction Construction { get; }

    IEnumerable<Construction> ValidConstructions { get; }
  }
}
