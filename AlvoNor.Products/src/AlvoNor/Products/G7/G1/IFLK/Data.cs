/*
 * Same filter data as IFL but with a three-value shape (A width, B height, C depth) and with
 * activators for loading. Shape.Activator creates an empty Shape and copies the saved A, B and C
 * straight into its fields. Data.Activator only supplies a new Data. The names written in
 * Serialize must match those read back in FillProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Common;
using LorsaRa.Products.Specifications;
using FilterData = LorsaRa.Products.HVAC.Components.Filter.Data;

namespace AlvoNor.Products.G7.G1.IFLK;
public class Data : FilterData
{
    /// <summary>
    /// Returns null if the base description is not this Shape, and the size overrides below then
    /// throw.
    /// </summary>
    public new Shape ShapeDescription { get { return base.ShapeDescription as Shape; } }

    public override double Depth { get { return ShapeDescription.C; } }
    public override double Height { get { return ShapeDescription.B; } }
    public override double Width { get { return ShapeDescription.A; } }

    public ShapeDescription CreateShapeDescription()
    {
        StaticBaseAndDefaultUriContainer<ShapeDescription> uri = new(new Uri("7/IFLK/Data/Images/Shape.png", UriKind.Relative));
        ImageAppearance appearance = new(uri);
        // Defaults are 0.44 wide, 0.24 high and 0.19 deep, a much shallower box than IFL's 0.503.
        return new Shape(appearance) { A = 0.44, B = 0.24, C = 0.19 };
    }
    public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
    {
        Shape shape = ShapeDescription;
        // Nothing is changed when the shape, the air side or either port is missing.
        if (shape == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null) return;

        // Both ports get the face less 0.04 each way, centred; the defaults give 0.40 by 0.20.
        Air.InputPortData.Region = new Rectangle(shape.A - 0.04, shape.B - 0.04, positionOrigin: OriginLocation.Center, borderMode: GeometryWithBorderModes.FilledWithBorder);
        Air.OutputPortData.Region = new Rectangle(shape.A - 0.04, shape.B - 0.04, positionOrigin: OriginLocation.Center, borderMode: GeometryWithBorderModes.FilledWithBorder);
    }

    public class Shape : ShapeDescription
    {
        private double _a;
        private double _b;
        private double _c;
        public override IEnumerable<IProperty> AvailableProperties => _availableProperties;
        private static readonly IEnumerable<IProperty> _availableProperties = new[] { "A", "B", "C" }.Select(CreateProperty<Shape>);
        /// <summary>
        /// The params array lets the activator create a Shape with no appearances.
        /// </summary>
        public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances) { }

        public double A
        {
            get { return _a; }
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

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.Add(_a, "A");
            data.Add(_b, "B");
            data.Add(_c, "C");
        }

        public class Activator : ShapeDescription.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Shape();
            }
            /// <summary>
            /// The fields are written directly, so SetValue and its change handling are bypassed.
            /// Each value must come back as a boxed double, and a missing or differently typed one
            /// makes the cast throw.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                (item as Shape)._a = (double)data.GetPropertyValue("A");
                (item as Shape)._b = (double)data.GetPropertyValue("B");
                (item as Shape)._c = (double)data.GetPropertyValue("C");
            }
        }
    }

    public class Activator : FilterData.Activator
    {
        /// <summary>
        /// Only creation is overridden; filling the new Data is left to the inherited activator.
        /// </summary>
        public override object CreateObject(IDeserializationData data)
        {
            return new Data();
        }
    }
}
