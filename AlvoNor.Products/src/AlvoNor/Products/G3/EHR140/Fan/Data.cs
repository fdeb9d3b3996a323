using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G3.EHR140.Fan
{
  /// <summary>
  /// Holds the <see cref="Product"/> variable data for a <see cref="Specification"/>.
  /// </summary>
  public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
  {
    #region - Construction -

    #endregion

    #region - Public Properties -

    /// <summary>
    /// Gets the width of the fan.
    /// </summary>
    public override double Width
    {
      // Size is not modelled for this fan; -1 marks it unknown.
      get { return -1; }
    }

    /// <summary>
    /// Gets the height of the fan.
    /// </summary>
    public override double Height
    {
      get { return -1; }
    }

    /// <summary>
    /// Gets the depth of the fan.
    /// </summary>
    public override double Depth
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
    /// Creates empty fan data on load.
    /// </summary>
    public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Data();
      }
    }

    #endregion

  }
}
