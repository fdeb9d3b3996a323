/*
 * Holds the data for a Belimo TF actuator: a nested Shape carries seven dimensions A to G, and
 * Depth, Height and Width are read from G, A and E. CreateShapeDescription returns a Shape with
 * fixed default values and a shape image. The shaft port's region is a fixed ellipse, set in the
 * constructor and again on each call to UpdatePortRegions. Shape passes every edit through
 * SetValue, writes its seven fields after the base serialization, and its Activator reads them
 * back by name straight into the fields.
 */
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Electrical.Components.Actuator;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ellipse = LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;

namespace AlvoNor.Products.G7.G1.Belimo.TF
{
    public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
    {
        public Data()
            : base()
        {
            // The region depends on no property, so it is set here once and
            // NeedToUpdatePortRegions below always answers false.
            UpdatePortRegions();
        }

        /// <summary>
        /// Returns null when the base shape description is not a Shape, and the three dimension
        /// properties below then throw.
        /// </summary>
        public new Shape ShapeDescription => base.ShapeDescription as Shape;
        /// <summary>
        /// With the defaults from CreateShapeDescription, Depth, Height and Width are 0.077, 0.084
        /// and 0.104.
        /// </summary>
        public override double Depth => ShapeDescription.G;
        public override double Height => ShapeDescription.A;
        public override double Width => ShapeDescription.E;

        /// <summary>
        /// Each call builds a new Shape, and the initializer goes through the property setters, so
        /// every default passes through SetValue like any later edit.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            var shape = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri(@"7/1/Belimo/TF/Images/Shape.png", UriKind.Relative)));

            return new Shape(shape)
            {
                A = 0.084,
                B = 0.061,
                C = 0.017,
                D = 0.02,
                E = 0.104,
                F = 0.084,
                G = 0.077,

            };
        }

        /// <summary>
        /// Always false, whatever property changed.
        /// </summary>
        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            return false;
        }

        public override void UpdatePortRegions()
        {
            // Without shaft port data there is nothing to update, and the call does nothing.
            if (ShaftPortData != null)
            {
                // The region is the same fixed ellipse for every Shape, whatever its dimensions.
                ShaftPortData.Region = new Ellipse(.012, 0);
            }

        }

        public new class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        /// <summary>
        /// The seven dimensions have no range checks and stay at zero until set or deserialized.
        /// </summary>
        public class Shape : ShapeDescription
        {
            private double _a;
            private double _b;
            private double _c;
            private double _d;
            private double _e;
            private double _f;
            private double _g;

            /// <summary>
            /// Select is lazy, so the property objects are created again each time
            /// AvailableProperties is enumerated, not once when the static field is set.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties = (new[]
                {
                nameof(A),
                nameof(B),
                nameof(C),
                nameof(D),
                nameof(E),
                nameof(F),
                nameof(G)
                }).Select(name => CreateProperty<Shape>(name));

            public Shape(params ImageAppearance[] shapesAppearances)
                : base(shapesAppearances)
            { }

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            public double A
            {
                get
                {
                    return _a;
                }
                set
                {
                    // The second argument tells SetValue whether the value changed; the doubles
                    // are compared exactly, so any difference counts as a change.
                    SetValue(nameof(A), value != _a, value, ref _a);
                }
            }

            public double B
            {
                get
                {
                    return _b;
                }
                set
                {
                    SetValue(nameof(B), value != _b, value, ref _b);
                }
            }

            public double C
            {
                get
                {
                    return _c;
                }
                set
                {
                    SetValue(nameof(C), value != _c, value, ref _c);
                }
            }

            public double D
            {
                get
                {
                    return _d;
                }
                set
                {
                    SetValue(nameof(D), value != _d, value, ref _d);
                }
            }

            public double E
            {
                get
                {
                    return _e;
                }
                set
                {
                    SetValue(nameof(E), value != _e, value, ref _e);
                }
            }

            public double F
            {
                get
                {
                    return _f;
                }
                set
                {
                    SetValue(nameof(F), value != _f, value, ref _f);
                }
            }

            public double G
            {
                get
                {
                    return _g;
                }
                set
                {
                    SetValue(nameof(G), value != _g, value, ref _g);
                }
            }

            /// <summary>
            /// Base data is written first, then each field under its property name; FillProperties
            /// reads the same names back.
            /// </summary>
            public override void Serialize(ISerializationData data)
            {
                base.Serialize(data);
                data.AddValueType(_a, nameof(A));
                data.AddValueType(_b, nameof(B));
                data.AddValueType(_c, nameof(C));
                data.AddValueType(_d, nameof(D));
                data.AddValueType(_e, nameof(E));
                data.AddValueType(_f, nameof(F));
                data.AddValueType(_g, nameof(G));
            }

            /// <summary>
            /// CreateObject makes an empty Shape with no appearances, which FillProperties then
            /// fills.
            /// </summary>
            public new class Activator : ShapeDescription.Activator
            {
                public override object CreateObject(IDeserializationData data)
                {
                    return new Shape();
                }

                /// <summary>
                /// Values go straight into the fields, bypassing the setters and SetValue. Each
                /// cast throws unless GetPropertyValue returns a boxed double.
                /// </summary>
                public override void FillProperties(IDeserializationData data, object item)
                {
                    base.FillProperties(data, item);
                    (item as Shape)._a = (double)data.GetPropertyValue(nameof(A));
                    (item as Shape)._b = (double)data.GetPropertyValue(nameof(B));
                    (item as Shape)._c = (double)data.GetPropertyValue(nameof(C));
                    (item as Shape)._d = (double)data.GetPropertyValue(nameof(D));
                    (item as Shape)._e = (double)data.GetPropertyValue(nameof(E));
                    (item as Shape)._f = (double)data.GetPropertyValue(nameof(F));
                    (item as Shape)._g = (double)data.GetPropertyValue(nameof(G));
                }
            }
        }
    }
}
