/*
 * Models a recuperator unit that can be built horizontally or vertically, and exposes its size,
 * heater, filters and port outlines to the LorsaRa property and serialization framework. Data
 * reads its measures from a Shape, which holds one HorizontalShape and one VerticalShape, and uses
 * Specification.Construction to pick one of them for Width, Height, Depth and the port regions.
 * The Heater and InletFilter setters swap components in the editable component list inside a
 * specification-suppression scope, then raise a property change. Each shape class writes its
 * measures in Serialize and is rebuilt by a nested Activator that reads them back under the same
 * keys.
 */
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Specifications.Flows;
using AlvoNor.Products.G3.LORVILIA.Filter;

namespace AlvoNor.Products.G3.LORVILIA
{
    /// <summary>
    /// Unit data object whose Specification and ShapeDescription are narrowed to this product's own
    /// Specification and Shape types; most members read Specification.Construction, so a
    /// Specification must be assigned before they are used.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Units.Recuperator.Data
    {
        /// <summary>
        /// Descriptor for Heater, built once in the static constructor and appended to
        /// AvailableProperties.
        /// </summary>
        public static readonly IProperty HeaterProperty;
        public static readonly IProperty InletFilterProperty;
        /// <summary>
        /// Descriptor for the exhaust filter; unlike the other two it is marked read-only and is
        /// not yielded by AvailableProperties.
        /// </summary>
        public static readonly IProperty ExhaustFilterProperty;

        /// <summary>
        /// Runs once, before the first use of the type, so all three descriptors and their metadata
        /// exist before any instance lists its properties.
        /// </summary>
        static Data()
        {
            var propertyWithDescriptor = Helper.
              PropertyOf<Data>("Heater", true, false);
            IProperty item = propertyWithDescriptor;
            HeaterProperty = propertyWithDescriptor;
            // Heater and InletFilter both go into the common settings group with editable values;
            // the later Metadata lines set the three read-only flags to false explicitly.
            Metadata.Group[item.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[item.Metadata] = AlvoNor.Products.Properties.Resources.Heater;
            Metadata.IsReadOnlyValueAccess[item.Metadata] = false;
            Metadata.IsReadOnlyValue[item.Metadata] = false;
            Metadata.IsReadOnly[item.Metadata] = false;
            propertyWithDescriptor = Helper.
              PropertyOf<Data>("InletFilter", true, false);
            item = propertyWithDescriptor;
            InletFilterProperty = propertyWithDescriptor;
            Metadata.Group[item.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[item.Metadata] = AlvoNor.Products.Properties.Resources.InletFilter;
            Metadata.IsReadOnlyValueAccess[item.Metadata] = false;
            Metadata.IsReadOnlyValue[item.Metadata] = false;
            Metadata.IsReadOnly[item.Metadata] = false;
            propertyWithDescriptor = Helper.
              PropertyOf<Data>("ExhaustFilter", true, false);
            item = propertyWithDescriptor;
            ExhaustFilterProperty = propertyWithDescriptor;
            Metadata.Group[item.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[item.Metadata] = AlvoNor.Products.Properties.Resources.ExhaustFilter;
            // Only IsReadOnly is set for the exhaust filter, matching the getter-only
            // ExhaustFilter property below.
            Metadata.IsReadOnly[item.Metadata] = true;
        }

        /// <summary>
        /// The Activator passes null here, so Specification can be null until deserialization or a
        /// caller assigns it.
        /// </summary>
        public Data(Specification specification)
        {
            Specification = specification;
        }

        /// <summary>
        /// Keeps every base property in the base order, then adds Heater and InletFilter at the
        /// end.
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                foreach (var prop in base.AvailableProperties)
                    yield return prop;
                yield return HeaterProperty;
                yield return InletFilterProperty;
            }
        }

        /// <summary>
        /// The as-cast yields null when the base holds a ShapeDescription of another type, so the
        /// measure getters below would then fail on dereference.
        /// </summary>
        public new Shape ShapeDescription
        {
            get { return base.ShapeDescription as Shape; }
            set { base.ShapeDescription = value; }
        }

        /// <summary>
        /// Hides the base property with a narrower type; a value that is not this product's
        /// Specification reads back as null through this property.
        /// </summary>
        public new Specification Specification
        {
            get { return base.Specification as Specification; }
            set { base.Specification = value; }
        }

        /// <summary>
        /// Width is E in both builds: the horizontal E when Construction is Horizontal, and the
        /// vertical E for every other construction value.
        /// </summary>
        public override double Width
        {
            get
            {
                if (Specification.Construction == Construction.Horizontal)
                    return ShapeDescription.HorizontalShape.E;
                return ShapeDescription.VerticalShape.E;
            }
        }

        /// <summary>
        /// Height uses different letters per build: C of the horizontal shape, F of the vertical
        /// shape.
        /// </summary>
        public override double Height
        {
            get
            {
                if (Specification.Construction == Construction.Horizontal)
                    return ShapeDescription.HorizontalShape.C;
                return ShapeDescription.VerticalShape.F;
            }
        }

        /// <summary>
        /// Depth is A of whichever shape the construction selects.
        /// </summary>
        public override double Depth
        {
            get
            {
                if (Specification.Construction == Construction.Horizontal)
                    return ShapeDescription.HorizontalShape.A;
                return ShapeDescription.VerticalShape.A;
            }
        }

        /// <summary>
        /// A component can be an electric or a water heater; the lookup uses the same flag as the
        /// InletFilter getter.
        /// </summary>
        public Product Heater
        {
            get
            {
                // Electric heaters are searched first, so if both kinds are present the electric
                // one is reported; null when neither is found.
                var heater = FindComponents<Heater.Electric.Specification>(true).FirstOrDefault();
                if (heater == null)
                    heater = FindComponents<Heater.Water.Specification>(true).FirstOrDefault();
                return heater;
            }
            set
            {
                // Reads the current heater through the getter so the same electric-then-water rule
                // decides which component is replaced.
                var oldValue = Heater;
                // Reference comparison: assigning the heater already in place does nothing and
                // raises no change event.
                if (value == oldValue)
                    return;

                // The component swap happens inside the suppression scope; disposing it ends the
                // scope before the change event fires, so listeners see the finished state.
                using (Specification.SuppressSpecificationSet(false))
                {
                    SetHeater(value, oldValue);
                }
                // Null old and new values are passed with the property name; a null value only
                // removes the current heater.
                OnPropertyChanged(nameof(Heater), null, null);
            }
        }

        public Product InletFilter
        {
            // Filter.Specification serves both filters; the boolean passed to FindComponents is
            // what tells the inlet filter (true) from the exhaust filter (false).
            get { return FindComponents<Filter.Specification>(true).FirstOrDefault(); }
            set
            {
                var oldValue = InletFilter;
                if (value == oldValue)
                    return;
                // Same pattern as the Heater setter, but the suppression scope is opened with true
                // instead of false.
                using (Specification.SuppressSpecificationSet(true))
                {
                    SetInletFilter(value, oldValue);
                }
                OnPropertyChanged(nameof(InletFilter), null, null);
            }
        }

        public Product ExhaustFilter
        {
            get { return FindComponents<Filter.Specification>(false).FirstOrDefault(); }
        }

        /// <summary>
        /// Derived only from the recuperator component; false when there is none or its
        /// Specification is not the generic recuperator Specification type.
        /// </summary>
        public bool HasBypass
        {
            get
            {
                if (Recuperator == null)
                    return false;
                if (Recuperator.Specification is not LorsaRa.Products.HVAC.Components.Recuperator.Specification recuperatorSpecification)
                    return false;
                return recuperatorSpecification.HasBypass;
            }
        }

        /// <summary>
        /// Decides from a dotted change name such as "HorizontalShape.I" whether UpdatePortRegions
        /// must run; only the text after the first dot is compared.
        /// </summary>
        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            var pointIndex = propertyName.IndexOf(".");
            // No dot, or a dot as the last character (e.g. "Shape."), means there is no measure
            // name to test.
            if (pointIndex < 0 || pointIndex + 1 >= propertyName.Length)
                return false;
            // Example: "HorizontalShape.I" becomes "I", which returns true for a horizontal build.
            // The prefix is dropped, so "VerticalShape.D" also yields "D" and returns true in
            // either build.
            propertyName = propertyName.Substring(pointIndex + 1);
            // The port measures drive the ports for each build: D, I and J of the horizontal shape
            // when the build is horizontal, D of the vertical shape otherwise. A change to any
            // other measure leaves the port regions as they are.
            if (Specification.Construction == Construction.Horizontal)
                return propertyName == nameof(HorizontalShape.D) || propertyName == nameof(HorizontalShape.I) ||
                  propertyName == nameof(HorizontalShape.J);
            // For every construction other than Horizontal, only D counts.
            return propertyName == nameof(VerticalShape.D);
        }

        /// <summary>
        /// Gives all four air ports (inlet and exhaust, input and output) the same outline, round
        /// or rectangular, taken from the measures of the current build.
        /// </summary>
        public override void UpdatePortRegions()
        {
            var shape = ShapeDescription;
            // Any missing piece makes this a silent no-op, leaving the previous regions in place.
            if (shape == null || AirExhaustInputPortData == null || AirExhaustOutputPortData == null ||
              AirInletInputPortData == null || AirInletOutputPortData == null || Specification == null)
            {
                return;
            }
            // All three start at zero; each branch sets only the values its outline needs.
            var diameter = 0.0;
            var width = 0.0;
            var height = 0.0;
            if (Specification.Construction == Construction.Horizontal)
            {
                if (Specification.UnitSize < 6000)
                    diameter = shape.HorizontalShape.D;
                else
                {
                    width = shape.HorizontalShape.J;
                    height = shape.HorizontalShape.I;
                }
            }
            else
                diameter = shape.VerticalShape.D;
            // A diameter of zero or less, for example an unset D, falls through to the rectangle
            // branch, which then uses the untouched 0 by 0 size.
            if (diameter > 0)
            {
                // The chained assignment puts one Ellipse instance into all four port regions, so
                // the ports share a single region object.
                AirInletOutputPortData.Region = AirInletInputPortData.Region =
                  AirExhaustOutputPortData.Region = AirExhaustInputPortData.Region =
                    new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(diameter);
            }
            else
            {
                // As above, one Rectangle instance is shared by all four ports.
                AirInletOutputPortData.Region = AirInletInputPortData.Region =
                  AirExhaustOutputPortData.Region = AirExhaustInputPortData.Region =
                    new LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle(new Size2(width, height));
            }
        }

        /// <summary>
        /// Removes the old inlet filter and puts the new one at index 0 of the editable component
        /// list returned for the (true, true) arguments; a null new value only removes.
        /// </summary>
        private void SetInletFilter(Product newValue, Product oldValue)
        {
            // Editable list requested with both flags true, unlike SetHeater, which passes true,
            // false.
            var components = EnsureEditableComponents(true, true);
            if (oldValue != null)
                components.Remove(oldValue);
            if (newValue != null)
                components.Insert(0, newValue);
        }

        /// <summary>
        /// Same remove-then-insert-at-front swap as SetInletFilter, on the list obtained with
        /// (true, false).
        /// </summary>
        private void SetHeater(Product newValue, Product oldValue)
        {
            var components = EnsureEditableComponents(true, false);
            if (oldValue != null)
                components.Remove(oldValue);
            if (newValue != null)
                components.Insert(0, newValue);
        }


        /// <summary>
        /// Deserialization factory for Data; it creates the object with no specification, so
        /// deserialization or a caller must supply one before the construction-dependent members
        /// are used.
        /// </summary>
        public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
        {
            /// <summary>
            /// Creates an instance of the Data type.
            /// </summary>
            /// <param name="data">The deserialization data.</param>
            /// <returns></returns>
            public override object CreateObject(IDeserializationData data)
            {
                return new Data(null);
            }
        }

        /// <summary>
        /// Holds the fifteen measures A to O of the vertical build; Data reads A, D, E and F from
        /// it for Depth, the port diameter, Width and Height.
        /// </summary>
        public class VerticalShape : ShapeDescription
        {
            private double _a;
            private double _b;
            private double _c;
            private double _d;
            private double _e;
            private double _f;
            private double _g;
            private double _h;
            private double _i;
            private double _j;
            private double _k;
            private double _l;
            private double _m;
            private double _n;
            private double _o;

            /// <summary>
            /// The Select is deferred, so CreateProperty runs again each time AvailableProperties
            /// is enumerated; every name listed has a matching double property below.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties = new[]{
              "A",
              "B",
              "C",
              "D",
              "E",
              "F",
              "G",
              "H",
              "I",
              "J",
              "K",
              "L",
              "M",
              "N",
              "O"
            }.Select(name => CreateProperty<VerticalShape>(name));

            /// <summary>
            /// The parameterless call made by the Activator passes an empty appearance array to the
            /// base.
            /// </summary>
            public VerticalShape(params ImageAppearance[] shapesAppearances)
              : base(shapesAppearances)
            {
            }

            public override IEnumerable<IProperty> AvailableProperties
            {
                get
                {
                    return _availableProperties;
                }
            }

            /// <summary>
            /// Each setter passes its own change test (value != field) to SetValue; because NaN !=
            /// NaN is true, assigning NaN always counts as a change.
            /// </summary>
            public double A
            {
                get { return _a; }
                set { SetValue("A", value != _a, value, ref _a, false); }
            }

            public double B
            {
                get { return _b; }
                set { SetValue("B", value != _b, value, ref _b, false); }
            }

            public double C
            {
                get { return _c; }
                set { SetValue("C", value != _c, value, ref _c, false); }
            }

            public double D
            {
                get { return _d; }
                // D is the only vertical measure that NeedToUpdatePortRegions reacts to, and it is
                // the port diameter.
                set { SetValue("D", value != _d, value, ref _d, false); }
            }

            public double E
            {
                get { return _e; }
                set { SetValue("E", value != _e, value, ref _e, false); }
            }

            public double F
            {
                get { return _f; }
                set { SetValue("F", value != _f, value, ref _f, false); }
            }

            public double G
            {
                get { return _g; }
                set { SetValue("G", value != _g, value, ref _g, false); }
            }

            public double H
            {
                get { return _h; }
                set { SetValue("H", value != _h, value, ref _h, false); }
            }

            public double I
            {
                get { return _i; }
                set { SetValue("I", value != _i, value, ref _i, false); }
            }

            public double J
            {
                get { return _j; }
                set { SetValue("J", value != _j, value, ref _j, false); }
            }

            public double K
            {
                get { return _k; }
                set { SetValue("K", value != _k, value, ref _k, false); }
            }

            public double L
            {
                get { return _l; }
                set { SetValue("L", value != _l, value, ref _l, false); }
            }

            public double M
            {
                get { return _m; }
                set { SetValue("M", value != _m, value, ref _m, false); }
            }

            public double N
            {
                get { return _n; }
                set { SetValue("N", value != _n, value, ref _n, false); }
            }

            public double O
            {
                get { return _o; }
                set { SetValue("O", value != _o, value, ref _o, false); }
            }

            /// <summary>
            /// Serializes the data.
            /// </summary>
            /// <param name="data">Serialization data.</param>
            public override void Serialize(ISerializationData data)
            {
                // The base state is written first, then each measure under its own letter;
                // FillProperties must read back the same keys.
                base.Serialize(data);
                data.AddValueType(this._a, "A");
                data.AddValueType(this._b, "B");
                data.AddValueType(this._c, "C");
                data.AddValueType(this._d, "D");
                data.AddValueType(this._e, "E");
                data.AddValueType(this._f, "F");
                data.AddValueType(this._g, "G");
                data.AddValueType(this._h, "H");
                data.AddValueType(this._i, "I");
                data.AddValueType(this._j, "J");
                data.AddValueType(this._k, "K");
                data.AddValueType(this._l, "L");
                data.AddValueType(this._m, "M");
                data.AddValueType(this._n, "N");
                data.AddValueType(this._o, "O");
            }

            /// <summary>
            /// Activator that creates a new instance of VerticalShape.
            /// </summary>
            public class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                /// <summary>
                /// Creates an instance of the <see cref="VerticalShape" /> type.
                /// </summary>
                /// <param name="data">The deserialization data.</param>
                /// <returns></returns>
                public override object CreateObject(IDeserializationData data)
                {
                    // Creates an empty shape; FillProperties then sets the measures.
                    return new VerticalShape();
                }

                /// <summary>
                /// Fills the properties of an item.
                /// </summary>
                /// <param name="data">The deserialization data.</param>
                /// <param name="item">The item.</param>
                public override void FillProperties(IDeserializationData data, object item)
                {
                    // Writes the private fields directly, bypassing the setters and their SetValue
                    // calls. Each unboxing cast needs a boxed double under its key, so a missing
                    // or differently typed value throws.
                    base.FillProperties(data, item);
                    (item as VerticalShape)._a = (double)data.GetPropertyValue("A");
                    (item as VerticalShape)._b = (double)data.GetPropertyValue("B");
                    (item as VerticalShape)._c = (double)data.GetPropertyValue("C");
                    (item as VerticalShape)._d = (double)data.GetPropertyValue("D");
                    (item as VerticalShape)._e = (double)data.GetPropertyValue("E");
                    (item as VerticalShape)._f = (double)data.GetPropertyValue("F");
                    (item as VerticalShape)._g = (double)data.GetPropertyValue("G");
                    (item as VerticalShape)._h = (double)data.GetPropertyValue("H");
                    (item as VerticalShape)._i = (double)data.GetPropertyValue("I");
                    (item as VerticalShape)._j = (double)data.GetPropertyValue("J");
                    (item as VerticalShape)._k = (double)data.GetPropertyValue("K");
                    (item as VerticalShape)._l = (double)data.GetPropertyValue("L");
                    (item as VerticalShape)._m = (double)data.GetPropertyValue("M");
                    (item as VerticalShape)._n = (double)data.GetPropertyValue("N");
                    (item as VerticalShape)._o = (double)data.GetPropertyValue("O");
                }
            }
        }

        public class HorizontalShape : ShapeDescription
        {
            private double _a;
            private double _a1;
            private double _a2;
            private double _b;
            private double _c;
            private double _d;
            private double _e;
            private double _f;
            private double _g;
            private double _h;
            private double _i;
            private double _i2;
            private double _j;
            private double _k;
            private double _l;
            private double _m;
            private double _n;
            private double _o;
            private double _p;
            private double _q;

            /// <summary>
            /// Only these fourteen names, A to M plus I2, come back from AvailableProperties; A1,
            /// A2 and N to Q still have properties and are serialized.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties = new[]{
              "A",
              "B",
              "C",
              "D",
              "E",
              "F",
              "G",
              "H",
              "I",
              "I2",
              "J",
              "K",
              "L",
              "M"
            }.Select(name => CreateProperty<HorizontalShape>(name));

            /// <summary>
            /// Appearances go straight to the base; the Activator calls this with none.
            /// </summary>
            public HorizontalShape(params ImageAppearance[] shapesAppearances)
              : base(shapesAppearances)
            {
            }

            public override IEnumerable<IProperty> AvailableProperties
            {
                get
                {
                    return _availableProperties;
                }
            }

            public double A
            {
                get { return _a; }
                set { SetValue("A", value != _a, value, ref _a, false); }
            }

            public double A1
            {
                get { return _a1; }
                set { SetValue("A1", value != _a1, value, ref _a1, false); }
            }

            public double A2
            {
                get { return _a2; }
                set { SetValue("A2", value != _a2, value, ref _a2, false); }
            }

            public double B
            {
                get { return _b; }
                set { SetValue("B", value != _b, value, ref _b, false); }
            }

            public double C
            {
                get { return _c; }
                set { SetValue("C", value != _c, value, ref _c, false); }
            }

            /// <summary>
            /// Round port diameter for horizontal units below size 6000.
            /// </summary>
            public double D
            {
                get { return _d; }
                set { SetValue("D", value != _d, value, ref _d, false); }
            }

            public double E
            {
                get { return _e; }
                set { SetValue("E", value != _e, value, ref _e, false); }
            }

            public double F
            {
                get { return _f; }
                set { SetValue("F", value != _f, value, ref _f, false); }
            }

            public double G
            {
                get { return _g; }
                set { SetValue("G", value != _g, value, ref _g, false); }
            }

            public double H
            {
                get { return _h; }
                set { SetValue("H", value != _h, value, ref _h, false); }
            }

            /// <summary>
            /// Port height for horizontal units of size 6000 and up.
            /// </summary>
            public double I
            {
                get { return _i; }
                set { SetValue("I", value != _i, value, ref _i, false); }
            }

            public double I2
            {
                get { return _i2; }
                set { SetValue("I2", value != _i2, value, ref _i2, false); }
            }

            /// <summary>
            /// Port width for horizontal units of size 6000 and up.
            /// </summary>
            public double J
            {
                get { return _j; }
                set { SetValue("J", value != _j, value, ref _j, false); }
            }

            public double K
            {
                get { return _k; }
                set { SetValue("K", value != _k, value, ref _k, false); }
            }

            public double L
            {
                get { return _l; }
                set { SetValue("L", value != _l, value, ref _l, false); }
            }

            public double M
            {
                get { return _m; }
                set { SetValue("M", value != _m, value, ref _m, false); }
            }

            public double N
            {
                get { return _n; }
                set { SetValue("N", value != _n, value, ref _n, false); }
            }

            public double O
            {
                get { return _o; }
                set { SetValue("O", value != _o, value, ref _o, false); }
            }

            public double P
            {
                get { return _p; }
                set { SetValue("P", value != _p, value, ref _p, false); }
            }

            public double Q
            {
                get { return _q; }
                set { SetValue("Q", value != _q, value, ref _q, false); }
            }

            /// <summary>
            /// Serializes the data.
            /// </summary>
            /// <param name="data">Serialization data.</param>
            public override void Serialize(ISerializationData data)
            {
                // All twenty measures are written, including those not listed in
                // AvailableProperties; the keys here and in FillProperties must stay identical.
                base.Serialize(data);
                data.AddValueType(this._a, "A");
                data.AddValueType(this._a1, "A1");
                data.AddValueType(this._a2, "A2");
                data.AddValueType(this._b, "B");
                data.AddValueType(this._c, "C");
                data.AddValueType(this._d, "D");
                data.AddValueType(this._e, "E");
                data.AddValueType(this._f, "F");
                data.AddValueType(this._g, "G");
                data.AddValueType(this._h, "H");
                data.AddValueType(this._i, "I");
                data.AddValueType(this._i2, "I2");
                data.AddValueType(this._j, "J");
                data.AddValueType(this._k, "K");
                data.AddValueType(this._l, "L");
                data.AddValueType(this._m, "M");
                data.AddValueType(this._n, "N");
                data.AddValueType(this._o, "O");
                data.AddValueType(this._p, "P");
                data.AddValueType(this._q, "Q");
            }

            /// <summary>
            /// Activator that creates a new instance of HorizontalShape.
            /// </summary>
            public class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                /// <summary>
                /// Creates an instance of the <see cref="HorizontalShape" /> type.
                /// </summary>
                /// <param name="data">The deserialization data.</param>
                /// <returns></returns>
                public override object CreateObject(IDeserializationData data)
                {
                    return new HorizontalShape();
                }

                /// <summary>
                /// Fills the properties of an item.
                /// </summary>
                /// <param name="data">The deserialization data.</param>
                /// <param name="item">The item.</param>
                public override void FillProperties(IDeserializationData data, object item)
                {
                    // Each key written by Serialize is read back into the matching field; a key
                    // absent from the data makes the unboxing cast throw.
                    base.FillProperties(data, item);
                    (item as HorizontalShape)._a = (double)data.GetPropertyValue("A");
                    (item as HorizontalShape)._a1 = (double)data.GetPropertyValue("A1");
                    (item as HorizontalShape)._a2 = (double)data.GetPropertyValue("A2");
                    (item as HorizontalShape)._b = (double)data.GetPropertyValue("B");
                    (item as HorizontalShape)._c = (double)data.GetPropertyValue("C");
                    (item as HorizontalShape)._d = (double)data.GetPropertyValue("D");
                    (item as HorizontalShape)._e = (double)data.GetPropertyValue("E");
                    (item as HorizontalShape)._f = (double)data.GetPropertyValue("F");
                    (item as HorizontalShape)._g = (double)data.GetPropertyValue("G");
                    (item as HorizontalShape)._h = (double)data.GetPropertyValue("H");
                    (item as HorizontalShape)._i = (double)data.GetPropertyValue("I");
                    (item as HorizontalShape)._i2 = (double)data.GetPropertyValue("I2");
                    (item as HorizontalShape)._j = (double)data.GetPropertyValue("J");
                    (item as HorizontalShape)._k = (double)data.GetPropertyValue("K");
                    (item as HorizontalShape)._l = (double)data.GetPropertyValue("L");
                    (item as HorizontalShape)._m = (double)data.GetPropertyValue("M");
                    (item as HorizontalShape)._n = (double)data.GetPropertyValue("N");
                    (item as HorizontalShape)._o = (double)data.GetPropertyValue("O");
                    (item as HorizontalShape)._p = (double)data.GetPropertyValue("P");
                    (item as HorizontalShape)._q = (double)data.GetPropertyValue("Q");
                }
            }
        }

        /// <summary>
        /// Container that keeps both build shapes at once, so switching Construction changes which
        /// measures Data reads without any shape being rebuilt.
        /// </summary>
        public class Shape : ShapeDescription
        {
            public static readonly IProperty HorizontalShapeProperty;
            public static readonly IProperty VerticalShapeProperty;

            /// <summary>
            /// Both child-shape descriptors get the same flags, with IsReadOnlyValueAccess set to
            /// true.
            /// </summary>
            static Shape()
            {
                var propertyWithDescriptor = Helper.
                  PropertyOf<Shape>("HorizontalShape", true, false);
                IProperty item = propertyWithDescriptor;
                HorizontalShapeProperty = propertyWithDescriptor;
                Metadata.IsReadOnly[item.Metadata] = false;
                Metadata.IsReadOnlyValue[item.Metadata] = false;
                Metadata.IsReadOnlyValueAccess[item.Metadata] = true;
                propertyWithDescriptor = Helper.
                  PropertyOf<Shape>("VerticalShape", true, false);
                item = propertyWithDescriptor;
                VerticalShapeProperty = propertyWithDescriptor;
                Metadata.IsReadOnly[item.Metadata] = false;
                Metadata.IsReadOnlyValue[item.Metadata] = false;
                Metadata.IsReadOnlyValueAccess[item.Metadata] = true;
            }

            /// <summary>
            /// Passes a null appearance list to the base because this container draws nothing
            /// itself; either child may be null, and the Width, Height and Depth getters in Data
            /// then fail on it.
            /// </summary>
            public Shape(HorizontalShape horizontalShape, VerticalShape verticalShape)
              : base((IEnumerable<ImageAppearance>)null)
            {
                HorizontalShape = horizontalShape;
                VerticalShape = verticalShape;
            }

            /// <summary>
            /// Lists only the two child shapes; their measures are reached through the children's
            /// own AvailableProperties.
            /// </summary>
            public override IEnumerable<IProperty> AvailableProperties
            {
                get
                {
                    yield return HorizontalShapeProperty;
                    yield return VerticalShapeProperty;
                }
            }

            /// <summary>
            /// The new modifier hides a base member of the same name, so code holding this object
            /// as a plain ShapeDescription reaches the base member, not this field.
            /// </summary>
            public new HorizontalShape HorizontalShape
            {
                get
                {
                    return _horizontalShape;
                }
                set
                {
                    // Unlike the measure setters, no change test is passed, and the last argument
                    // is true instead of false.
                    SetValue<HorizontalShape>("HorizontalShape", value, ref this._horizontalShape, true);
                }
            }

            public new VerticalShape VerticalShape
            {
                get
                {
                    return _verticalShape;
                }
                set
                {
                    SetValue<VerticalShape>("VerticalShape", value, ref this._verticalShape, true);
                }
            }

            private HorizontalShape _horizontalShape;
            private VerticalShape _verticalShape;

            public override void Serialize(ISerializationData data)
            {
                base.Serialize(data);
                // The children are written as references, so their own Serialize methods store
                // their measures.
                data.AddReferenceType(_horizontalShape, "HorizontalShape");
                data.AddReferenceType(_verticalShape, "VerticalShape");
            }

            /// <summary>
            /// Unlike the shape activators above, this one rebuilds the object in CreateObject from
            /// the deserialized children rather than in FillProperties.
            /// </summary>
            public class Activator : LorsaRa.Products.ShapeDescription.Activator
            {
                /// <summary>
                /// Creates an instance of the Shape type.
                /// </summary>
                /// <param name="data">The deserialization data.</param>
                /// <returns></returns>
                public override object CreateObject(IDeserializationData data)
                {
                    // Explicit casts: null children pass through unchanged, while a value of
                    // another type throws InvalidCastException.
                    return new Shape(
                      (HorizontalShape)data.GetPropertyValue("HorizontalShape"),
                      (VerticalShape)data.GetPropertyValue("VerticalShape"));
                }
            }

        }
    }
}
