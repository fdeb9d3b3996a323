/*
 * Holds the data for a silencer whose Shape holds four values. A and B set the overall depth, C
 * sizes the port ellipses, and D gives the reported height and width. CreateShapeDescription
 * supplies one image and default values, and UpdatePortRegions fills both air ports. The nested
 * Shape stores values through SetValue, writes them on Serialize and reloads them by name in its
 * Activator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Data;
using LorsaRa.Products;

namespace AlvoNor.Products.G7.G1.MAA {
    public class Data : LorsaRa.Products.HVAC.Components.Silencer.Data {
        public new Shape ShapeDescription => base.ShapeDescription as Shape;

        /// <summary>
        /// Depth counts B twice around A: with the defaults A = 0.600 and B = 0.040 it is 0.680,
        /// while Height and Width are D = 0.200.
        /// </summary>
        public override double Depth => this.ShapeDescription.A + this.ShapeDescription.B * 2;

        public override double Height => this.ShapeDescription.D;

        public override double Width => this.ShapeDescription.D;

        /// <summary>
        /// Declared with new, so it runs only when called through this type; the image is given as
        /// a relative Uri inside a StaticBaseAndDefaultUriContainer.
        /// </summary>
        public new LorsaRa.Products.ShapeDescription CreateShapeDescription() {
            var Image1 = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("7/1/MAA/Images/Shape.png", UriKind.Relative)));
            return new Shape(Image1) { A = 0.600, B = 0.040, C = 0.100, D = 0.200 };
        }

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification) {
            var shapeData = this.ShapeDescription;
            // If the shape or any air port piece is missing, the method returns and the regions
            // are left as they are.
            if (shapeData == null || this.Air == null || this.Air.InputPortData == null || this.Air.OutputPortData == null) {
                return;
            }
            // Each port gets its own ellipse from C, which is 0.100 with the defaults and so
            // smaller than the body value D = 0.200.
            this.Air.InputPortData.Region = new Ellipse(shapeData.C, GeometryWithBorderModes.Interior);
            this.Air.OutputPortData.Region = new Ellipse(shapeData.C, GeometryWithBorderModes.Interior);
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Silencer.Data.Activator {
            public override object CreateObject(IDeserializationData data) {
                return new Data();
            }
        }

        public class Shape : ShapeDescription {
            public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances) { }

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            /// <summary>
            /// Select is deferred, so CreateProperty runs again on each enumeration of
            /// AvailableProperties.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties = new[] {
            "A", "B", "C", "D"
        }.Select(name => CreateProperty<Shape>(name));

            public double A {
                get => _a;
                // Assigning NaN always counts as a change, because NaN never equals the stored
                // value.
                set => SetValue(nameof(this.A), value != _a, value, ref _a);
            }
            private double _a = default;

            public double B {
                get => _b;
                set => SetValue(nameof(this.B), value != _b, value, ref _b);
            }
            private double _b = default;

            public double C {
                get => _c;
                set => SetValue(nameof(this.C), value != _c, value, ref _c);
            }
            private double _c = default;

            public double D {
                get => _d;
                set => SetValue(nameof(this.D), value != _d, value, ref _d);
            }
            private double _d = default;

            public override void Serialize(ISerializationData data) {
                base.Serialize(data);
                // Values are written after the base data, under the names FillProperties reads
                // back.
                data.Add(_a, nameof(this.A), SerializationType.Value);
                data.Add(_b, nameof(this.B), SerializationType.Value);
                data.Add(_c, nameof(this.C), SerializationType.Value);
                data.Add(_d, nameof(this.D), SerializationType.Value);
            }

            public new class Activator : ShapeDescription.Activator {
                public override object CreateObject(IDeserializationData data) {
                    return new Shape();
                }

                public override void FillProperties(IDeserializationData data, object item) {
                    // Backing fields are set without SetValue. The item must be a Shape and A to D
                    // must be boxed doubles, or the cast throws.
                    base.FillProperties(data, item);
                    (item as Shape)._a = (double)data.GetPropertyValue("A");
                    (item as Shape)._b = (double)data.GetPropertyValue("B");
                    (item as Shape)._c = (double)data.GetPropertyValue("C");
                    (item as Shape)._d = (double)data.GetPropertyValue("D");
                }
            }
        }
    }
}
