/*
 * Models an antivibration coupling whose width and height are read from entries C and D of a
 * universal shape description, with a fixed depth of 0.14. Its air input and output ports share
 * one rectangle built from entries A and B. The nested activator supplies a fresh instance on
 * deserialization.
 */
#region using

using LorsaRa.Math.LinearAlgebra.Geometry.D2;

using Spt = LorsaRa.Products.Specifications;

#endregion

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.IAE
{
  public class Data : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data
  {
    #region public properties

    public new UniversalShapeDescription ShapeDescription
    {
      // Yields null when the stored description is another type, and UpdatePortRegions then does
      // nothing.
      get => base.ShapeDescription as UniversalShapeDescription;
      set => base.ShapeDescription = value;
    }

    public override double Depth => 0.14;
    public override double Height => ShapeDescription["D"];
    public override double Width => ShapeDescription["C"];

    #endregion public properties

    #region publicmethods

    public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
    {
      var usd = ShapeDescription;
      if ((usd is null) || (Air is null) || (Air.InputPortData is null) || (Air.OutputPortData is null))
        return;

      // Each side shrinks by 0.02, so A = 0.5 and B = 0.3 give a 0.48 by 0.28 region.
      double width = usd["A"] - 0.02;
      double height = usd["B"] - 0.02;

      var region = new Rectangle(width, height);

      Air.InputPortData.Region = region;
      Air.OutputPortData.Region = region;
    }

    #endregion publicmethods

    #region classactivator

    public new class Activator : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data.Activator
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
