/*
 * Holds the data of a filter whose size is a four-value shape: A, B and C serve as width, height
 * and depth, and D is carried along for the 3D model. CreateShapeDescription builds a default
 * shape tied to one relative image. UpdatePortRegions sizes both air ports from the current shape.
 * The nested Shape sends every set through SetValue with a changed flag, publishes the four names
 * as properties and writes them when serialized.
 */
using System;
using System.Linq;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.Specifications;
using LorsaRa.Common;
using System.Collections.Generic;
using FilterData = LorsaRa.Products.HVAC.Components.Filter.Data;

namespace AlvoNor.Products.G7.G1.IFL;
public class Data : FilterData
{
    /// <summary>
    /// The cast yields null when the base holds another kind of description, and the three size
    /// overrides below then throw because they read it without a check.
    /// </summary>
    public new Shape ShapeDescription { get { return base.ShapeDescription as Shape; } }

    public override double Depth { get { return ShapeDescription.C; } }
    public override double Height { get { return ShapeDescription.B; } }
    public override double Width { get { return ShapeDescription.A; } }

    public ShapeDescription CreateShapeDescription()
    {
        List<ImageAppearance> appearances = [];
        StaticBaseAndDefaultUriContainer<ShapeDescription> uri = new(new Uri("7/IFL/Data/Images/Shape.png", UriKind.Relative));
        ImageAppearance appearance = new(uri);
        appearances.Add(appearance);
        return new Shape(appearances) { A = 0.44, B = 0.24, C = 0.503, D = 0.4 };
    }

    public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
    {
        Shape shape = ShapeDescription;
        // Leaves the existing regions untouched when the shape, the air side or either port is
        // missing.
        if (shape == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null) return;

        // Both ports get the same centred rectangle, the face less 0.04 in each direction; the
        // defaults give 0.40 by 0.20.
        Air.InputPortData.Region = new Rectangle(shape.A - 0.04, shape.B - 0.04, positionOrigin: OriginLocation.Center, borderMode: GeometryWithBorderModes.FilledWithBorder);
        Air.OutputPortData.Region = new Rectangle(shape.A - 0.04, shape.B - 0.04, positionOrigin: OriginLocation.Center, borderMode: GeometryWithBorderModes.FilledWithBorder);
    }

    public class Shape : ShapeDescription
    {
        private double _a;
        private double _b;
        private double _c;
        private double _d;
        public override IEnumerable<IProperty> AvailableProperties => _availableProperties;
        private static readonly IEnumerable<IProperty> _availableProperties = new[] { "A", "B", "C", "D" }.Select(CreateProperty<Shape>);
        public Shape(IEnumerable<ImageAppearance> shapesAppearances) : base(shapesAppearances) { }

        public double A
        {
            get { return _a; }
            // The changed flag uses an exact double comparison, so any value not exactly equal to
            // the stored one counts as a change.
            set { SetValue(nameof(A), value != _a, value, ref _a); }
        }
        public double B
        {
            get { return _b; }
            set { SetValue(nameof(B), value != _b, value, ref _b); }
        }
        public double C
        {
            get { return _c; }
            set { SetValue(nameof(C), value != _c, value, ref _c); }
        }
        public double D
        {
            get { return _d; }
            set { SetValue(nameof(D), value != _d, value, ref _d); }
        }

        /// <summary>
        /// Base state is written first, then the four sizes under the same names listed in
        /// AvailableProperties.
        /// </summary>
        public override void Serialize(LorsaRa.Common.XML.ISerializationData data)
        {
            base.Serialize(data);
            data.Add(_a, "A");
            data.Add(_b, "B");
            data.Add(_c, "C");
            data.Add(_d, "D");
        }
    }
}
