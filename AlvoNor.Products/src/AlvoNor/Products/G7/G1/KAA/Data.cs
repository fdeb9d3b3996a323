/*
 * Holds the data for a flange connector sized by a two-value Shape, D and L. Depth is L, and
 * Height and Width add a fixed 0.005 to D. With the defaults from CreateShapeDescription, D =
 * 0.100 and L = 0.170, that gives 0.105 by 0.105 by 0.170. UpdatePortRegions gives both connection
 * ports an ellipse built from D. Two Data activators and the Shape activator rebuild the objects
 * when loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.Specifications;
using Ellipse = LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;

namespace AlvoNor.Products.G7.G1.KAA {
    public class Data : LorsaRa.Products.HVAC.Components.FlangeConnector.Data {
        /// <summary>
        /// Yields null when the base holds another shape type; the size properties below read it
        /// without a check.
        /// </summary>
        public new Shape ShapeDescription => base.ShapeDescription as Shape;

        public override double Depth => this.ShapeDescription.L;

        public override double Height => this.ShapeDescription.D + 0.005;

        public override double Width => this.ShapeDescription.D + 0.005;

        /// <summary>
        /// Declared with new, so it hides the base method rather than overriding it, and it runs
        /// only when called through this type.
        /// </summary>
        public new LorsaRa.Products.ShapeDescription CreateShapeDescription() {
            return new Shape { D = 0.100, L = 0.170 };
        }

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification) {

            var shapeData = this.ShapeDescription;
            // Ports are read from ConnectionData here; if any piece is missing, the regions stay
            // unchanged.
            if (shapeData is null || this.ConnectionData is null || this.ConnectionData.InputPortData is null || this.ConnectionData.OutputPortData is null)
                return;
            // A single ellipse from D, with interior border mode, is shared by the input and
            // output ports.
            var ellipse = new Ellipse(shapeData.D, GeometryWithBorderModes.Interior);
            this.ConnectionData.InputPortData.Region = ellipse;
            this.ConnectionData.OutputPortData.Region = ellipse;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.FlangeConnector.Data.Activator {
            public override object CreateObject(IDeserializationData data) {
                return new Data();
            }
        }

        /// <summary>
        /// This activator derives from the base version-one activator but creates the same Data
        /// type, so data loaded through either path ends up as this class.
        /// </summary>
        public class ActivatorForVersion1 : LorsaRa.Products.HVAC.Components.FlangeConnector.Data.ActivatorForVersion1 {
            public override object CreateObject(IDeserializationData data) {
                return new Data();
            }
        }

        public class Shape : ShapeDescription {
            public Shape() : base((IEnumerable<ImageAppearance>)null) { }

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            private static readonly IEnumerable<IProperty> _availableProperties = new[] {
                "D", "L"
            }.Select(name => CreateProperty<Shape>(name));

            public double D {
                get => _d;
                set => SetValue(nameof(this.D), value != _d, value, ref _d);
            }
            private double _d = default;

            public double L {
                get => _l;
                set => SetValue(nameof(this.L), value != _l, value, ref _l);
            }
            private double _l = default;

            public override void Serialize(ISerializationData data) {
                base.Serialize(data);
                // AddValueType writes D and L after the base data, under the names FillProperties
                // reads back.
                data.AddValueType(_d, nameof(this.D));
                data.AddValueType(_l, nameof(this.L));
            }

            public new class Activator : ShapeDescription.Activator {
                public override object CreateObject(IDeserializationData data) {
                    return new Shape();
                }

                public override void FillProperties(IDeserializationData data, object item) {
                    // Fields are set directly, bypassing SetValue. The item must be a Shape and
                    // both values must be boxed doubles, or the cast throws.
                    base.FillProperties(data, item);
                    (item as Shape)._d = (double)data.GetPropertyValue("D");
                    (item as Shape)._l = (double)data.GetPropertyValue("L");
                }
            }
        }
    }
}
