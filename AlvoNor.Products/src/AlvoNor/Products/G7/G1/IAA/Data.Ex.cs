/*
 * Describes a silencer-type product's geometry through seven editable dimensions, A to G, and maps
 * them onto the base data. Depth, height and width are read from A, G and D, while both air ports
 * get a B by E rectangle. Data.Activator and Shape.Activator build the two objects during
 * deserialization. Shape.Activator.FillProperties reads the same seven names that Shape.Serialize
 * writes, so the two must change together. CreateShapeDescription supplies a default Shape with a
 * relative image URI and preset dimensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static LorsaRa.Products.Helper;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Products.HVAC.Components.Silencer;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Common.PropertyDefinitions;

namespace AlvoNor.Products.G7.G1.IAA
{
    /// <summary>
    /// IKV data class
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Silencer.Data
    {
        #region properties

        /// <summary>
        /// Re-exposes the base shape as the nested Shape type. The as cast yields null when the
        /// base holds another shape type, so Depth, Height and Width below need a Shape to be
        /// present.
        /// </summary>
        public new Shape ShapeDescription => base.ShapeDescription as Shape;

        public override double Depth => ShapeDescription.A;

        public override double Height => ShapeDescription.G;

        public override double Width => ShapeDescription.D;

        #endregion

        #region methods

        /// <summary>
        /// Builds a fresh default shape on each call. With these defaults Depth is 1, Width 0.44
        /// and Height 0.24, and UpdatePortRegions would make each port 0.4 by 0.2.
        /// </summary>
        public LorsaRa.Products.ShapeDescription CreateShapeDescription()
        {
            List<ImageAppearance> images = new List<ImageAppearance>();
            ImageAppearance image = new ImageAppearance(new StaticBaseAndDefaultUriContainer<LorsaRa.Products.ShapeDescription>(new Uri("7/1/IAA/Images/Shape.png", UriKind.Relative)));
            return new Shape(image) { A = 1, B = 0.4, C = 0.42, D = 0.44, E = 0.2, F = 0.22, G = 0.24 };
        }

        /// <summary>
        /// Gives the input and output ports the same B by E rectangle, so the cross-section is
        /// equal at both ends. The regions stay untouched when the shape, the air data or either
        /// port is missing.
        /// </summary>
        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var shapeDescription = ShapeDescription;
            if (shapeDescription == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null)
                return;

            Air.InputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle(shapeDescription.B, shapeDescription.E);
            Air.OutputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle(shapeDescription.B, shapeDescription.E);
        }

        #endregion methods

        #region nested types

        /// <summary>
        /// Define the Data Activator object.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Silencer.Data.Activator
        {
            #region IActivator members

            public override object CreateObject(IDeserializationData data) => new Data();
            #endregion IActivator members
        }

        /// <summary>
        /// Define the shape class.
        /// </summary>
        public new class Shape : LorsaRa.Products.ShapeDescription
        {
            #region private nested types

            public new class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                /// <summary>
                /// Base properties are filled first, then each stored value is cast to double, so
                /// every entry A to G must hold a boxed double for its cast to succeed. The item
                /// must be a Shape, as made by CreateObject.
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

                /// <summary>
                /// Creates a Shape with no image appearances; FillProperties then supplies its
                /// dimensions.
                /// </summary>
                public override object CreateObject(IDeserializationData data)
                {
                    return new Shape();
                }
            }

            #endregion private nested types

            #region fields
            /// <summary>
            /// Backing stores for A to G. The activator writes them directly, so deserialization
            /// bypasses the setters.
            /// </summary>
            double _a;
            double _b;
            double _c;
            double _d;
            double _e;
            double _f;
            double _g;

            #endregion fields

            #region properties

            /// <summary>
            /// The property list is shared by all Shape instances. Select is deferred, so
            /// CreateProperty runs again on every enumeration of this sequence.
            /// </summary>
            static readonly IEnumerable<IProperty> _availableProperties = new string[] { "A", "B", "C", "D", "E", "F", "G" }.Select(name => CreateProperty<Shape>(name));

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            public double A
            {
                get { return _a; }
                // The second argument is true only when the value changes. Because this is a
                // double comparison, NaN always counts as changed.
                set { this.SetValue(nameof(A), value != _a, value, ref _a); }
            }

            public double B
            {
                get { return _b; }
                set { this.SetValue(nameof(B), value != _b, value, ref _b); }
            }

            public double C
            {
                get { return _c; }
                set { this.SetValue(nameof(C), value != _c, value, ref _c); }
            }

            public double D
            {
                get { return _d; }
                set { this.SetValue(nameof(D), value != _d, value, ref _d); }
            }

            public double E
            {
                get { return _e; }
                set { this.SetValue(nameof(E), value != _e, value, ref _e); }
            }

            public double F
            {
                get { return _f; }
                set { this.SetValue(nameof(F), value != _f, value, ref _f); }
            }

            public double G
            {
                get { return _g; }
                set { this.SetValue(nameof(G), value != _g, value, ref _g); }
            }

            #endregion properties

            #region constructors

            /// <summary>
            /// The appearances go straight to the base constructor. With no arguments the array is
            /// empty, as in Activator.CreateObject.
            /// </summary>
            public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances)
            {

            }

            #endregion constructors

            #region methods

            /// <summary>
            /// Writes base state first, then the seven dimensions under the same names
            /// FillProperties reads back.
            /// </summary>
            public override void Serialize(ISerializationData data)
            {
                base.Serialize(data);
                data.Add(_a, nameof(A), SerializationType.SimpleTypes);
                data.Add(_b, nameof(B), SerializationType.SimpleTypes);
                data.Add(_c, nameof(C), SerializationType.SimpleTypes);
                data.Add(_d, nameof(D), SerializationType.SimpleTypes);
                data.Add(_e, nameof(E), SerializationType.SimpleTypes);
                data.Add(_f, nameof(F), SerializationType.SimpleTypes);
                data.Add(_g, nameof(G), SerializationType.SimpleTypes);
            }

            #endregion methods
        }

        #endregion nested types
    }
}
