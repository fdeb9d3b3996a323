using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G3.EHR140.Filter
{
  /// <summary>
  /// Holds the <see cref="Product"/> variable data for a <see cref="Specification"/>.
  /// </summary>
  public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
  {
    #region - Construction -

    #endregion

    #region - Public Properties -

    /// <summary>
    /// Gets the depth of the filter.
    /// </summary>
    public override double Depth
    {
      // Size is not modelled for this filter; -1 marks it unknown.
      get { return -1; }
    }

    /// <summary>
    /// Gets the height of the filter.
    /// </summary>
    public override double Height
    {
      get { return -1; }
    }

    /// <summary>
    /// Gets the width (diameter) of the filter.
    /// </summary>
    public override double Width
    {
      get { return -1; }
    }

    /// <summary>
    /// No shape is provided; callers get null.
    /// </summary>
    public ShapeDescription CreateShapeDescription()
    {
      return null;
    }

    #endregion

    #region - Activator -

    /// <summary>
    /// Creates empty filter data on load.
    /// </summary>
    public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Data.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Data();
      }
    }

    #endregion

  }
}
