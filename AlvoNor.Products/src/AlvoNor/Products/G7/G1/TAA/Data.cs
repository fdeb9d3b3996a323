/*
 * Silencer data whose outer size and air-port shape come from the nested Shape, which holds five
 * dimensions: A, B, D, d and E. Depth is A, while height and width are both D. UpdatePortRegions
 * gives both air ports an ellipse built from d. Shape stores each dimension through SetValue and
 * writes the values in Serialize. Its Activator reads them back under the same case-sensitive
 * keys, so "D" and "d" stay separate entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.G7.G1.TAA
{
    public class Data : LorsaRa.Products.HVAC.Components.Silencer.Data
    {
        /// <summary>
        /// The as cast yields null when the stored base shape is of another type; UpdatePortRegions
        /// checks for that null, but Depth, Height and Width read through it directly.
        /// </summary>
        public new Shape ShapeDescription { get => base.ShapeDescription as Shape; set => base.ShapeDescription = value; }

        public override double Depth => ShapeDescription.A;

        /// <summary>
        /// Height and Width both come from D, so the footprint is square; for example, D = 0.2
        /// gives 0.2 by 0.2.
        /// </summary>
        public override double Height => ShapeDescription.D;

        public override double Width => ShapeDescription.D;

        /// <summary>
        /// Leaves the port regions untouched if the shape, the air data or either port is missing.
        /// </summary>
        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var shape = ShapeDescription;

            if (shape is null || Air is null || Air.InputPortData is null || Air.OutputPortData is null)
                return;

            // One ellipse object is built from d, not D, and assigned to both the input and output
            // port.
            var region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(shape.d, LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes.ClosedRegion);

            Air.InputPortData.Region = region;
            Air.OutputPortData.Region = region;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Silencer.Data.Activator
        {
            /// <summary>
            /// Returns an empty Data for the deserializer.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Data();
            }
        }
        //Здесь новые размеры
        public class Shape: LorsaRa.Products.ShapeDescription
        {
            public Shape(params LorsaRa.Data.ImageAppearance[] shapesAppearances) : base(shapesAppearances)
            {
            }

            public override IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> AvailableProperties => _availableProperties;
            /// <summary>
            /// Select is deferred, so each enumeration of AvailableProperties calls CreateProperty
            /// again for the five names, which must match the property names.
            /// </summary>
            private static readonly IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> _availableProperties = new[] { "A", "B", "D", "d", "E" }.Select(name => CreateProperty<Shape>(name));

            private double _a;
            public double A
            {
                get => _a;
                // setFlag is true only when the value changes; for example, setting A from 0.5 to
                // 0.5 passes false.
                set => SetValue(name: "A", setFlag: value != _a, value, ref _a);
            }
            private double _b;
            public double B
            {
                get => _b;
                set => SetValue(name: "B", setFlag: value != _b, value, ref _b);
            }

            private double _D;
            public double D
            {
                get => _D;
                set => SetValue(name: "D", setFlag: value != _D, value, ref _D);
            }

            private double _d;
            public double d
            {
                get => _d;
                set => SetValue(name: "d", setFlag: value != _d, value, ref _d);
            }

            private double _e;
            public double E
            {
                get => _e;
                set => SetValue(name: "E", setFlag: value != _e, value, ref _e);
            }

            public override void Serialize(LorsaRa.Common.XML.ISerializationData data)
            {
                base.Serialize(data);

                // These keys must match the ones FillProperties reads below.
                data.Add(_a, "A");
                data.Add(_b, "B");
                data.Add(_D, "D");
                data.Add(_d, "d");
                data.Add(_e, "E");
            }

            public class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
                {
                    // The params constructor is called with no appearances.
                    return new Shape();
                }

                public override void FillProperties(LorsaRa.Common.XML.IDeserializationData data, object item)
                {
                    // Writes the backing fields directly, bypassing SetValue, and each cast needs
                    // the stored value to be a boxed double.
                    base.FillProperties(data, item);
                    (item as Shape )._a = (double)data.GetPropertyValue("A");
                    (item as Shape)._b = (double)data.GetPropertyValue("B");
                    (item as Shape)._D = (double)data.GetPropertyValue("D");
                    (item as Shape)._d = (double)data.GetPropertyValue("d");
                    (item as Shape)._e = (double)data.GetPropertyValue("E");
                }
            }
        }
    }
}
