/*
 * Creates product generators for a data source into the given list.
 */
using System.Collections.Generic;

using LorsaRa.Common;

namespace AlvoNor.Products
{
  public interface IProductGeneratorSource
  {
    void CreateGenerators(IDataSource dataSource, List<IProductGenerator> generators);
  }
}
