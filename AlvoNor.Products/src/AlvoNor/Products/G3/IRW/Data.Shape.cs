/*
 * Holds eight letter-named dimensions of a recuperator shape and carries them through change
 * notification, property listing and serialization. Each setter passes its letter through
 * SetValue. Serialize writes each field under its letter after the base data. The nested Activator
 * builds an empty Shape and then reads the same letters straight back into the fields. The
 * property list is built from the same eight names, so a letter renamed in one place must be
 * renamed in all four: setters, Serialize, FillProperties and the name list.
 */
using System.Collections.Generic;
using System.Linq;

using LorsaRa;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

using LorsaRa.Data;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.IRW
{
    public partial class Data
    {
        /// <summary>
        /// Describes the shape of a cross-plate recuperator
        /// </summary>
        public class Shape : ShapeDescription
        {
            #region Data Members

            /// <summary>
            /// Backing fields for the eight dimensions; they change only through the property
            /// setters or through FillProperties during deserialization.
            /// </summary>
            private double _a;
            private double _b;
            private double _c;
            private double _d;
            private double _e;
            private double _f;
            private double _h;
            private double _i;
            #endregion

            #region Public Constructors

            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="shapesAppearances"></param>
            public Shape(params ImageAppearance[] shapesAppearances)
                : base(shapesAppearances)
            {
            }              

            #endregion

            #region Properties

            /// <summary>
            /// Used by the enclosing Data for both Width and the port rectangle width.
            /// </summary>
            public double A
            {
                get => _a;
                // The change flag is an exact double comparison, so setting 100.0 over 100.0
                // reports no change to SetValue.
                set => SetValue("A", value != _a, value, ref _a, false);
            }

            public double B
            {
                get => _b;
                set => SetValue("B", value != _b, value, ref _b, false);
            }

            /// <summary>
            /// Data.Width uses this through (C - A) / 2.
            /// </summary>
            public double C
            {
                get => _c;
                set => SetValue("C", value != _c, value, ref _c, false);
            }

            /// <summary>
            /// Data.UpdatePortRegions uses this as the height of the port rectangle.
            /// </summary>
            public double D
            {
                get => _d;
                set => SetValue("D", value != _d, value, ref _d, false);
            }

            public double E
            {
                get => _e;
                set => SetValue("E", value != _e, value, ref _e, false);
            }

            /// <summary>
            /// Gets or sets the height in mm.
            /// </summary>
            public double F
            {
                // Data.Height returns this value unchanged.
                get => _f;
                set => SetValue("F", value != _f, value, ref _f, false);
            }

            /// <summary>
            /// Data.Width adds this once to twice A.
            /// </summary>
            public double H
            {
                get => _h;
                set => SetValue("H", value != _h, value, ref _h, false);
            }

            /// <summary>
            /// Data.Depth returns this value unchanged.
            /// </summary>
            public double I
            {
                get => _i;
                set => SetValue("I", value != _i, value, ref _i, false);
            }

            #endregion

            #region Overridden Methods

            /// <summary>
            /// Gets the properties available for change of this entry.
            /// </summary>
            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            #endregion Overridden Methodss

            #region Public Methods //Методы для сериализации и десериализации для обмена данными

            /// <summary>
            /// Serializes the shape description
            /// </summary>
            /// <param name="data">Serialization data</param>
            public override void Serialize(ISerializationData data)
            {
                // Base entries are written first; FillProperties likewise calls its base before
                // reading the letters.
                base.Serialize(data);

                // Each key written here is read back by the same name in Activator.FillProperties,
                // so the two lists must stay in step.
                data.AddValueType(_a, "A");
                data.AddValueType(_b, "B");
                data.AddValueType(_c, "C");
                data.AddValueType(_d, "D");
                data.AddValueType(_e, "E");
                data.AddValueType(_f, "F");
                data.AddValueType(_h, "H");
                data.AddValueType(_i, "I");
            }

            /// <summary>
            /// Static, so every Shape returns the same sequence; Select is deferred, so
            /// CreateProperty runs for each name every time the sequence is enumerated.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties =
                new string[] { "A", "B", "C", "D", "E", "F", "H", "I" }
                .Select(name => CreateProperty<Shape>(name));

            #endregion

            #region Public Activator 

            /// <summary>
            /// Activator for serialization.
            /// </summary>
            public new class Activator : ShapeDescription.Activator
            {
                /// <summary>
                /// Creates the shape description from serialized data.
                /// </summary>
                /// <param name="data">Deserialization data</param>
                /// <returns>A shape description</returns>
                public override object CreateObject(IDeserializationData data)
                {
                    // Created with no appearances; the dimensions are set afterwards by
                    // FillProperties.
                    return new Shape();
                }

                /// <summary>
                /// Fills the shape description with properties
                /// </summary>
                /// <param name="data">Deserialization data</param>
                /// <param name="item">The shape description</param>
                public override void FillProperties(IDeserializationData data, object item)
                {
                    // After the base fill, the fields are assigned directly, so SetValue and its
                    // change notification are skipped. Each cast needs the stored value to be a
                    // boxed double.
                    base.FillProperties(data, item);

                    (item as Shape)._a = (double)data.GetPropertyValue("A");

                    (item as Shape)._b = (double)data.GetPropertyValue("B");

                    (item as Shape)._c = (double)data.GetPropertyValue("C");

                    (item as Shape)._d = (double)data.GetPropertyValue("D");

                    (item as Shape)._e = (double)data.GetPropertyValue("E");

                    (item as Shape)._f = (double)data.GetPropertyValue("F");

                    (item as Shape)._h = (double)data.GetPropertyValue("H");

                    (item as Shape)._i = (double)data.GetPropertyValue("I");
                }
            }
            #endregion
            
        }
    }
}
