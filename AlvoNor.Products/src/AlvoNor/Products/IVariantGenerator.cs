/*
 * Contract for generating variants of an original product, either for a chosen set of options or
 * for the remaining ones, into a caller-supplied list.
 */
using LorsaRa.Products;
using LorsaRa.Common;
using System.Collections.Generic;

namespace AlvoNor.Products
{
  public interface IVariantGenerator
  {
    Product Original { get; }

    bool CanGenerateAnotnerVariants { get; }

    IDataSource DataSource { get; }

    UnitType UnitType { get; }

    IEnumerable<VariantGeneratorBase.Options> AllOptions { get; }

    void GenerateVariants(HashSet<VariantGeneratorBase.Options> options, List<Product> products);

    void GenerateRemainingVariants(List<Product> products);
  }
}
