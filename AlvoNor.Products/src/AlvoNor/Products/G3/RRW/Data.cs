/*
 * Describes a rotating recuperator whose outer size and port openings all come from a nested Shape
 * holding twelve named dimensions. Depth, Height and Width read I, H and B from that shape, and
 * Type is fixed to Rotational. CreateShapeDescription supplies a default shape with a preview
 * image. UpdatePortRegions copies D and C into the four port regions, so it must run after the
 * shape and all port data exist. When a Shape is deserialized, its Activator writes each field
 * directly instead of going through the property setters.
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

using LorsaRa.Physics;

using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;

namespace AlvoNor.Products.G3.RRW
{
    public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
    {
        /// <summary>
        /// Hides the base property with a typed view. The `as` cast yields null when the base holds
        /// some other ShapeDescription type, and Depth, Height and Width then throw because they
        /// dereference it.
        /// </summary>
        public new Shape ShapeDescription
        {
            get
            {
                return base.ShapeDescription as Shape;
            }
        }


        /// <summary>
        /// Depth is the shape's I. In the default shape that is 0.4420, which is larger than the
        /// housing depth J of 0.2950 used by the 3D model.
        /// </summary>
        public override double Depth
        {
            get
            {
                return ShapeDescription.I;
            }
        }

        public override double Height
        {
            get
            {            
                return ShapeDescription.H;
            }
        }

        public override double Width
        {
            get
            {
                return ShapeDescription.B;
            }
        }

        /// <summary>
        /// Every instance reports Rotational, whatever its shape values are.
        /// </summary>
        public override LorsaRa.Products.HVAC.Components.Recuperator.Type Type
        {
            get
            {
                return LorsaRa.Products.HVAC.Components.Recuperator.Type.Rotational;
            }
        }


        /// <summary>
        /// Builds a new default shape on each call. Nothing here assigns it to ShapeDescription.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            // The image path is relative, so where it resolves depends on the base URI supplied by
            // StaticBaseAndDefaultUriContainer.
            ImageAppearance shape = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("3/RRW/Data/Images/Shape.png", UriKind.Relative)));

            // Default dimensions, in the same units that Model3DFactory mixes with its 0.005 media
            // thickness. Port openings are D by C (0.40 by 0.20), and the adapter sizes C1, C2, D1
            // and D2 grow in 0.02 steps.
            return new Shape(shape) { B = 0.58, C = 0.20, C1 = 0.22, C2 = 0.24, D = 0.40, D1 = 0.42, D2 = 0.44, F = 0.16, G = 0.06, H = 0.72, I = 0.4420, J = 0.2950 };


        }





        /// <summary>
        /// Sets all four ports to the same D-by-C rectangle; with the defaults that is 0.40 by
        /// 0.20. The specification argument is not read.
        /// </summary>
        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            Shape shape = ShapeDescription;

            // If the shape or any port or port data is missing, nothing is assigned, so regions
            // set earlier stay as they were.
            if (shape == null || AirInlet == null || AirInlet.InputPortData == null || AirInlet.OutputPortData == null || AirExhaust == null || AirExhaust.InputPortData == null || AirExhaust.OutputPortData == null)
                return;

            // The rectangle is built with D first and C second, so D gives the width argument and
            // C the height argument.
            AirInlet.InputPortData.Region = new Rectangle (shape.D, shape.C);
            AirInlet.OutputPortData.Region = new Rectangle (shape.D, shape.C);

            AirExhaust.InputPortData.Region = new Rectangle (shape.D, shape.C);
            AirExhaust.OutputPortData.Region = new Rectangle (shape.D, shape.C);
        }

        public class Shape : ShapeDescription
        {
            #region Fields

            private double _b;
            private double _c;
            private double _c1;
            private double _c2;
            private double _d;
            private double _d1;
            private double _d2;
            private double _f;
            private double _g;
            private double _h;
            private double _i;
            private double _j;

            #endregion
            #region AvailableProperties

            /// <summary>
            /// Select is deferred, so CreateProperty&lt;Shape&gt; runs again every time this
            /// sequence is enumerated, and each enumeration returns new property objects. The names
            /// must match both the SetValue names and the keys read in Activator.FillProperties.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties = new string[]
                   {
                       "B", "C", "C1", "C2", "D", "D1", "D2", "F", "G", "H", "I", "J"
                   }
                .Select(name => CreateProperty<Shape>(name));

            #endregion
            /// <summary>
            /// Creates a ShapeDescription that holds the passed <see cref="ImageAppearance"/>s.
            /// </summary>
            public Shape(params ImageAppearance[] appearances)
                : base(appearances)
            {
            }

            public override IEnumerable<IProperty> AvailableProperties
            {
                get
                {
                    return _availableProperties;
                }
            }

            #region Property   B

            public double B
            {
                get
                {
                    return _b;
                }

                set
                {
                    // The changed flag uses plain double inequality, so assigning an equal value
                    // passes false. Each of the eleven setters after this one uses the same
                    // pattern, with its own name and field.
                    SetValue<double>("B", (value != _b), value, ref _b);
                }
            }

            #endregion
            #region Property   C

            public double C
            {
                get
                {
                    return _c;
                }

                set
                {
                    SetValue<double>("C", (value != _c), value, ref _c);
                }
            }

            #endregion
            #region Property   C1

            public double C1
            {
                get
                {
                    return _c1;
                }

                set
                {
                    SetValue<double>("C1", (value != _c1), value, ref _c1);
                }
            }

            #endregion
            #region Property   C2

            public double C2
            {
                get
                {
                    return _c2;
                }

                set
                {
                    SetValue<double>("C2", (value != _c2), value, ref _c2);
                }
            }

            #endregion
            #region Property   D

            public double D
            {
                get
                {
                    return _d;
                }

                set
                {
                    SetValue<double>("D", (value != _d), value, ref _d);
                }
            }

            #endregion
            #region Property   D1

            public double D1
            {
                get
                {
                    return _d1;
                }

                set
                {
                    SetValue<double>("D1", (value != _d1), value, ref _d1);
                }
            }

            #endregion
            #region Property   D2

            public double D2
            {
                get
                {
                    return _d2;
                }

                set
                {
                    SetValue<double>("D2", (value != _d2), value, ref _d2);
                }
            }
            #endregion
            #region Property   F

            public double F
            {
                get
                {
                    return _f;
                }

                set
                {
                    SetValue<double>("F", (value != _f), value, ref _f);
                }
            }

            #endregion
            #region Property   G

            public double G
            {
                get
                {
                    return _g;
                }

                set
                {
                    SetValue<double>("G", (value != _g), value, ref _g);
                }
            }

            #endregion
            #region Property   H

            public double H
            {
                get
                {
                    return _h;
                }

                set
                {
                    SetValue<double>("H", (value != _h), value, ref _h);
                }
            }

            #endregion
            #region Property   I

            public double I
            {
                get
                {
                    return _i;
                }

                set
                {
                    SetValue<double>("I", (value != _i), value, ref _i);
                }
            }

            #endregion
            #region Property   J

            public double J
            {
                get
                {
                    return _j;
                }

                set
                {
                    SetValue<double>("J", (value != _j), value, ref _j);
                }
            }

            #endregion

            #region Activator

            public class Activator : ShapeDescription.Activator
            {
                /// <summary>
                /// Creates a shape with no image appearances. The dimensions stay at zero until
                /// FillProperties runs.
                /// </summary>
                public override object CreateObject(IDeserializationData data)
                {
                    return new Data.Shape();
                }
                public override void FillProperties(IDeserializationData data, object item)
                {
                    // Each value is unboxed straight into a field, so no SetValue call happens
                    // during loading. A missing or null value throws NullReferenceException on
                    // unboxing, a value of another boxed type throws InvalidCastException, and an
                    // item that is not a Shape makes the `as` cast null and throws as well.
                    base.FillProperties(data, item);
                    (item as Shape)._b = (double)data.GetPropertyValue("B");
                    (item as Shape)._c = (double)data.GetPropertyValue("C");
                    (item as Shape)._c1 = (double)data.GetPropertyValue("C1");
                    (item as Shape)._c2 = (double)data.GetPropertyValue("C2");
                    (item as Shape)._d = (double)data.GetPropertyValue("D");
                    (item as Shape)._d1 = (double)data.GetPropertyValue("D1");
                    (item as Shape)._d2 = (double)data.GetPropertyValue("D2");
                    (item as Shape)._f = (double)data.GetPropertyValue("F");
                    (item as Shape)._g = (double)data.GetPropertyValue("G");
                    (item as Shape)._h = (double)data.GetPropertyValue("H");
                    (item as Shape)._i = (double)data.GetPropertyValue("I");
                    (item as Shape)._j = (double)data.GetPropertyValue("J");
                }
            }

            #endregion
        }
    }
}
