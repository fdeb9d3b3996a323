/*
 * Data for the MSKT damper. The outer sizes come from a shape with diameter D1 and lengths L1 and
 * L2. CreateShapeDescription supplies a shape with set defaults and an image. UpdatePortRegions
 * makes both air ports circles of diameter D1. The nested Shape stores the three sizes, exposes
 * them as properties and writes them when serialized. Its Activator reads the values back under
 * the same names.
 */
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.MSKT
{
    public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
    {
        public new Shape ShapeDescription { get { return base.ShapeDescription as Shape; } }

        /// <summary>
        /// Depth is L1 plus L2 at each end, and height adds a fixed 0.05 to D1. With the defaults:
        /// depth 0.12 + 2 * 0.04 = 0.2, height 0.13, width 0.08.
        /// </summary>
        public override double Depth { get { return ShapeDescription.L1 + ShapeDescription.L2 * 2; } }
        public override double Height { get { return ShapeDescription.D1 + 0.05; } }
        public override double Width { get { return ShapeDescription.D1; } }

        public ShapeDescription CreateShapeDescription()
        {
            // The image path is relative and is resolved by the StaticBaseAndDefaultUriContainer.
            var image = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new System.Uri("7/1/MSKT/Images/Shape.png", System.UriKind.Relative)));

            return new Shape(image)
            {
                 D1 = 0.08,
                 L1 = 0.12,
                 L2 = 0.04
            };
        }
        
        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var shape = ShapeDescription;
            // Returns without change when the shape or either air port is missing; otherwise both
            // ports get the same D1 ellipse, face and border.
            if (shape == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null) return;
            Air.InputPortData.Region = new Ellipse(shape.D1, GeometryWithBorderModes.BorderAndFace);
            Air.OutputPortData.Region = new Ellipse(shape.D1, GeometryWithBorderModes.BorderAndFace);
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        public class Shape : ShapeDescription
        {
            #region Private Fields

            private static readonly System.Collections.Generic.IEnumerable<IProperty> _availableProperties;

            private double _d1;

            private double _l1;

            private double _l2;

            #endregion

            #region Initialization and release of resources

            static Shape()
            {
                // Select is deferred, so CreateProperty<Shape> runs each time the sequence is
                // enumerated, not once here.
                _availableProperties = new[]
                {
                    "D1",
                    "L1",
                    "L2"
                }.Select(name => CreateProperty<Shape>(name));
            }

            /// <summary>
            ///     Initializes a new instance of the <see cref="Shape" /> class.
            /// </summary>
            public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances)
            {
            }

            #endregion

            #region Properties

            public override System.Collections.Generic.IEnumerable<IProperty> AvailableProperties
            {
                get { return _availableProperties; }
            }

            public double D1
            {
                get { return _d1; }
                // The second argument tells SetValue whether the new value differs from the stored
                // one.
                set { SetValue("D1", value != _d1, value, ref _d1); }
            }

            public double L1
            {
                get { return _l1; }
                set { SetValue("L1", value != _l1, value, ref _l1); }
            }

            public double L2
            {
                get { return _l2; }
                set { SetValue("L2", value != _l2, value, ref _l2); }
            }

            #endregion

            #region Serialization

            public override void Serialize(ISerializationData data)
            {
                // Base data goes first. The keys D1, L1 and L2 must match those that
                // FillProperties reads back.
                base.Serialize(data);

                data.AddValueType(_d1, "D1");
                data.AddValueType(_l1, "L1");
                data.AddValueType(_l2, "L2");
            }

            #endregion

            #region Nested Types

            public class Activator : ShapeDescription.Activator
            {
                #region Overrides

                public override object CreateObject(IDeserializationData data)
                {
                    return new Shape();
                }

                public override void FillProperties(IDeserializationData data, object item)
                {
                    // Each value is cast straight to double, so the stored value must be a boxed
                    // double under each of the three keys.
                    base.FillProperties(data, item);

                    (item as Shape).D1 = (double)data.GetPropertyValue("D1");
                    (item as Shape).L1 = (double)data.GetPropertyValue("L1");
                    (item as Shape).L2 = (double)data.GetPropertyValue("L2");
                }

                #endregion
            }

            #endregion
        }
    }
}
