/*
 * Describes a GM actuator by six shape lengths, A to E and H, with outer size derived as width A +
 * 2E, height B + 2E and depth C. CreateShapeDescription returns a new Shape with default lengths
 * and one image appearance, but does not attach it. The shaft port region is a fixed ellipse, set
 * when the object is constructed and again whenever UpdatePortRegions runs. Shape saves its
 * lengths under their property names through Serialize.
 */
namespace AlvoNor.Products.G7.G1.Belimo.GM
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
    using Ellipse = LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;

    public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
    {
        public Data()
        {
            // Sets the shaft port region as soon as the object exists. The null check in
            // UpdatePortRegions makes this a no-op when there is no shaft port data yet.
            this.UpdatePortRegions();
        }

        public new Shape ShapeDescription => base.ShapeDescription as Shape;

        public override double Depth => this.ShapeDescription.C;
        /// <summary>
        /// With the defaults, height is 0.620 + 2 * 0.020 = 0.660 and width is 0.720 + 0.040 =
        /// 0.760, while depth is C = 1.000.
        /// </summary>
        public override double Height => this.ShapeDescription.B + 2.0 * this.ShapeDescription.E;
        public override double Width => this.ShapeDescription.A + 2.0 * this.ShapeDescription.E;

        public ShapeDescription CreateShapeDescription()
        {
            var shapesAppearances = new List<ImageAppearance>();

            var shapeAppearance = new ImageAppearance(
                new LorsaRa.Common.StaticBaseAndDefaultUriContainer<ShapeDescription>(
                    new System.Uri("7/IBW/Data/Images/Shape.png", System.UriKind.Relative)));

            shapesAppearances.Add(shapeAppearance);

            return new Shape(shapesAppearances)
                   {
                       A = 0.720,
                       B = 0.620,
                       C = 1.000,
                       D = 0.010,
                       E = 0.020,
                       H = 0.010
                   };
        }

        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            // True only for the names A and B. Changes to C, D, E or H, or any other name, give
            // false.
            return propertyName == nameof(Shape.A) || propertyName == nameof(Shape.B);
        }

        public override void UpdatePortRegions()
        {
            if (this.ShaftPortData is null) return;

            // The region size 0.02 is constant and does not depend on any shape length.
            this.ShaftPortData.Region = new Ellipse(0.02, GeometryWithBorderModes.FillBorderValue);
        }

        public class Shape : LorsaRa.Products.ShapeDescription
        {
            private double _a;
            private double _b;
            private double _c;
            private double _d;
            private double _e;
            private double _h;

            private static readonly IEnumerable<IProperty> _availableProperties;

            static Shape()
            {
                // Select is deferred, so CreateProperty<Shape> runs again on each enumeration of
                // AvailableProperties.
                _availableProperties = new[] {nameof(A), nameof(B), nameof(C), nameof(D), nameof(E), nameof(H)}
                                      .Select(name => CreateProperty<Shape>(name));
            }

            /// <summary>
            /// Takes a collection rather than params, so callers must pass an enumerable of
            /// appearances, as CreateShapeDescription does.
            /// </summary>
            public Shape(IEnumerable<ImageAppearance> shapesAppearances) : base(shapesAppearances) {}

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            /// <summary>
            /// nameof(this.A) yields just A, the same key as nameof(A). The change flag compares
            /// doubles exactly.
            /// </summary>
            public double A { get => this._a; set => this.SetValue(nameof(this.A), value != this._a, value, ref this._a); }
            public double B { get => this._b; set => this.SetValue(nameof(this.B), value != this._b, value, ref this._b); }
            public double C { get => this._c; set => this.SetValue(nameof(this.C), value != this._c, value, ref this._c); }
            public double D { get => this._d; set => this.SetValue(nameof(this.D), value != this._d, value, ref this._d); }
            public double E { get => this._e; set => this.SetValue(nameof(this.E), value != this._e, value, ref this._e); }
            public double H { get => this._h; set => this.SetValue(nameof(this.H), value != this._h, value, ref this._h); }

            public override void Serialize(ISerializationData data)
            {
                base.Serialize(data);

                // Each length is stored under its property name after the base data, so these
                // names are the keys the stored data uses.
                data.AddValueType(this._a, nameof(this.A));
                data.AddValueType(this._b, nameof(this.B));
                data.AddValueType(this._c, nameof(this.C));
                data.AddValueType(this._d, nameof(this.D));
                data.AddValueType(this._e, nameof(this.E));
                data.AddValueType(this._h, nameof(this.H));
            }
        }
    }
}
