/*
 * Holds the variable data of the EHR140 regulator and adds no members to the base regulator data.
 * Its activator derives from the generic data activator rather than a regulator-specific one, and
 * it only creates an empty instance for deserialization to populate.
 */
using System;

using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Common.PropertyDefinitions;
using Properties = LorsaRa.Common.Properties;

using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;

using LorsaRa.Physics;

using LorsaRa.Products;
using LorsaRa.Products.Specifications;


using AlvoNor.Products.Properties;
using AlvoNor.Products.G3.EASY220;

namespace AlvoNor.Products.G3.EHR140.Regulator
{
  /// <summary>
  /// Holds the <see cref="Product"/> variable data for a <see cref="Specification"/>.
  /// </summary> 
  public class Data : LorsaRa.Products.Regulators.Data
  {
    #region - Construction -
    #endregion

    #region - Activator -

    public new class Activator : LorsaRa.Products.Specifications.Data.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Data();
      }
    }

    #endregion
  }
}
