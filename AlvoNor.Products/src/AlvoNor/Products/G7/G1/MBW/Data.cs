/*
 * Holds the data for a water heater whose size comes from a nested Shape of seven named
 * dimensions. Shape keeps each dimension as a property whose setter goes through SetValue. Shape
 * writes the dimensions by name in Serialize, and its Activator reads them back straight into the
 * fields. The outer Data exposes the Shape typed, derives Depth, Height and Width from it and can
 * build a default Shape with an image. UpdatePortRegions sizes the air and water ports from D and
 * d, so a Shape must be attached before it is called or it changes nothing.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace AlvoNor.Products.G7.G1.MBW
{
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Water.Data
    {
        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
                => new Data();
        }

        public class Shape : LorsaRa.Products.ShapeDescription
        {
            /// <summary>
            /// These seven names must match the names passed to SetValue and the keys used in
            /// Serialize and FillProperties. The Select query is deferred, so
            /// CreateProperty&lt;Shape&gt; runs again each time AvailableProperties is enumerated.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties =
                new string[7] { "D", "B", "H", "d", "F", "G", "L" }.Select(name =>
                    CreateProperty<Shape>(name));

            public Shape(params ImageAppearance[] shapesAppearances)
                : base(shapesAppearances) { }

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            private double _D;
            public double D
            {
                get => _D;
                // The change flag is an exact double comparison, so assigning the current value
                // passes false to SetValue.
                set => SetValue("D", value != _D, value, ref _D);
            }

            private double _B;
            public double B
            {
                get => _B;
                set => SetValue("B", value != _B, value, ref _B);
            }

            private double _H;
            public double H
            {
                get => _H;
                set => SetValue("H", value != _H, value, ref _H);
            }

            private double _d;
            public double d
            {
                get => _d;
                set => SetValue("d", value != _d, value, ref _d);
            }

            private double _F;
            public double F
            {
                get => _F;
                set => SetValue("F", value != _F, value, ref _F);
            }

            private double _G;
            public double G
            {
                get => _G;
                set => SetValue("G", value != _G, value, ref _G);
            }

            private double _L;
            public double L
            {
                get => _L;
                set => SetValue("L", value != _L, value, ref _L);
            }

            /// <summary>
            /// The base state is written first, then each dimension under its property name, which
            /// FillProperties later reads back.
            /// </summary>
            public override void Serialize(ISerializationData data)
            {
                base.Serialize(data);
                data.Add(_D, "D");
                data.Add(_B, "B");
                data.Add(_H, "H");
                data.Add(_d, "d");
                data.Add(_F, "F");
                data.Add(_G, "G");
                data.Add(_L, "L");
            }

            public class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                public override object CreateObject(IDeserializationData data)
                    => new Shape();

                /// <summary>
                /// The fields are written directly, so SetValue is bypassed while loading. Each
                /// unboxing cast throws if a stored value is missing or not a double, and the casts
                /// throw if item is not a Shape.
                /// </summary>
                public override void FillProperties(IDeserializationData data, object item)
                {
                    base.FillProperties(data, item);
                    (item as Shape)._D = (double)data.GetPropertyValue("D");
                    (item as Shape)._B = (double)data.GetPropertyValue("B");
                    (item as Shape)._H = (double)data.GetPropertyValue("H");
                    (item as Shape)._d = (double)data.GetPropertyValue("d");
                    (item as Shape)._F = (double)data.GetPropertyValue("F");
                    (item as Shape)._G = (double)data.GetPropertyValue("G");
                    (item as Shape)._L = (double)data.GetPropertyValue("L");
                }
            }
        }

        /// <summary>
        /// This hides the base property and returns null when the base description is not an MBW
        /// Shape.
        /// </summary>
        public new Shape ShapeDescription => base.ShapeDescription as Shape;

        /// <summary>
        /// With the default shape this gives 0.38.
        /// </summary>
        public override double Depth => ShapeDescription.L;

        /// <summary>
        /// Height and Width add 5e-3 to H and B, so the defaults give 0.225 + 0.005 = 0.230 and
        /// 0.183 + 0.005 = 0.188. Both throw if no Shape is attached.
        /// </summary>
        public override double Height => ShapeDescription.H + 5e-3;

        public override double Width => ShapeDescription.B + 5e-3;

        public LorsaRa.Products.ShapeDescription CreateShapeDescription()
        {
            // The relative image path is wrapped in a resource container, and the Shape's image
            // appearance is built from it.
            var shapeUri = new System.Uri("7/1/MBW/Images/Shape.png", UriKind.Relative);
            var shapeResource = new StaticBaseAndDefaultUriContainer<LorsaRa.Products.ShapeDescription>(shapeUri);

            ImageAppearance shape = new ImageAppearance(shapeResource);
            Shape result = new Shape(shape);

            // The defaults go through the property setters, so each one reaches SetValue as a
            // change from the initial 0.
            result.D = 0.1;
            result.B = 0.183;
            result.H = 0.225;
            result.d = 0.010;
            result.F = 0.14;
            result.G = 0.04;
            result.L = 0.38;
            return result;
        }

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            Data data = this;
            Data.Shape shape = data.ShapeDescription;
            // If the shape or any of the four port data objects is missing, the method returns and
            // leaves every port region unchanged.
            if (shape == null || data.Air == null || data.Air.InputPortData == null || data.Air.OutputPortData == null
                || data.Water == null || data.Water.InputPortData == null || data.Water.OutputPortData == null)
                return;
            // Air ports take their contour ellipse from D (0.1 by default), and water ports take
            // theirs from the smaller d (0.010).
            data.Air.InputPortData.Region = new Ellipse(shape.D, GeometryWithBorderModes.Contour);
            data.Air.OutputPortData.Region = new Ellipse(shape.D, GeometryWithBorderModes.Contour);
            data.Water.InputPortData.Region = new Ellipse(shape.d, GeometryWithBorderModes.Contour);
            data.Water.OutputPortData.Region = new Ellipse(shape.d, GeometryWithBorderModes.Contour);
        }
    }
}
