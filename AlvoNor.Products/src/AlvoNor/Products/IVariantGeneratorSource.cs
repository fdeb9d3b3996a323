/*
 * Creates a variant generator for the given data source.
 */
using LorsaRa.Common;

namespace AlvoNor.Products
{
  public interface IVariantGeneratorSource
  {
    IVariantGenerator CreateGenerator(IDataSource dataSource);
  }
}
