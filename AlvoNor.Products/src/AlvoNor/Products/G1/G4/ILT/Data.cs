/*
 * Holds the dimensional data for a fan product and maps its shape measures onto the base fan data.
 * The nested Shape stores eight measures, A to H. Width, Height and Depth read F, G and A from it,
 * and UpdatePortRegions gives both air ports a region built from B and C. Shape serializes its
 * measures after the base data. Its Activator restores them by writing the fields directly, which
 * skips the SetValue path the setters use. The outer Activator creates an empty Data for
 * deserialization.
 */
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G2.RM.Fan;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.MINIREG;


namespace AlvoNor.Products.G1.G4.ILT
{
  public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
  {
    /// <summary>
    /// Casts with as, so a base shape of another type reads as null. The dimension overrides and
    /// UpdatePortRegions then dereference it, so a Shape must be set before they are read.
    /// </summary>
    public Shape ShapeDescription
    {
      get { return base.ShapeDescription as Shape; }
      set { base.ShapeDescription = value; }
    }

    /// <summary>
    /// The reported width is measure F, height is G and depth is A, independent of B and C.
    /// </summary>
    public override double Width
    {
      get
      {
        return ShapeDescription.F;
      }
    }

    public override double Height
    {
      get
      {
        return ShapeDescription.G;
      }
    }

    public override double Depth
    {
      get
      {
        return ShapeDescription.A;
      }
    }

    /// <summary>
    /// Does nothing unless the air data and both ports exist. Otherwise the inlet and outlet get
    /// equal regions built from B and C, the same measures the 3D factory uses for the box opening.
    /// </summary>
    public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
    {
      if (Air != null && Air.InputPortData != null && Air.OutputPortData != null)
      {
        Rectangle region = new Rectangle(ShapeDescription.B, ShapeDescription.C);
        Air.InputPortData.Region = region;
        Air.OutputPortData.Region = region;
      }
    }

    #region Serialization
    /// <summary>
    /// Used on deserialization: it returns a blank Data, and filling is left to the inherited
    /// FillProperties.
    /// </summary>
    public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Data();
      }
    }
    #endregion

    #region ShapeDescription class
    /// <summary>
    /// The Model3DFactory uses A as depth, B and C as the box opening, and F together with B for
    /// the flange width.
    /// </summary>
    public class Shape : LorsaRa.Products.ShapeDescription
    {
      /// <summary>
      /// Backing fields that the Activator also writes directly during deserialization.
      /// </summary>
      private double _a;
      private double _b;
      private double _c;
      private double _d;
      private double _e;
      private double _f;
      private double _g;
      private double _h;

      /// <summary>
      /// Select is deferred, so CreateProperty runs again on each enumeration rather than once. The
      /// names must match the property names and the serialization keys.
      /// </summary>
      private static readonly IEnumerable<IProperty> _availableProperties =
             new string[] { "A", "B", "C", "D", "E", "F", "G", "H" }.Select((name) => LorsaRa.Products.ShapeDescription.CreateProperty<Shape>(name));

      /// <summary>
      /// Appearances go straight to the base; the Activator calls this with none.
      /// </summary>
      public Shape(params ImageAppearance[] shapesAppearances)
        : base(shapesAppearances)
      {
      }

      public double A
      {
        get { return _a; }
        // The changed flag uses exact double comparison, so assigning 0.1 + 0.2 over a stored 0.3
        // counts as a change.
        set { SetValue("A", value != _a, value, ref _a); }
      }

      public double B
      {
        get { return _b; }
        set { SetValue("B", value != _b, value, ref _b); }
      }

      public double C
      {
        get { return _c; }
        set { SetValue("C", value != _c, value, ref _c); }
      }

      public double D
      {
        get { return _d; }
        set { SetValue("D", value != _d, value, ref _d); }
      }

      public double E
      {
        get { return _e; }
        set { SetValue("E", value != _e, value, ref _e); }
      }

      public double F
      {
        get { return _f; }
        set { SetValue("F", value != _f, value, ref _f); }
      }

      public double G
      {
        get { return _g; }
        set { SetValue("G", value != _g, value, ref _g); }
      }

      public double H
      {
        get { return _h; }
        set { SetValue("H", value != _h, value, ref _h); }
      }

      public override IEnumerable<IProperty> AvailableProperties
      {
        get
        {
          return _availableProperties;
        }
      }

      /// <summary>
      /// Writes the base data first, then A to H under the same keys that FillProperties reads
      /// back, so renaming a key means changing both.
      /// </summary>
      public override void Serialize(ISerializationData data)
      {
        base.Serialize(data);

        data.AddValueType(_a, "A");
        data.AddValueType(_b, "B");
        data.AddValueType(_c, "C");
        data.AddValueType(_d, "D");
        data.AddValueType(_e, "E");
        data.AddValueType(_f, "F");
        data.AddValueType(_g, "G");
        data.AddValueType(_h, "H");
      }

      public new class Activator : LorsaRa.Products.ShapeDescription.Activator
      {
        public override object CreateObject(IDeserializationData data)
        {
          return new Shape();
        }

        public override void FillProperties(IDeserializationData data, object item)
        {
          // Base properties are restored first. The eight keys written by Serialize then go
          // straight into the fields, bypassing the setters.
          base.FillProperties(data, item);

          (item as Shape)._a = (double)data.GetPropertyValue("A");
          (item as Shape)._b = (double)data.GetPropertyValue("B");
          (item as Shape)._c = (double)data.GetPropertyValue("C");
          (item as Shape)._d = (double)data.GetPropertyValue("D");
          (item as Shape)._e = (double)data.GetPropertyValue("E");
          (item as Shape)._f = (double)data.GetPropertyValue("F");
          (item as Shape)._g = (double)data.GetPropertyValue("G");
          (item as Shape)._h = (double)data.GetPropertyValue("H");
        }
      }
    }
    #endregion  //ShapeDescription class
  }
}
