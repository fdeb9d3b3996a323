/*
 * Describes the roof shape as three dimensions, P, L and H, and builds a default shape for it.
 * Width returns P, Depth returns L and Height returns H, each read through ShapeDescription. That
 * property casts the base description to the nested Shape, so these overrides need the base to
 * hold a Shape. CreateShapeDescription returns such a Shape with one relative image URI and fixed
 * starting values. The Shape class builds its list of editable properties once, for all instances.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.Products;

#endregion

namespace AlvoNor.Products.G3.RADB.Roof
{
  public class Data : LorsaRa.Products.HVAC.Components.Roof.Data
  {
    public new Shape ShapeDescription
    {
      get { return base.ShapeDescription as Shape; }
    }

    #region Overridden properties

    public override double Width
    {
      get { return ShapeDescription.P; }
    }

    public override double Height
    {
      get { return ShapeDescription.H; }
    }

    public override double Depth
    {
      get { return ShapeDescription.L; }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Builds a new Shape on each call, with one image and P = 1.17, L = 2.17 and H = 0.095. It
    /// does not attach the Shape to this object.
    /// </summary>
    public ShapeDescription CreateShapeDescription()
    {
      var image = new List<ImageAppearance>();
      var img = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("3/RADB/Images/RoofShape.png", UriKind.Relative)));
      image.Add(img);
      return new Shape(image) { P = 1.17, L = 2.17, H = 0.095 };
    }

    #endregion

    #region Nested

    public class Shape : ShapeDescription
    {
      #region Fields

      private double _p;
      private double _l;
      private double _h;

      private static readonly IEnumerable<IProperty> _availableProperties;

      #endregion

      #region Constructors

      static Shape()
      {
        // The LINQ query is deferred, so CreateProperty runs again each time AvailableProperties
        // is enumerated. The names must match the property names that the setters pass to
        // SetValue.
        _availableProperties =
            from name in new[] { "P", "L", "H" }
            select CreateProperty<Shape>(name);
      }

      public Shape(IEnumerable<ImageAppearance> shapesAppearances)
          : base(shapesAppearances)
      {
      }

      #endregion

      public override IEnumerable<IProperty> AvailableProperties
      {
        get { return _availableProperties; }
      }

      #region Public properties

      public double P
      {
        get
        {
          return _p;
        }
        set
        {
          // The changed flag uses an exact double comparison, so any difference at all counts as a
          // change.
          SetValue<double>("P", value != _p, value, ref _p);
        }
      }

      public double L
      {
        get
        {
          return _l;
        }
        set
        {
          SetValue<double>("L", value != _l, value, ref _l);
        }
      }

      public double H
      {
        get
        {
          return _h;
        }
        set
        {
          SetValue<double>("H", value != _h, value, ref _h);
        }
      }
      #endregion

    }

    #endregion
  }
}
