/*
 * Defines the geometry model of the CADB_S unit. Shape bundles three shape descriptions,
 * HorizontalShape, ManipulationShapeHorizontal1 and ManipulationShapeHorizontal2, each a set of
 * named double dimensions. Every type registers its properties statically, changes values through
 * SetValue and writes itself to ISerializationData. On deserialization, the Shape Activator
 * rebuilds a Shape in one step from its three serialized references. Each dimension class is
 * created empty and then has its fields written in FillProperties. Data reads A, B, C and
 * PortDiameter of HorizontalShape for its dimensions and port regions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.CADB_S
{
    public partial class Data : LorsaRa.Products.HVAC.Units.Recuperator.Data
    {
        /// <summary>
        /// Composite description holding the three sub-shapes as reference-valued properties; it
        /// has no dimensions of its own.
        /// </summary>
        public class Shape : ShapeDescription
        {
            #region Public Fields

            /// <summary>
            /// Definitions registered in the static constructor; their Name values key both the
            /// SetValue calls and the serialized entries.
            /// </summary>
            public static readonly IProperty HorizontalShapeProperty;
            public static readonly IProperty ManipulationShapeHorizontal1Property;
            public static readonly IProperty ManipulationShapeHorizontal2Property;

            #endregion

            #region Private Fields

            /// <summary>
            /// Backing fields that the setters change only through SetValue and that Serialize
            /// reads directly.
            /// </summary>
            private HorizontalShape _horizontalShape;
            private ManipulationShapeHorizontal1 _manipulationShapeHorizontal1;
            private ManipulationShapeHorizontal2 _manipulationShapeHorizontal2;
            #endregion Private Fields

            #region Static Methods

            /// <summary>
            /// Registers the three sub-shape properties with the same flag combination: IsReadOnly
            /// and IsReadOnlyValue false, IsReadOnlyValueAccess true.
            /// </summary>
            static Shape()
            {
                var temp = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Shape>("HorizontalShape");
                var propertyDefinition = temp;
                HorizontalShapeProperty = temp;
                Metadata.IsReadOnly[propertyDefinition.Metadata] = false;
                Metadata.IsReadOnlyValue[propertyDefinition.Metadata] = false;
                Metadata.IsReadOnlyValueAccess[propertyDefinition.Metadata] = true;

                temp = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Shape>("ManipulationShapeHorizontal1");
                propertyDefinition = temp;
                ManipulationShapeHorizontal1Property = temp;
                Metadata.IsReadOnly[propertyDefinition.Metadata] = false;
                Metadata.IsReadOnlyValue[propertyDefinition.Metadata] = false;
                Metadata.IsReadOnlyValueAccess[propertyDefinition.Metadata] = true;

                temp = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Shape>("ManipulationShapeHorizontal2");
                propertyDefinition = temp;
                ManipulationShapeHorizontal2Property = temp;
                Metadata.IsReadOnly[propertyDefinition.Metadata] = false;
                Metadata.IsReadOnlyValue[propertyDefinition.Metadata] = false;
                Metadata.IsReadOnlyValueAccess[propertyDefinition.Metadata] = true;
            }

            #endregion Static Methods
            #region Constructors

            /// <summary>
            /// Passes a null appearance list to the base, then assigns each sub-shape through its
            /// property setter, so construction goes through SetValue just as later edits do.
            /// </summary>
            public Shape(HorizontalShape horizontalShape, ManipulationShapeHorizontal1 manipulationShapeHorizontal1, ManipulationShapeHorizontal2 manipulationShapeHorizontal2)
                : base((IEnumerable<ImageAppearance>)null)
            {
                HorizontalShape = horizontalShape;
                ManipulationShapeHorizontal1 = manipulationShapeHorizontal1;
                ManipulationShapeHorizontal2 = manipulationShapeHorizontal2;
            }

            #endregion Constructors
            #region Public Properties

            /// <summary>
            /// Gets all available properties.
            /// </summary>
            public override IEnumerable<IProperty> AvailableProperties
            {
                get
                {
                    // Lists exactly the three sub-shape properties in a fixed order and includes
                    // nothing from the base, unlike Data.AvailableProperties.
                    yield return HorizontalShapeProperty;
                    yield return ManipulationShapeHorizontal1Property;
                    yield return ManipulationShapeHorizontal2Property;
                }
            }

            /// <summary>
            /// The <see cref="HorizontalShape" /> of the <see cref="Shape" />.
            /// </summary>
            public HorizontalShape HorizontalShape
            {
                get { return _horizontalShape; }
                // All three sub-shape setters pass a trailing true to SetValue; the dimension
                // classes use another SetValue form with an explicit change flag.
                set { SetValue(HorizontalShapeProperty.Name, value, ref _horizontalShape, true); }
            }

            public ManipulationShapeHorizontal1 ManipulationShapeHorizontal1
            {
                get { return _manipulationShapeHorizontal1; }
                set { SetValue(ManipulationShapeHorizontal1Property.Name, value, ref _manipulationShapeHorizontal1, true); }
            }

            public ManipulationShapeHorizontal2 ManipulationShapeHorizontal2
            {
                get { return _manipulationShapeHorizontal2; }
                set { SetValue(ManipulationShapeHorizontal2Property.Name, value, ref _manipulationShapeHorizontal2, true); }
            }
            #endregion Public Properties

            #region Public Methods

            /// <summary>
            /// Writes the base data first, then each sub-shape as a reference entry under its
            /// property name; the Activator reads these three entries back.
            /// </summary>
            public override void Serialize(ISerializationData data)
            {
                base.Serialize(data);
                data.AddReferenceType(_horizontalShape, HorizontalShapeProperty.Name);
                data.AddReferenceType(_manipulationShapeHorizontal1, ManipulationShapeHorizontal1Property.Name);
                data.AddReferenceType(_manipulationShapeHorizontal2, ManipulationShapeHorizontal2Property.Name);
            }

            #endregion Public Methods
            public class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                #region Public Methods

                public override object CreateObject(IDeserializationData data)
                {
                    // The string keys here must equal the names written by Serialize. Each value
                    // is cast to its sub-shape type, so a null entry passes through as null, while
                    // a value of another type throws InvalidCastException.
                    return new Shape(
                        (HorizontalShape)data.GetPropertyValue("HorizontalShape"),
                        (ManipulationShapeHorizontal1)data.GetPropertyValue("ManipulationShapeHorizontal1"),
                        (ManipulationShapeHorizontal2)data.GetPropertyValue("ManipulationShapeHorizontal2"));
                }

                #endregion Public Methods
            }
        }
        /// <summary>
        /// Main footprint with A, B, C, D and PortDiameter. Data reports B as width, C as height
        /// and A as depth, and builds all port regions from PortDiameter; D is stored and
        /// serialized but Data does not read it.
        /// </summary>
        public class HorizontalShape : LorsaRa.Products.ShapeDescription
        {
            #region Private Fields

            /// <summary>
            /// Dimension values that the setters change only through SetValue; the Activator writes
            /// them directly.
            /// </summary>
            private double _a;
            private double _b;
            private double _c;
            private double _d;
            private double _portDiameter;
            #endregion

            #region Private Fields

            /// <summary>
            /// Shared by all instances. Select is deferred, so each enumeration of
            /// AvailableProperties calls CreateProperty again for each of the five names.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties;

            #endregion

            #region Static Methods

            static HorizontalShape()
            {
                _availableProperties = new[] { "A", "B", "C", "D", "PortDiameter" }.Select((name) => CreateProperty<HorizontalShape>(name));
            }
            #endregion Static Methods

            #region Constructors

            /// <summary>
            /// Constructor.
            /// </summary>
            public HorizontalShape(params ImageAppearance[] shapesAppearances)
                : base(shapesAppearances)
            {
            }

            #endregion Constructors

            #region Public Properties

            /// <summary>
            /// Gets all available properties.
            /// </summary>
            public override IEnumerable<IProperty> AvailableProperties
            {
                get
                {
                    return _availableProperties;
                }
            }
            /// <summary>
            /// Example property for A.
            /// </summary>
            public double A
            {
                get
                {
                    return _a;
                }
                set
                {
                    // The second argument tells SetValue whether the value differs. Setting A from
                    // 5 to 5 passes false, and 5 to 6 passes true. Because NaN != NaN is true,
                    // assigning NaN always counts as a change.
                    SetValue(nameof(A), value != _a, value, ref _a);
                }
            }

            /// <summary>
            /// Example property for B.
            /// </summary>
            public double B
            {
                get
                {
                    return _b;
                }
                set
                {
                    // Same != change test as A; Data reports this value as Width.
                    SetValue(nameof(B), value != _b, value, ref _b);
                }
            }

            /// <summary>
            /// Example property for C.
            /// </summary>
            public double C
            {
                get
                {
                    return _c;
                }
                set
                {
                    // Same change test; Data reports this value as Height.
                    SetValue(nameof(C), value != _c, value, ref _c);
                }
            }

            /// <summary>
            /// Example property for D.
            /// </summary>
            public double D
            {
                get
                {
                    return _d;
                }
                set
                {
                    // Same change test; Data does not read D.
                    SetValue(nameof(D), value != _d, value, ref _d);
                }
            }

            public double PortDiameter
            {
                get { return _portDiameter; }
                // Data.NeedToUpdatePortRegions reacts to the path HorizontalShape.PortDiameter,
                // and UpdatePortRegions then rebuilds all four port regions from this value.
                set { SetValue(nameof(PortDiameter), value != _portDiameter, value, ref _portDiameter); }
            }
            #endregion Public Properties

            #region Public Methods

            /// <inheritdoc />
            public override void Serialize(ISerializationData data)
            {
                // After the base data, writes each field as a value entry keyed by its property
                // name; FillProperties reads the same five keys.
                base.Serialize(data);
                data.AddValueType(_a, nameof(A));
                data.AddValueType(_b, nameof(B));
                data.AddValueType(_c, nameof(C));
                data.AddValueType(_d, nameof(D));
                data.AddValueType(_portDiameter, nameof(PortDiameter));
            }

            #endregion Public Methods

            /// <summary>
            /// Defines an activator used to create and deserialize instances of <see cref="HorizontalShape" />.
            /// </summary>
            public class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                #region Public Methods

                /// <inheritdoc />
                public override object CreateObject(IDeserializationData data)
                {
                    // Created with no appearances; all dimensions stay 0 until FillProperties
                    // assigns them.
                    return new HorizontalShape();
                }

                /// <inheritdoc />
                public override void FillProperties(IDeserializationData data, object item)
                {
                    // Runs the base fill first, then assigns the backing fields directly, so the
                    // setters and SetValue are bypassed. Each (double) unboxing throws
                    // NullReferenceException on a null entry and InvalidCastException on a value
                    // boxed as another type, such as an int.
                    base.FillProperties(data, item);
                    ((HorizontalShape)item)._a = (double)data.GetPropertyValue(nameof(A));
                    ((HorizontalShape)item)._b = (double)data.GetPropertyValue(nameof(B));
                    ((HorizontalShape)item)._c = (double)data.GetPropertyValue(nameof(C));
                    ((HorizontalShape)item)._d = (double)data.GetPropertyValue(nameof(D));
                    ((HorizontalShape)item)._portDiameter = (double)data.GetPropertyValue(nameof(PortDiameter));
                }

                #endregion Public Methods
            }
        }
        /// <summary>
        /// Second shape description with five dimensions, A to E; Shape holds and serializes it,
        /// but Data does not read its values.
        /// </summary>
        public class ManipulationShapeHorizontal1 : LorsaRa.Products.ShapeDescription
        {
            #region Private Fields

            /// <summary>
            /// Dimension values that the setters change only through SetValue; the Activator writes
            /// them directly.
            /// </summary>
            private double _a;
            private double _b;
            private double _c;
            private double _d;
            private double _e;

            #endregion

            #region Private Fields

            /// <summary>
            /// Shared by all instances; the deferred Select reruns CreateProperty for the five
            /// names on each enumeration.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties;

            #endregion

            #region Static Methods

            static ManipulationShapeHorizontal1()
            {
                _availableProperties = new[] { "A", "B", "C", "D", "E" }.Select((name) => CreateProperty<ManipulationShapeHorizontal1>(name));
            }
            #endregion Static Methods

            #region Constructors

            /// <summary>
            /// Constructor.
            /// </summary>
            public ManipulationShapeHorizontal1(params ImageAppearance[] shapeAppearances)
                : base(shapeAppearances)
            {
            }

            #endregion Constructors

            #region Public Properties

            /// <summary>
            /// Gets all available properties.
            /// </summary>
            public override IEnumerable<IProperty> AvailableProperties
            {
                get
                {
                    return _availableProperties;
                }
            }

            /// <summary>
            /// Property for A.
            /// </summary>
            public double A
            {
                get
                {
                    return _a;
                }
                set
                {
                    // value != _a decides the change flag passed to SetValue, as in
                    // HorizontalShape; B to E below follow the same pattern.
                    SetValue(nameof(A), value != _a, value, ref _a);
                }
            }

            /// <summary>
            /// Property for B.
            /// </summary>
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

            /// <summary>
            /// Property for C.
            /// </summary>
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

            /// <summary>
            /// Property for D.
            /// </summary>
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
            /// <summary>
            /// Property for E.
            /// </summary>
            public double E
            {
                get
                {
                    return _e;
                }
                set
                {
                    // E exists only in this class; the other two shape descriptions have no fifth
                    // plain dimension.
                    SetValue(nameof(E), value != _e, value, ref _e);
                }
            }
            #endregion Public Properties

            #region Public Methods

            /// <inheritdoc />
            public override void Serialize(ISerializationData data)
            {
                // After the base data, writes A to E as value entries under their names;
                // FillProperties reads these five keys back.
                base.Serialize(data);
                data.AddValueType(_a, nameof(A));
                data.AddValueType(_b, nameof(B));
                data.AddValueType(_c, nameof(C));
                data.AddValueType(_d, nameof(D));
                data.AddValueType(_e, nameof(E));
            }

            #endregion Public Methods

            /// <summary>
            /// Defines an activator used to create and deserialize instances of <see cref="ManipulationShapeHorizontal1" />
            /// </summary>
            public class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                #region Public Methods

                /// <inheritdoc />
                public override object CreateObject(IDeserializationData data)
                {
                    // Created empty; FillProperties supplies the dimensions afterwards.
                    return new ManipulationShapeHorizontal1();
                }

                /// <inheritdoc />
                public override void FillProperties(IDeserializationData data, object item)
                {
                    // Base fill first, then direct field writes that bypass SetValue; a null or
                    // differently typed entry makes the (double) unboxing throw.
                    base.FillProperties(data, item);
                    ((ManipulationShapeHorizontal1)item)._a = (double)data.GetPropertyValue(nameof(A));
                    ((ManipulationShapeHorizontal1)item)._b = (double)data.GetPropertyValue(nameof(B));
                    ((ManipulationShapeHorizontal1)item)._c = (double)data.GetPropertyValue(nameof(C));
                    ((ManipulationShapeHorizontal1)item)._d = (double)data.GetPropertyValue(nameof(D));
                    ((ManipulationShapeHorizontal1)item)._e = (double)data.GetPropertyValue(nameof(E));
                }

                #endregion Public Methods
            }
        }

        /// <summary>
        /// Third shape description with four dimensions, A to D, held and serialized by Shape.
        /// </summary>
        public class ManipulationShapeHorizontal2 : LorsaRa.Products.ShapeDescription
        {
            #region Private Fields

            /// <summary>
            /// Dimension values that the setters change only through SetValue; the Activator writes
            /// them directly.
            /// </summary>
            private double _a;
            private double _b;
            private double _c;
            private double _d;

            #endregion

            #region Private Fields

            /// <summary>
            /// Shared by all instances; the deferred Select reruns CreateProperty for the four
            /// names on each enumeration.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties;

            #endregion

            #region Static Methods

            static ManipulationShapeHorizontal2()
            {
                _availableProperties = new[] { "A", "B", "C", "D" }.Select((name) => CreateProperty<ManipulationShapeHorizontal2>(name));
            }
            #endregion Static Methods

            #region Constructors

            /// <summary>
            /// Constructor.
            /// </summary>
            public ManipulationShapeHorizontal2(params ImageAppearance[] shapeAppearances)
                : base(shapeAppearances)
            {
            }

            #endregion Constructors

            #region Public Properties

            /// <summary>
            /// Gets all available properties.
            /// </summary>
            public override IEnumerable<IProperty> AvailableProperties
            {
                get
                {
                    return _availableProperties;
                }
            }

            /// <summary>
            /// Property for A.
            /// </summary>
            public double A
            {
                get
                {
                    return _a;
                }
                set
                {
                    // Same != change test as the other shape classes; B to D below repeat it.
                    SetValue(nameof(A), value != _a, value, ref _a);
                }
            }

            /// <summary>
            /// Property for B.
            /// </summary>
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

            /// <summary>
            /// Property for C.
            /// </summary>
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

            /// <summary>
            /// Property for D.
            /// </summary>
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
            #endregion Public Properties

            #region Public Methods

            /// <inheritdoc />
            public override void Serialize(ISerializationData data)
            {
                // After the base data, writes four value entries; FillProperties expects exactly
                // these keys.
                base.Serialize(data);
                data.AddValueType(_a, nameof(A));
                data.AddValueType(_b, nameof(B));
                data.AddValueType(_c, nameof(C));
                data.AddValueType(_d, nameof(D));
            }

            #endregion Public Methods

            /// <summary>
            /// Defines an activator used to create and deserialize instances of <see cref="ManipulationShapeHorizontal2" />.
            /// </summary>
            public class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                #region Public Methods

                /// <inheritdoc />
                public override object CreateObject(IDeserializationData data)
                {
                    // Created empty; all dimensions stay 0 until FillProperties runs.
                    return new ManipulationShapeHorizontal2();
                }

                /// <inheritdoc />
                public override void FillProperties(IDeserializationData data, object item)
                {
                    // Base fill first, then direct assignment of the four fields without SetValue;
                    // a missing or non-double entry makes the unboxing throw.
                    base.FillProperties(data, item);
                    ((ManipulationShapeHorizontal2)item)._a = (double)data.GetPropertyValue(nameof(A));
                    ((ManipulationShapeHorizontal2)item)._b = (double)data.GetPropertyValue(nameof(B));
                    ((ManipulationShapeHorizontal2)item)._c = (double)data.GetPropertyValue(nameof(C));
                    ((ManipulationShapeHorizontal2)item)._d = (double)data.GetPropertyValue(nameof(D));
                }

                #endregion Public Methods
            }
        }
    }
}
