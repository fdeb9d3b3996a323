/*
 * Describes the unit's recuperator as counter-flow and gives it no geometry of its own: depth,
 * height and width all return -1, and CreateShapeDescription returns null. The nested activator
 * supplies a fresh instance on deserialization.
 */
#region using

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components.Recuperator;

using Spt = LorsaRa.Products.Specifications;
using Type = LorsaRa.Products.HVAC.Components.Recuperator.Type;

#endregion

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Recuperator
{
  public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
  {
    #region public properties

    public override double Depth => -1;
    public override double Height => -1;
    public override double Width => -1;

    /// <summary>
    /// Fixed for every instance, independent of any loaded data.
    /// </summary>
    public override Type Type => Type.CounterFlow;

    #endregion public properties

    #region publicmethods

    /// <summary>
    /// Always null, so anything calling it must cope with having no shape description.
    /// </summary>
    public ShapeDescription CreateShapeDescription()
    {
      return null;
    }

    #endregion

    #region classactivator

    public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
    {
      #region publicmethods

      public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
      {
        return new Data();
      }

      #endregion
    }

    #endregion class Activator
  }
}
