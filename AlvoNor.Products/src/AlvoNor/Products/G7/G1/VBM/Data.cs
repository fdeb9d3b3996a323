/*
 * Flange-connector data sized by a two-dimension Shape (D and L). Depth is L, width is D plus
 * 0.02, and height is D plus 0.03. CreateShapeDescription builds a default shape with an image
 * appearance, D = 0.1 and L = 0.06. UpdatePortRegions puts an ellipse from D on both connection
 * ports. Two activators, one for the current format and one for version 1, create empty Data, and
 * Shape's activator reads back the values that Serialize writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.G7.G1.VBM
{
    public class Data : LorsaRa.Products.HVAC.Components.FlangeConnector.Data
    {
        /// <summary>
        /// Get-only here, and the as cast yields null when the base shape is of another type.
        /// </summary>
        public new Shape ShapeDescription { get => base.ShapeDescription as Shape; }

        public override double Depth => ShapeDescription.L;

        /// <summary>
        /// Height is 0.01 more than Width; with D = 0.1 it is 0.13 against 0.12.
        /// </summary>
        public override double Height => ShapeDescription.D + 0.02 + 0.01;

        public override double Width => ShapeDescription.D + 0.02;

        public LorsaRa.Products.ShapeDescription CreateShapeDescription()
        {
            var appearance = new LorsaRa.Data.ImageAppearance(new LorsaRa.Common.StaticBaseAndDefaultUriContainer<LorsaRa.Products.ShapeDescription>(new Uri("7/1/VBM/Images/Shape.png", UriKind.Relative)));
            // With these defaults, Depth is 0.06, Width 0.12 and Height 0.13.
            return new Shape(appearance) { D = 0.1, L = 0.06 };
        }

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var shape = ShapeDescription;

            // Returns without changes if the shape, the connection data or either port is missing.
            if (shape is null || ConnectionData is null || ConnectionData.InputPortData is null || ConnectionData.OutputPortData is null)
                return;

            // A single ellipse instance is shared by both ports.
            var region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(shape.D, LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes.ClosedRegion);

            ConnectionData.InputPortData.Region = region;
            ConnectionData.OutputPortData.Region = region;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.FlangeConnector.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Data();
            }
        }

        public class ActivatorForVersion1 : LorsaRa.Products.HVAC.Components.FlangeConnector.Data.ActivatorForVersion1
        {
            /// <summary>
            /// Returns the same empty Data as Activator does.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Data();
            }
        }

        public class Shape : LorsaRa.Products.ShapeDescription
        {
            public Shape(params LorsaRa.Data.ImageAppearance[] shapesAppearances) : base(shapesAppearances)
            {
            }

            public override IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> AvailableProperties => _availableProperties;
            /// <summary>
            /// Deferred Select: CreateProperty runs on every enumeration for "D" and "L".
            /// </summary>
            private static readonly IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> _availableProperties = new[] { "D", "L" }.Select(name => CreateProperty<Shape>(name));

            private double _d;
            public double D
            {
                get => _d;
                set => SetValue(name: "D", setFlag: value != _d, value, ref _d);
            }

            private double _l;
            public double L
            {
                get => _l;
                set => SetValue(name: "L", setFlag: value != _l, value, ref _l);
            }

            public override void Serialize(LorsaRa.Common.XML.ISerializationData data)
            {
                base.Serialize(data);

                // Writes L before D, and FillProperties reads both back by key.
                data.AddValueType(_l, "L");
                data.AddValueType(_d, "D");
            }

            public class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
                {
                    return new Shape();
                }

                public override void FillProperties(LorsaRa.Common.XML.IDeserializationData data, object item)
                {
                    // Sets the backing fields directly, skipping SetValue, and each cast requires
                    // a boxed double.
                    base.FillProperties(data, item);
                    (item as Shape)._d = (double)data.GetPropertyValue("D");
                    (item as Shape)._l = (double)data.GetPropertyValue("L");
                }
            }
        }
    }
}
