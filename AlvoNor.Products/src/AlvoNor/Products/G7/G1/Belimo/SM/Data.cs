/*
 * Holds the dimensions and port setup of one actuator product. Data takes its outer Depth, Height
 * and Width from the nested Shape and supplies default dimensions with one reference image. It
 * also gives the shaft port a constant region. Shape keeps seven dimensions, reports changes
 * through SetValue and writes them under their property names. Its Activator rebuilds a Shape by
 * reading those same names back into the fields. Data's Activator only constructs an empty Data.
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

namespace AlvoNor.Products.G7.G1.Belimo.SM
{
    /// <summary>
    /// Actuator data whose overall size comes from the shape dimensions; the shaft port region is
    /// fixed when the object is built.
    /// </summary>
    public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
    {
        public Data()
            : base()
        {
            // NeedToUpdatePortRegions returns false, so no property change asks for the region
            // again after this call.
            UpdatePortRegions();
        }

        /// <summary>
        /// The as cast yields null when the stored shape is not this Shape, and Depth, Height and
        /// Width then throw on access.
        /// </summary>
        public new Shape ShapeDescription => base.ShapeDescription as Shape;
        /// <summary>
        /// With the default dimensions, Depth is C = 0.088 and Height is B = 0.064.
        /// </summary>
        public override double Depth => ShapeDescription.C;
        public override double Height => ShapeDescription.B;
        /// <summary>
        /// Width adds up three parts; with the defaults this is 0.03 + 0.109 + 0.041 = 0.18.
        /// </summary>
        public override double Width => ShapeDescription.D + ShapeDescription.F + ShapeDescription.G;

        /// <summary>
        /// Default catalogue dimensions, in metres, that match the reference image.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            // The appearance is the only one passed to Shape's params constructor, so the default
            // shape has exactly one image.
            var shape = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri(@"7/1/Belimo/SM/Images/Shape.png", UriKind.Relative)));

            // The initializer runs after construction and goes through each setter. Every default
            // differs from the starting 0, so each assignment reaches SetValue with the changed
            // flag set.
            return new Shape(shape)
            {
                A = 0.056,
                B = 0.064,
                C = 0.088,
                D = 0.03,
                E = 0.139,
                F = 0.109,
                G = 0.041,
            };
        }

        /// <summary>
        /// No property change recalculates the port region, so its diameter stays fixed.
        /// </summary>
        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            return false;
        }

        public override void UpdatePortRegions()
        {
            // Can be null because this is called from the constructor.
            if (ShaftPortData != null)
            {
                // Both arguments are constants, so the region is the same whatever the shape
                // dimensions are.
                ShaftPortData.Region = new Ellipse(.020, 0);
            }
        }

        /// <summary>
        /// Returns a newly constructed Data and reads nothing from the deserialization data passed
        /// in.
        /// </summary>
        public new class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        /// <summary>
        /// Seven plain dimensions. A to G only have meaning through how Data and the 3D factory
        /// read them.
        /// </summary>
        public class Shape : ShapeDescription
        {
            /// <summary>
            /// Each field stays 0 until the initializer, a setter or FillProperties writes it.
            /// </summary>
            private double _a;
            private double _b;
            private double _c;
            private double _d;
            private double _e;
            private double _f;
            private double _g;

            /// <summary>
            /// Created lazily; the order of the names sets the order of the listed properties.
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

            /// <summary>
            /// Because of params, new Shape() is valid and passes an empty array, which the
            /// Activator relies on.
            /// </summary>
            public Shape(params ImageAppearance[] shapesAppearances)
                : base(shapesAppearances)
            { }

            /// <summary>
            /// The same static sequence is shared by all instances. Since Select is deferred, each
            /// enumeration calls CreateProperty again.
            /// </summary>
            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            /// <summary>
            /// Every property uses its own name both as the SetValue key and as the serialization
            /// key.
            /// </summary>
            public double A
            {
                get
                {
                    return _a;
                }
                set
                {
                    // The changed flag passed to SetValue keeps equal assignments from raising
                    // change notifications.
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
            /// The keys written here must match the keys read back in FillProperties.
            /// </summary>
            public override void Serialize(ISerializationData data)
            {
                // The base state is written first, then the seven values. AddValueType infers
                // double from each field's type.
                base.Serialize(data);
                data.AddValueType(_a, nameof(A));
                data.AddValueType(_b, nameof(B));
                data.AddValueType(_c, nameof(C));
                data.AddValueType(_d, nameof(D));
                data.AddValueType(_e, nameof(E));
                data.AddValueType(_f, nameof(F));
                data.AddValueType(_g, nameof(G));
            }

            public class Activator : ShapeDescription.Activator
            {
                /// <summary>
                /// No images are passed here, so the new Shape starts with an empty appearance
                /// array.
                /// </summary>
                public override object CreateObject(IDeserializationData data)
                {
                    return new Shape();
                }

                /// <summary>
                /// Fields are written directly, so loading raises no change notifications; a
                /// missing key fails on the double cast.
                /// </summary>
                public override void FillProperties(IDeserializationData data, object item)
                {
                    // The base runs first so its state is restored before the dimensions. If item
                    // is not a Shape, the as cast gives null and the first field write throws.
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
