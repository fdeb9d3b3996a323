/*
 * Holds the data for a damper product whose size comes from a five-value Shape, A to E. Depth,
 * Height and Width are read directly from E, D and C. UpdatePortRegions turns A and B into the
 * rectangular region used by both air ports. Shape stores its values through SetValue and writes
 * them on Serialize under their own names. Its nested Activator creates an empty Shape and then
 * reads the same five names back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Data;
using LorsaRa.Products;

namespace AlvoNor.Products.G7.G1.IJK {
    public class Data : LorsaRa.Products.HVAC.Components.Damper.Data {
        /// <summary>
        /// The getter yields null when the base holds a shape description of another type, and
        /// Depth, Height and Width then throw because they read it without a check.
        /// </summary>
        public new Shape ShapeDescription
        {
            get => base.ShapeDescription as Shape;
            set => base.ShapeDescription = value;
        }

        public override double Depth => this.ShapeDescription.E;

        public override double Height => this.ShapeDescription.D;

        public override double Width => this.ShapeDescription.C;

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification) {
            var shapeData = this.ShapeDescription;
            // If the shape or any air port piece is missing, the method returns and the existing
            // regions stay as they are.
            if (shapeData == null || this.Air == null || this.Air.InputPortData == null || this.Air.OutputPortData == null) {
                return;
            }
            var width = shapeData.A;
            var height = shapeData.B;
            // One rectangle, A wide and B high and centred on the origin, is assigned to both
            // ports, so input and output share the same instance.
            var region = new Rectangle(width, height, OriginLocation.CenterCenter, GeometryWithBorderModes.Interior);
            this.Air.InputPortData.Region = region;
            this.Air.OutputPortData.Region = region;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator {
            public override object CreateObject(IDeserializationData data) {
                return new Data();
            }
        }

        public class Shape : ShapeDescription {
            public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances) { }

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            /// <summary>
            /// Select is deferred, so each enumeration of AvailableProperties calls CreateProperty
            /// again for every name.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties = new[] {
                "A", "B", "C", "D", "E"
            }.Select(name => CreateProperty<Shape>(name));

            public double A {
                get => _a;
                // The change flag is computed before the write; assigning NaN always counts as a
                // change because NaN never equals the stored value.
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

            public double E {
                get => _e;
                set => SetValue(nameof(this.E), value != _e, value, ref _e);
            }
            private double _e = default;

            public override void Serialize(ISerializationData data) {
                // The five values are written after the base data, under the names that
                // FillProperties must read back unchanged.
                base.Serialize(data);
                data.Add(_a, nameof(this.A), SerializationType.Value);
                data.Add(_b, nameof(this.B), SerializationType.Value);
                data.Add(_c, nameof(this.C), SerializationType.Value);
                data.Add(_d, nameof(this.D), SerializationType.Value);
                data.Add(_e, nameof(this.E), SerializationType.Value);
            }

            public new class Activator : ShapeDescription.Activator {
                public override object CreateObject(IDeserializationData data) {
                    return new Shape();
                }

                public override void FillProperties(IDeserializationData data, object item) {
                    // Values go straight into the backing fields, so SetValue does not run while
                    // loading. The item must be a Shape, and each of A to E must be stored as a
                    // boxed double, or the cast throws.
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
