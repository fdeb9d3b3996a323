/*
 * Holds the data for a filter product whose outer size comes from a nested five-value Shape. The
 * Depth, Height and Width overrides read the Shape's D, C and B values. UpdatePortRegions gives
 * both air ports a filled ellipse sized by A. CreateShapeDescription builds a default Shape with
 * its image. Serialize and the Shape activator use the same five keys, so a saved shape loads back
 * with the same values.
 */
using System;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using System.Collections.Generic;
using static LorsaRa.Data.ImageAppearance;

namespace AlvoNor.Products.G7.G1.MFL
{
    public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
    {
        /// <summary>
        /// Casts the base shape to the nested Shape, so it yields null when the stored shape is
        /// some other type, and the dimension overrides below then have nothing to read.
        /// </summary>
        public new Shape ShapeDescription
        {
            get { return base.ShapeDescription as Shape; }
        }

        /// <summary>
        /// Only B, C and D feed the outer dimensions; A and E are used by no dimension here.
        /// </summary>
        public override double Depth => ShapeDescription.D;

        public override double Height => ShapeDescription.C;

        public override double Width => ShapeDescription.B;

        /// <summary>
        /// With these defaults, once the shape is assigned Width reads 0.200, Height 0.199 and
        /// Depth 0.196; the image is given as a relative URI.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            var imageAppearance = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("7/1/MFL/Images/Shape.png", UriKind.Relative)));

            return new Shape(imageAppearance)
            {
                A = 0.100,
                B = 0.200,
                C = 0.199,
                D = 0.196,
                E = 0.154
            };
        }

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var shape = ShapeDescription;
            // If the shape or either air port is missing, it returns without change, so any
            // earlier port regions stay as they were.
            if (shape == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null)
                return;

            // Both ports get the same filled ellipse, sized from A; for the default shape that is
            // 0.100.
            Air.InputPortData.Region = new Ellipse(shape.A, GeometryWithBorderModes.Fill);
            Air.OutputPortData.Region = new Ellipse(shape.A, GeometryWithBorderModes.Fill);

        }

        /// <summary>
        /// Gives deserialization an empty Data; the nested Shape activator restores the shape
        /// values.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Data.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Data();
        }
        public class Shape : ShapeDescription
        {
            private double _a;
            private double _b;
            private double _c;
            private double _d;
            private double _e;


            /// <summary>
            /// Select is deferred, so CreateProperty runs again for every name each time this
            /// sequence is enumerated.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties = new[] { "A", "B", "C", "D", "E" }
                .Select(name => CreateProperty<Shape>(name));

            public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances)
            {
            }

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;
            public double A
            {
                get => _a;
                // Each setter passes SetValue the property name and whether the value differs from
                // the current one; B to E follow the same pattern.
                set => SetValue("A", value != _a, value, ref _a, false);
            }
            public double B
            {
                get => _b;
                set => SetValue("B", value != _b, value, ref _b, false);
            }
            public double C
            {
                get => _c;
                set => SetValue("C", value != _c, value, ref _c, false);
            }
            public double D
            {
                get => _d;
                set => SetValue("D", value != _d, value, ref _d, false);
            }
            public double E
            {
                get => _e;
                set => SetValue("E", value != _e, value, ref _e, false);
            }

            /// <summary>
            /// Writes the base state first, then the five raw fields under the keys A to E that
            /// FillProperties reads back.
            /// </summary>
            public override void Serialize(ISerializationData data)
            {
                base.Serialize(data);
                data.AddValueType(_a, "A");
                data.AddValueType(_b, "B");
                data.AddValueType(_c, "C");
                data.AddValueType(_d, "D");
                data.AddValueType(_e, "E");
            }

            public new class Activator : ShapeDescription.Activator
            {
                public override object CreateObject(IDeserializationData data) => new Shape();
                /// <summary>
                /// Writes the backing fields directly rather than through the setters; each key
                /// must be present and hold a double, or the cast throws.
                /// </summary>
                public override void FillProperties(IDeserializationData data, object item)
                {
                    base.FillProperties(data, item);
                    (item as Shape)._a = (double)data.GetPropertyValue("A");
                    (item as Shape)._b = (double)data.GetPropertyValue("B");
                    (item as Shape)._c = (double)data.GetPropertyValue("C");
                    (item as Shape)._d = (double)data.GetPropertyValue("D");
                    (item as Shape)._e = (double)data.GetPropertyValue("E");
                }
            }
        }
    }
}
