/*
 * Contract for filling a product list from an associated data source.
 */
using LorsaRa.Products;
using LorsaRa.Common;
using System.Collections.Generic;

namespace AlvoNor.Products
{
  public interface IProductGenerator
  {
    IDataSource DataSource { get; }

    void GenerateProducts(List<Product> products);
  }
}
