/*
 * A specification exposing its current construction design and the designs it allows.
 */
using System.Collections.Generic;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products
{
  public interface ISpecificationWithConstructionDesign : ISpecification
  {
    ConstructionDesign ConstructionDesign { get; }

    IEnumerable<ConstructionDesign> ValidConstructionDesigns { get; }
  }
}
