/*
 * Holds the specification data for a unit with a heater whose outer size and port regions come
 * from seven shape measurements, A to G, kept in the nested Shape. Width and Height pick among C,
 * E and A by the specification's unit size and manipulation space position. UpdatePortRegions
 * turns D, and E for large units, into one region shared by Input and Output. Shape carries its
 * measurements through serialization: Serialize writes them, and its Activator reads them back
 * under the same keys.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using LorsaRa.Products.Specifications;
using System;


namespace AlvoNor.Products.G2.RM
{
    /// <summary>
    /// Product specification data.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Units.UnitWithHeater.Data
    {
        #region Nested Types

        /// <summary>
        /// Creates a bare Data instance when the deserializer asks for this type; nothing is read
        /// from the data here.
        /// </summary>
        public class Activator :      LorsaRa.Products.HVAC.Units.UnitWithHeater.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        #endregion Nested Types

        #region Properties

        /// <summary>
        /// The base specification cast to this product's Specification; it is null when none is set
        /// or when it is of another type.
        /// </summary>
        public Specification Specification
        {
            get
            {
                return base.Specification as Specification;
            }
        }

        /// <summary>
        /// Hides the base ShapeDescription with a typed view. A shape of another type reads as
        /// null, and the setter stores any Shape in the base.
        /// </summary>
        public new Shape ShapeDescription
        {
            get { return base.ShapeDescription as Shape; }
            set { base.ShapeDescription = value; }
        }

        [SuppressMessage(
            "Globalization",
            "CA1308:Normalize strings to uppercase",
            Justification =
                "Normalized means that value should be a non-empty string where each letter " +
                   "is encoded by a single Char value in the range '\u0041' - '\u005A', '\u0061' - '\u007A', '\u00C0' - '\u00F6', '\u00F8' - '\u00FF', or '\u0100' - '\u017F'.")]
        public override double Width
        {
            // Below unit size 2400, Width is C when ManipulationSpacePosition is 0 and E for any
            // other position; from 2400 up it is A. With no specification it is 0. Example: size
            // 1200 with position 1 gives E.
            get
            {
                if (Specification != null)
                {
                    if (Specification.UnitSize < 2400)
                    {
                        if (Specification.ManipulationSpacePosition == 0)
                        {
                            return ShapeDescription.C;
                        }
                        else
                        {
                            return ShapeDescription.E;
                        };
                    }
                    else
                    {
                        return ShapeDescription.A;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        public override double Height
        {
            // For small units this mirrors Width, so position 0 gives E and any other position
            // gives C, swapping the two. From 2400 up, Height is C. Example: size 1200 with
            // position 0 gives Width C and Height E, while size 3000 gives Width A and Height C.
            get
            {
                if (Specification != null)
                {
                    if (Specification.UnitSize < 2400)
                    {
                        if (Specification.ManipulationSpacePosition == 0)
                        {
                            return ShapeDescription.E;
                        }
                        else
                        {
                            return ShapeDescription.C;
                        };
                    }
                    else
                    {
                        return ShapeDescription.C;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        [SuppressMessage(
            "Globalization",
            "CA1308:Normalize strings to uppercase",
            Justification =
                "Normalized means that value should be a non-empty string where each letter " +
                   "is encoded by a single Char value in the range '\u0041' - '\u005A', '\u0061' - '\u007A', '\u00C0' - '\u00F6', '\u00F8' - '\u00FF', or '\u0100' - '\u017F'.")]
        public override double Depth
        {
            // Depth is B for every unit size and position, unlike Width and Height.
            get
            {
                return ShapeDescription.B;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Input and Output get the same region object. Below size 2400 it is an ellipse built from
        /// D alone; otherwise it is a D by E rectangle centred on the origin. Borders are included
        /// in both cases.
        /// </summary>
        public override void UpdatePortRegions()
        {
            // All four are read below, so the method does nothing until the shape, both ports and
            // the specification exist.
            if (ShapeDescription == null ||
                Input == null ||
                Output == null ||
                Specification == null)
            {
                return;
            }

            Ellipse r;
            if (Specification.UnitSize < 2400)
            {                
                r = new Ellipse(ShapeDescription.D, GeometryWithBorderModes.IncludeBorders);
                Input.Region = r;
                Output.Region = r;
            }
            else
            {
                // Example: D 500 and E 300 give a 500 by 300 rectangle centred on the origin.
                double w = ShapeDescription.D;
                double h = ShapeDescription.E;
                Rectangle r2 = new Rectangle(w, h, OriginLocation.Center, GeometryWithBorderModes.IncludeBorders);
                Input.Region = r2;
                Output.Region = r2;
            }
            
        }

        /// <summary>
        /// Only D and E feed the port regions, so only these names report that the regions need
        /// updating. The names must match the keys Shape passes to SetValue.
        /// </summary>
        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            return propertyName == "D" || propertyName == "E";
        }


        #endregion Methods

        /// <summary>
        /// When a Product is set as the Heater, clearing of its price list key is switched on
        /// before the base handling runs. A null or non-Product value goes straight to the base.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            if (propertyName == "Heater" &&
                newValue is Product)
                (newValue as Product)!.SetClearPriceListKey(true);
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
        }

        /// <summary>
        /// Seven measurements, A to G, each kept in its own field, exposed as a property and listed
        /// in AvailableProperties.
        /// </summary>
        public class Shape : LorsaRa.Products.ShapeDescription
        {
            #region Nested Types

            public class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                public override object CreateObject(IDeserializationData data)
                {
                    return new Shape();
                }

                /// <summary>
                /// Each key must hold a boxed double, because the unboxing casts throw if a value
                /// is missing or of another type. The item must also be a Shape, or the member
                /// access throws.
                /// </summary>
                public override void FillProperties(IDeserializationData data, object item)
                {
                    base.FillProperties(data, item);

                    (item as Shape)._a = (double)data.GetPropertyValue("A");
                    (item as Shape)._b = (double)data.GetPropertyValue("B");
                    (item as Shape)._c = (double)data.GetPropertyValue("C");
                    (item as Shape)._d = (double)data.GetPropertyValue("D");
                    (item as Shape)._e = (double)data.GetPropertyValue("E");
                    (item as Shape)._f = (double)data.GetPropertyValue("F");
                    (item as Shape)._g = (double)data.GetPropertyValue("G");
                }
            }

            #endregion Nested Types

            #region Fields

            /// <summary>
            /// Shared by every Shape and assigned once in the static constructor.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties;

            #endregion
            #region Constructors

            static Shape()
            {
                // The query is deferred, so CreateProperty runs again for each name every time the
                // sequence is enumerated.
                _availableProperties = from name in new[] { "A", "B", "C", "D", "E", "F", "G" }
                                       select LorsaRa.Products.ShapeDescription.CreateProperty<Shape>(name);
            }


            public Shape(params ImageAppearance[] shapesAppearances)
                : base(shapesAppearances)
            {
            }

            #endregion Constructors

            #region Properties

            public override IEnumerable<IProperty> AvailableProperties
            {
                get { return _availableProperties; }
            }

            private double _a;
            public double A
            {
                get { return _a; }
                // The second argument tells SetValue whether the value differs. NaN never equals
                // itself, so setting NaN always counts as a change; the same holds for B to G.
                set { SetValue("A", value != _a, value, ref _a); }
            }

            private double _b;
            public double B
            {
                get { return _b; }
                set { SetValue("B", value != _b, value, ref _b); }
            }

            private double _c;
            public double C
            {
                get { return _c; }
                set { SetValue("C", value != _c, value, ref _c); }
            }

            private double _d;
            public double D
            {
                get { return _d; }
                set { SetValue("D", value != _d, value, ref _d); }
            }

            private double _e;
            public double E
            {
                get { return _e; }
                set { SetValue("E", value != _e, value, ref _e); }
            }

            private double _f;
            public double F
            {
                get { return _f; }
                set { SetValue("F", value != _f, value, ref _f); }
            }

            private double _g;
            public double G
            {
                get { return _g; }
                set { SetValue("G", value != _g, value, ref _g); }
            }

            #endregion Properties

            #region Methods          

            /// <summary>
            /// Writes A to G after the base data, under the same keys FillProperties reads, so the
            /// two methods must change together.
            /// </summary>
            public override void Serialize(ISerializationData data)
            {
                base.Serialize(data);

                data.AddValueType<double>(_a, "A");
                data.AddValueType<double>(_b, "B");
                data.AddValueType<double>(_c, "C");
                data.AddValueType<double>(_d, "D");
                data.AddValueType<double>(_e, "E");
                data.AddValueType<double>(_f, "F");
                data.AddValueType<double>(_g, "G");
            }

            #endregion Methods
        }
    }
}
