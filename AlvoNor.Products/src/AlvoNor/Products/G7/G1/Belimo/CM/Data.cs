/*
 * Describes one actuator product as seven shape lengths, A to G, and takes its outer size from
 * three of them: depth from G, height from A and width from E. CreateShapeDescription returns a
 * new Shape filled with default lengths and a shape image, but does not attach it to this object.
 * The shaft port region is a fixed ellipse whose size ignores the shape, so no property change
 * asks for it to be rebuilt. Shape writes its seven lengths under their property names, and its
 * Activator reads them back by the same names.
 */
namespace AlvoNor.Products.G7.G1.Belimo.CM
{
    using System.Collections.Generic;
    using System.Linq;

    using LorsaRa.Common.PropertyDefinitions;
    using LorsaRa.Common.XML;
    using LorsaRa.Data;
    using LorsaRa.Math;
    using LorsaRa.Math.LinearAlgebra;
    using LorsaRa.Math.LinearAlgebra.Geometry;
    using LorsaRa.Math.LinearAlgebra.Geometry.D2;
    using LorsaRa.Math.LinearAlgebra.Geometry.D3;
    using LorsaRa.Products;

    using Electrical = LorsaRa.Products.Electrical.Components;
    using LorsaRa.Products.Electrical.Components.Actuator;
    using AlvoNor.Products.G7.G1.Belimo.GM;
    using Ellipse = LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;

    public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
    {
        /// <summary>
        /// The as cast yields null when the base shape is not this Shape type, and Depth, Height
        /// and Width below would then throw on access.
        /// </summary>
        public new Shape ShapeDescription => base.ShapeDescription as Shape;

        /// <summary>
        /// With the defaults from CreateShapeDescription this gives depth 0.061, height 0.028 and
        /// width 0.158.
        /// </summary>
        public override double Depth => this.ShapeDescription.G;
        public override double Height => this.ShapeDescription.A;
        public override double Width => this.ShapeDescription.E;

        public ShapeDescription CreateShapeDescription()
        {
            var shapeAppearance = new ImageAppearance(
                new LorsaRa.Common.StaticBaseAndDefaultUriContainer<ShapeDescription>(
                    new System.Uri("7/1/Belimo/CM/Images/Shape.png", System.UriKind.Relative)));

            // The object initializer runs each property setter, so every default passes through
            // SetValue with its change flag true, since each differs from the starting 0.
            return new Shape(shapeAppearance)
                   {
                       A = 0.028,
                       B = 0.016,
                       C = 0.056,
                       D = 0.028,
                       E = 0.158,
                       F = 0.130,
                       G = 0.061,
                   };
        }

        /// <summary>
        /// Always false: UpdatePortRegions uses a constant size, so no shape property change needs
        /// the region recomputed.
        /// </summary>
        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            return false;
        }

        public override void UpdatePortRegions()
        {
            // Without shaft port data there is no region to set, so the call does nothing.
            if (this.ShaftPortData is null) return;

            // The size 1.27e-2 matches the 0.0127 cylinder that the CM 3D model cuts through the
            // body.
            this.ShaftPortData.Region = new Ellipse(1.27e-2, GeometryWithBorderModes.FillBorderValue);
        }

        public class Shape : LorsaRa.Products.ShapeDescription
        {
            private double _a;
            private double _b;
            private double _c;
            private double _d;
            private double _e;
            private double _f;
            private double _g;

            /// <summary>
            /// Select is deferred, so CreateProperty&lt;Shape&gt; runs again each time
            /// AvailableProperties is enumerated, always over the same seven names.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties;

            static Shape()
            {
                _availableProperties = new[] {nameof(A), nameof(B), nameof(C), nameof(D), nameof(E), nameof(F), nameof(G)}
                                      .Select(name => CreateProperty<Shape>(name));
            }

            /// <summary>
            /// params lets the Activator call new Shape() with no appearances.
            /// </summary>
            public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances) {}

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            /// <summary>
            /// The second argument tells SetValue whether the new value differs, by exact double
            /// comparison, so assigning the same length again is passed as no change.
            /// </summary>
            public double A { get => this._a; set => this.SetValue(nameof(A), value != this._a, value, ref this._a); }
            public double B { get => this._b; set => this.SetValue(nameof(B), value != this._b, value, ref this._b); }
            public double C { get => this._c; set => this.SetValue(nameof(C), value != this._c, value, ref this._c); }
            public double D { get => this._d; set => this.SetValue(nameof(D), value != this._d, value, ref this._d); }
            public double E { get => this._e; set => this.SetValue(nameof(E), value != this._e, value, ref this._e); }
            public double F { get => this._f; set => this.SetValue(nameof(F), value != this._f, value, ref this._f); }
            public double G { get => this._g; set => this.SetValue(nameof(G), value != this._g, value, ref this._g); }

            /// <summary>
            /// Each length is written under its property name after the base data. The Activator
            /// below reads the same names back, so renaming a property here would break loading of
            /// stored shapes.
            /// </summary>
            public override void Serialize(ISerializationData data)
            {
                base.Serialize(data);

                data.AddValueType(this._a, nameof(A));
                data.AddValueType(this._b, nameof(B));
                data.AddValueType(this._c, nameof(C));
                data.AddValueType(this._d, nameof(D));
                data.AddValueType(this._e, nameof(E));
                data.AddValueType(this._f, nameof(F));
                data.AddValueType(this._g, nameof(G));
            }

            public new class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                public override object CreateObject(IDeserializationData data)
                {
                    return new Shape();
                }

                /// <summary>
                /// Fields are assigned directly rather than through the setters, so loading makes
                /// no SetValue calls. Each unboxing cast needs the stored value to be a boxed
                /// double.
                /// </summary>
                public override void FillProperties(IDeserializationData data, object item)
                {
                    base.FillProperties(data, item);

                    (item as Shape)._a = (double) data.GetPropertyValue(nameof(A));
                    (item as Shape)._b = (double) data.GetPropertyValue(nameof(B));
                    (item as Shape)._c = (double) data.GetPropertyValue(nameof(C));
                    (item as Shape)._d = (double) data.GetPropertyValue(nameof(D));
                    (item as Shape)._e = (double) data.GetPropertyValue(nameof(E));
                    (item as Shape)._f = (double) data.GetPropertyValue(nameof(F));
                    (item as Shape)._g = (double) data.GetPropertyValue(nameof(G));
                }
            }
        }

        /// <summary>
        /// Creates an empty CM Data for deserialization and leaves filling its properties to the
        /// base Activator.
        /// </summary>
        public new class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
