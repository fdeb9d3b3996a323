using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Roof;
using HVAC_Roof = AlvoNor.Products.G3.LORVILIA.Roof;
using LorsaRa.Data;

namespace AlvoNor.Products.G3.LORVILIA.Roof
{
    /// <summary>
    /// Data describing the roof.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Roof.Data
    {
        /// <summary>
        /// Gets or sets the shape description.
        /// </summary>
        public new Shape ShapeDescription
        {
            get { return base.ShapeDescription as Shape; }
            set { base.ShapeDescription = value; }
        }

        /// <summary>
        /// See base class.
        /// </summary>
        /// <remarks>
        /// Because RHE units won't have electric heater on the roof, the width of the component is
        /// defined parameter P, not sum of P and H1 (depth of the local elektric heater) parameters.
        /// </remarks>
        public override double Width
        {
            get
            {
                Data.Shape shape = ShapeDescription;
                // Returns -1 when there is no shape. The width is P only.
                return shape == null ? -1 : shape.P;
            }
        }

        /// <summary>
        /// See base class.
        /// </summary>
        public override double Height
        {
            get
            {
                Data.Shape shape = ShapeDescription;
                // The height of the roof is the rack height R.
                return shape == null ? -1 : shape.R;
            }
        }

        /// <summary>
        /// See base class.
        /// </summary>
        public override double Depth
        {
            get
            {
                Data.Shape shape = ShapeDescription;
                return shape == null ? -1 : shape.N;
            }
        }

        /// <summary>
        /// Custom data activator.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Roof.Data.Activator
        {
            /// <summary>
            /// See base class.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new HVAC_Roof.Data();
            }

            /// <summary>
            /// See base class.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
            }
        }

        public class Shape : LorsaRa.Products.ShapeDescription
        {
            private double _h1;
            private double _h2;
            private double _n;
            private double _p;
            private double _r;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="shapesAppearances">Shape appearances.</param>
            public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances)
            {

            }

            private static readonly IEnumerable<IProperty> _availableProperties;

            static Shape()
            {
                // Deferred LINQ: the property objects are created again each time the list is
                // enumerated.
                _availableProperties = (new[] { "H1", "H2", "N", "P", "R" }).Select(name => CreateProperty<Shape>(name));
            }

            /// <summary>
            /// See base class.
            /// </summary>
            public override IEnumerable<IProperty> AvailableProperties
            {
                get { return _availableProperties; }
            }
            /// <summary>
            /// Width of the electric heater.
            /// </summary>
            public double H1
            {
                get { return _h1; }
                set { SetValue("H1", value != _h1, value, ref _h1); }
            }

            /// <summary>
            /// Height of the electric heater.
            /// </summary>
            public double H2
            {
                get { return _h2; }
                set { SetValue("H2", value != _h2, value, ref _h2); }
            }

            /// <summary>
            /// Depth of the rack.
            /// </summary>
            public double N
            {
                get { return _n; }
                set { SetValue("N", value != _n, value, ref _n); }
            }

            /// <summary>
            /// Width of the rack.
            /// </summary>
            public double P
            {
                get { return _p; }
                set { SetValue("P", value != _p, value, ref _p); }
            }

            /// <summary>
            /// Height of the rack.
            /// </summary>
            public double R
            {
                get { return _r; }
                set { SetValue("R", value != _r, value, ref _r); }
            }

            /// <summary>
            /// See base class.
            /// </summary>
            public override void Serialize(ISerializationData data)
            {
                base.Serialize(data);
                data.AddValueType(_h1, "H1");
                data.AddValueType(_h2, "H2");
                data.AddValueType(_n, "N");
                data.AddValueType(_p, "P");
                data.AddValueType(_r, "R");
            }

            /// <summary>
            /// Restores fields directly, so all five values must be present in the saved data.
            /// </summary>
            public new class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                public override object CreateObject(IDeserializationData data)
                {
                    return new Shape();
                }

                public override void FillProperties(IDeserializationData data, object item)
                {
                    base.FillProperties(data, item);
                    (item as Shape)._h1 = (double)data.GetPropertyValue("H1");
                    (item as Shape)._h2 = (double)data.GetPropertyValue("H2");
                    (item as Shape)._n = (double)data.GetPropertyValue("N");
                    (item as Shape)._p = (double)data.GetPropertyValue("P");
                    (item as Shape)._r = (double)data.GetPropertyValue("R");
                }
            }
        }
    }
}
