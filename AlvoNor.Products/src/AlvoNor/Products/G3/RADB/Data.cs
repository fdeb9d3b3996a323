/*
 * Models a recuperator unit. Its constructor fills in a default recuperator specification, four
 * component lists with an F7 filter on the inlet input and a G4 filter on the exhaust output, one
 * shared flow interval for all four ports, and port regions sized from the horizontal shape.
 * Heater and filters are not stored; they are looked up among the components each time they are
 * read. The two alternative fans live in private fields and replace every fan product in
 * ProductContent when the specification asks for them. Nested shape classes hold dimension values,
 * and static constructors register the metadata that AvailableProperties yields.
 */
using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics;
using LorsaRa.Products.Electrical;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.Specifications;
using LorsaRa.Data;
using LorsaRa.Products;
using AlvoNor.Products.G3.RADB.Fan;
using AlvoNor.Products.G3.RADB.Filter;
using AlvoNor.Products.G3.RADB.Heater.Electric;
using AlvoNor.Products.G3.RADB.Heater.Water;
using AlvoNor.Products.G3.RADB.Recuperator;
using AlvoNor.Products.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.G3.RADB
{
    /// <summary>
    /// Extends the generic recuperator data with a heater slot, read-only filter lookups, optional
    /// alternative fans and a four-part shape description.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Units.Recuperator.Data
    {
        #region public

        /// <summary>
        /// Assigned in the static constructor, which runs before any instance exists or static
        /// member is read, so AvailableProperties never yields an unassigned entry.
        /// </summary>
        public static readonly IProperty HeaterProperty, InletFilterProperty, ExhaustFilterProperty, AlternativeInletFanProperty, AlternativeExhaustFanProperty;

        public Data()
            : base()
        {
            // Each instance gets its own core product with a fresh specification rather than
            // sharing one.
            Recuperator = new Product { Specification = new Recuperator.Specification() };

            // All four lists are replaced with new empty lists before any component is added, so
            // the defaults below start from empty lists whatever the base constructor set.
            AirExhaustOutputComponents = new NotifyChangeList<Product>();
            AirExhaustInputComponents = new NotifyChangeList<Product>();
            AirInletInputComponents = new NotifyChangeList<Product>();
            AirInletOutputComponents = new NotifyChangeList<Product>();

            // Two distinct filter products are built. filter1 with class F7 goes to the inlet
            // input list and filter2 with class G4 to the exhaust output list.
            var filter1 = new Product { Specification = new Filter.Specification { FiltrationClass = LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.F7, } };
            var filter2 = new Product { Specification = new Filter.Specification { FiltrationClass = LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.G4, } };

            AirInletInputComponents.Add(filter1);
            AirExhaustOutputComponents.Add(filter2);

            // One interval is built here and the same object is assigned to the other three ports.
            // Assigning a new interval to a single port later leaves the other three unchanged.
            AirExhaustInputPortData.ValidFlow = Helper.CreateDefaultAirFlowInterval(0.41666666666666666667, 40 + LorsaRa.Physics.Flows.Helper.ZeroCelsius);
            AirExhaustOutputPortData.ValidFlow = AirExhaustInputPortData.ValidFlow;
            AirInletInputPortData.ValidFlow = AirExhaustInputPortData.ValidFlow;
            AirInletOutputPortData.ValidFlow = AirExhaustInputPortData.ValidFlow;

            // Called last, so the port data and the shape description both exist; with the shape
            // from CreateDefaultShapeDescription each port gets an Ellipse built from horizontal T
            // = 0.25.
            UpdatePortRegions();
        }

        /// <summary>
        /// Appends this unit's five properties after every base property, in declaration order; the
        /// sequence is lazy, so base.AvailableProperties is read again on each enumeration.
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                foreach (var property in base.AvailableProperties)
                {
                    yield return property;
                }

                yield return HeaterProperty;
                yield return InletFilterProperty;
                yield return ExhaustFilterProperty;
                yield return AlternativeInletFanProperty;
                yield return AlternativeExhaustFanProperty;
            }
        }

        /// <summary>
        /// Hides the base property with a narrower type. The as-cast yields null when the stored
        /// description is not a Shape; UpdatePortRegions checks for that null, while Width, Height
        /// and Depth dereference it directly.
        /// </summary>
        public new Shape ShapeDescription
        {
            get { return base.ShapeDescription as Shape; }
        }

        /// <summary>
        /// Narrows the specification the same way; the setter passes any value to the base, so a
        /// specification of another type is stored but reads back as null here.
        /// </summary>
        public new Specification Specification
        {
            get { return base.Specification as Specification; }
            set { base.Specification = value; }
        }

        /// <summary>
        /// The three size overrides map the horizontal shape's values to axes: Width is B, Height
        /// is C and Depth is A, so the defaults give 0.68, 0.93 and 0.86.
        /// </summary>
        public override double Width
        {
            get { return ShapeDescription.HorizontalShape.B; }
        }

        public override double Height
        {
            get { return ShapeDescription.HorizontalShape.C; }
        }

        public override double Depth
        {
            get { return ShapeDescription.HorizontalShape.A; }
        }

        /// <summary>
        /// Electric heaters take precedence: a water heater is returned only when no electric one
        /// is found, and null comes back when neither exists.
        /// </summary>
        public Product Heater
        {
            get
            {
                var heater = FindComponents<Heater.Electric.Specification>(true).FirstOrDefault();

                if (heater == null)
                {
                    heater = FindComponents<Heater.Water.Specification>(true).FirstOrDefault();
                }

                return heater;
            }
            set
            {
                // The current heater comes from the getter, so the one SetHeater removes is
                // whichever electric or water heater that lookup finds first.
                var old = Heater;

                // Setting the same heater again returns early, so no list edit and no change
                // notification happen.
                if (value == old)
                {
                    return;
                }

                // Specification sets are suppressed while the component list is edited; the
                // notification below is raised only after the using block has ended the
                // suppression.
                using (Specification.SuppressSpecificationSet(true))
                {
                    SetHeater(value, old);
                }

                OnPropertyChanged(HeaterProperty.Name);
            }
        }

        /// <summary>
        /// Both filter getters search for the same specification type and differ only in the flag
        /// passed to FindComponents: true here, as in Heater, and false for ExhaustFilter. Neither
        /// is stored, so each reflects the components at the time of the call.
        /// </summary>
        public Product InletFilter
        {
            get { return FindComponents<Filter.Specification>(true).FirstOrDefault(); }
        }

        public Product ExhaustFilter
        {
            get { return FindComponents<Filter.Specification>(false).FirstOrDefault(); }
        }

        public Product AlternativeInletFan
        {
            get { return _alternativeInletFan; }
            // The comparison with the current field is passed to SetValue as its change flag, and
            // the field itself is written through the ref argument.
            set { SetValue(AlternativeInletFanProperty.Name, value != _alternativeInletFan, value, ref _alternativeInletFan); }
        }

        public Product AlternativeExhaustFan
        {
            get { return _alternativeExhaustFan; }
            set { SetValue(AlternativeExhaustFanProperty.Name, value != _alternativeExhaustFan, value, ref _alternativeExhaustFan); }
        }

        /// <summary>
        /// When UseAlternativeFans is set, products with a fan specification are dropped and the
        /// two alternative fans are appended after the remaining content, with NonNull applied to
        /// the combined sequence; otherwise the base content is returned unchanged.
        /// </summary>
        public override IEnumerable<Product> ProductContent
        {
            get
            {
                var content = base.ProductContent;

                if (Specification.UseAlternativeFans)
                {
                    // For example, base content of core, two fans and a filter becomes core,
                    // filter, alternative inlet fan, alternative exhaust fan; the is test also
                    // matches subclasses of Fan.Specification.
                    return content.Where(p => !(p.Specification is Fan.Specification)).Concat<Product>(AlternativeInletFan, AlternativeExhaustFan).NonNull();
                }
                else
                {
                    return content;
                }
            }
        }

        #endregion public

        #region protected

        /// <summary>
        /// Builds new objects on every call, so a caller can edit the result without affecting
        /// other units; static new hides the base method, so which version runs depends on the type
        /// the call is made through.
        /// </summary>
        public static new ShapeDescription CreateDefaultShapeDescription()
        {
            var appearance = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("3/RADB/Images/HorizontalShape.png", UriKind.Relative)));
            // Width, Height and Depth read B, C and A of this shape, and T = 0.25 also sizes the
            // port regions.
            var shape3D = new HorizontalShape(appearance)
            {
                A = 0.86,
                B = 0.68,
                C = 0.93,

                D = 0.448,
                E = 0.363,
                L = 0.5,
                P = 0.34,
                S = 0.0127,
                T = 0.25,
            };

            var appearanceVertical = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("3/RADB/Images/VerticalShape.png", UriKind.Relative)));
            // The vertical shape is stored in the result, but neither the size overrides nor
            // UpdatePortRegions in this class read it.
            var shape3DVertical = new VerticalShape(appearanceVertical)
            {
                A = 1.68,
                B = 0.88,
                C = 1.18,
                D = 0.243,
                E = 0.47,
                F = 0.37,
                G = 0.237,
                H = 0.34,
                I = 0.11,
                
                L = 0.4,
                P = 0.1,
                S = 0.0127,
                T = 0.25,
            };

            var appearanceManipulationVertical = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("3/RADB/Images/ManipulationShapeVertical.png", UriKind.Relative)));
            // Created before the horizontal manipulator but passed last to Shape, whose
            // constructor takes the horizontal part before the vertical one in both pairs.
            var manipulatorVertical = new ManipulationVerticalShape(appearanceManipulationVertical)
            {
                A = 1.28,
                B = 1.68,
                C = 1.0,
            };

            var appearanceManipulationHorizontal = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("3/RADB/Images/ManipulationShapeHorizontal.png", UriKind.Relative)));
            var manipulatorHorizontal = new ManipulationHorizontalShape(appearanceManipulationHorizontal)
            {
                A = 1.03,
                B = 1.68,
                C = 1.0,
            };

            // The argument order is horizontal shape, vertical shape, horizontal manipulator,
            // vertical manipulator; each parameter has a distinct type, so a swap would not
            // compile.
            return new Shape(shape3D, shape3DVertical, manipulatorHorizontal, manipulatorVertical);
        }

        /// <summary>
        /// Only a change named T triggers a port update, because T is the only value
        /// UpdatePortRegions reads. Edits to A, B or C change the sizes but leave the regions
        /// alone. Only the name string is compared.
        /// </summary>
        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            return propertyName == "T";
        }

        public override void UpdatePortRegions()
        {
            var shape = ShapeDescription;

            // Returns without touching any port when the description is not a Shape or any of the
            // four port data objects is missing, so it can run while the object is still being
            // built.
            if (shape is null || AirExhaustInputPortData is null || AirExhaustOutputPortData is null || AirInletInputPortData is null || AirInletOutputPortData is null)
            {
                return;
            }

            var t = shape.HorizontalShape.T;
            // Each port gets its own Ellipse instance, all built from the same T value.
            AirExhaustInputPortData.Region = new Ellipse(t);
            AirExhaustOutputPortData.Region = new Ellipse(t);
            AirInletInputPortData.Region = new Ellipse(t);
            AirInletOutputPortData.Region = new Ellipse(t);
        }

        #endregion protected

        #region private

        /// <summary>
        /// Backing fields for the alternative fans. They are not part of the component lists and
        /// reach ProductContent only through its alternative-fan branch.
        /// </summary>
        private Product _alternativeInletFan, _alternativeExhaustFan;

        protected override object DoClone(object context)
        {
            // The base result is cast back to this type, and the fan fields are set from
            // CloneOrDefault of this instance's fans.
            var result = base.DoClone(context) as Data;
            result._alternativeInletFan = AlternativeInletFan.CloneOrDefault();
            result._alternativeExhaustFan = AlternativeExhaustFan.CloneOrDefault();

            // The fields were written directly, bypassing the setters, so each cloned fan is
            // registered with the clone here under its property name; the clone's getters return
            // the fans just assigned.
            result.RegisterSubChange(true, result.AlternativeInletFan, AlternativeInletFanProperty.Name);
            result.RegisterSubChange(true, result.AlternativeExhaustFan, AlternativeExhaustFanProperty.Name);

            return result;
        }

        /// <summary>
        /// Keeps the heater at index 0 of AirInletOutputComponents. A missing list is created
        /// first; otherwise the current heater is removed. A non-null heater is then inserted at
        /// the front, or added when the list is empty, so it lands at index 0 either way, while a
        /// null heater only removes. Example: with [H, X] and new heater N, the list becomes [X]
        /// and then [N, X].
        /// </summary>
        private void SetHeater(Product heater, Product currentHeater)
        {
            var hidden = AirInletOutputComponents;

            if (hidden is null)
            {
                AirInletOutputComponents = new NotifyChangeList<Product>();
                hidden = AirInletOutputComponents;
            }
            else if (currentHeater is not null)
            {
                hidden.Remove(currentHeater);
            }

            if (heater is not null)
            {
                if (hidden.Count > 0)
                {
                    hidden.Insert(0, heater);
                }
                else
                {
                    hidden.Add(heater);
                }
            }
        }

        /// <summary>
        /// Defines the five property descriptors once; each block writes into the metadata of the
        /// descriptor just assigned to property.
        /// </summary>
        static Data()
        {
            IProperty property;

            HeaterProperty = property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(Heater));
            // The heater goes in the settings group with a localized name and is marked editable
            // at all three read-only levels.
            Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[property.Metadata] = Properties.Resources.Heater;
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = false;
            Metadata.IsReadOnly[property.Metadata] = false;

            // The filter properties share the settings group but are flagged read-only, matching
            // their getter-only declarations.
            InletFilterProperty = property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(InletFilter));
            Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[property.Metadata] = Properties.Resources.InletFilter;
            Metadata.IsReadOnly[property.Metadata] = true;

            ExhaustFilterProperty = property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(ExhaustFilter));
            Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[property.Metadata] = Properties.Resources.ExhaustFilter;
            Metadata.IsReadOnly[property.Metadata] = true;

            // The alternative-fan properties get no group or display name here, only the three
            // read-only flags set to false.
            AlternativeInletFanProperty = property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(AlternativeInletFan));
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = false;
            Metadata.IsReadOnly[property.Metadata] = false;

            AlternativeExhaustFanProperty = property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(AlternativeExhaustFan));
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = false;
            Metadata.IsReadOnly[property.Metadata] = false;
        }

        /// <summary>
        /// Holds one image appearance and nine dimension values; each setter hands its change flag
        /// and backing field to SetValue.
        /// </summary>
        public class HorizontalShape : ShapeDescription
        {
            public HorizontalShape(ImageAppearance shapesAppearances)
                : base(shapesAppearances)
            {
            }

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            public double A
            {
                get { return _a; }
                // Uses != on doubles, so assigning NaN always counts as a change, because NaN
                // never equals itself.
                set { SetValue(nameof(A), value != _a, value, ref _a); }
            }

            public double B
            {
                get { return _b; }
                set { SetValue(nameof(B), value != _b, value, ref _b); }
            }

            public double C
            {
                get { return _c; }
                set { SetValue(nameof(C), value != _c, value, ref _c); }
            }

            public double D
            {
                get { return _d; }
                set { SetValue(nameof(D), value != _d, value, ref _d); }
            }

            public double E
            {
                get { return _e; }
                set { SetValue(nameof(E), value != _e, value, ref _e); }
            }

            public double L
            {
                get { return _l; }
                set { SetValue(nameof(L), value != _l, value, ref _l); }
            }

            public double P
            {
                get { return _p; }
                set { SetValue(nameof(P), value != _p, value, ref _p); }
            }

            public double S
            {
                get { return _s; }
                set { SetValue(nameof(S), value != _s, value, ref _s); }
            }

            public double T
            {
                get { return _t; }
                set { SetValue(nameof(T), value != _t, value, ref _t); }
            }

            private double _a, _b, _c, _d, _e, _l, _p, _s, _t;

            /// <summary>
            /// The name strings must match the property names above. The field holds a deferred
            /// Select query rather than a list, so CreateProperty runs for every name each time the
            /// sequence is enumerated.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties = new[] { "A", "B", "C", "D", "E", "L", "P", "S", "T" }.Select((name) => CreateProperty<HorizontalShape>(name));
        }

        /// <summary>
        /// Follows the HorizontalShape pattern with thirteen dimensions, adding F to I; its
        /// constructor accepts any number of appearances through params.
        /// </summary>
        public class VerticalShape : ShapeDescription
        {
            public VerticalShape(params ImageAppearance[] shapesAppearances)
                : base(shapesAppearances)
            {
            }

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            public double A
            {
                get { return _a; }
                set { SetValue(nameof(A), value != _a, value, ref _a); }
            }

            public double B
            {
                get { return _b; }
                set { SetValue(nameof(B), value != _b, value, ref _b); }
            }

            public double C
            {
                get { return _c; }
                set { SetValue(nameof(C), value != _c, value, ref _c); }
            }

            public double D
            {
                get { return _d; }
                set { SetValue(nameof(D), value != _d, value, ref _d); }
            }

            public double E
            {
                get { return _e; }
                set { SetValue(nameof(E), value != _e, value, ref _e); }
            }

            public double F
            {
                get { return _f; }
                set { SetValue(nameof(F), value != _f, value, ref _f); }
            }

            public double G
            {
                get { return _g; }
                set { SetValue(nameof(G), value != _g, value, ref _g); }
            }

            public double H
            {
                get { return _h; }
                set { SetValue(nameof(H), value != _h, value, ref _h); }
            }

            public double I
            {
                get { return _i; }
                set { SetValue(nameof(I), value != _i, value, ref _i); }
            }

            public double L
            {
                get { return _l; }
                set { SetValue(nameof(L), value != _l, value, ref _l); }
            }

            public double P
            {
                get { return _p; }
                set { SetValue(nameof(P), value != _p, value, ref _p); }
            }

            public double S
            {
                get { return _s; }
                set { SetValue(nameof(S), value != _s, value, ref _s); }
            }

            public double T
            {
                get { return _t; }
                set { SetValue(nameof(T), value != _t, value, ref _t); }
            }

            private double _a, _b, _c, _d, _e, _f, _g, _h, _i, _l, _p, _s, _t;

            /// <summary>
            /// The same deferred-query behaviour applies: the thirteen properties are recreated on
            /// each enumeration.
            /// </summary>
            private static readonly IEnumerable<IProperty> _availableProperties = new[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "L", "P", "S", "T" }.Select((name) => CreateProperty<VerticalShape>(name));
        }

        /// <summary>
        /// Holds three dimensions; the default description sets A 1.03, B 1.68 and C 1.0.
        /// </summary>
        public class ManipulationHorizontalShape : ShapeDescription
        {
            public ManipulationHorizontalShape(params ImageAppearance[] shapesAppearances)
                : base(shapesAppearances)
            {
            }

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            public double A
            {
                get { return _a; }
                set { SetValue(nameof(A), value != _a, value, ref _a); }
            }

            public double B
            {
                get { return _b; }
                set { SetValue(nameof(B), value != _b, value, ref _b); }
            }

            public double C
            {
                get { return _c; }
                set { SetValue(nameof(C), value != _c, value, ref _c); }
            }

            private double _a, _b, _c;

            private static readonly IEnumerable<IProperty> _availableProperties = new[] { "A", "B", "C" }.Select((name) => CreateProperty<ManipulationHorizontalShape>(name));
        }

        /// <summary>
        /// Uses the same layout as the horizontal manipulation shape; the defaults differ only in
        /// A, which is 1.28 instead of 1.03.
        /// </summary>
        public class ManipulationVerticalShape : ShapeDescription
        {
            public ManipulationVerticalShape(params ImageAppearance[] shapesAppearances)
                : base(shapesAppearances)
            {
            }

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            public double A
            {
                get { return _a; }
                set { SetValue(nameof(A), value != _a, value, ref _a); }
            }

            public double B
            {
                get { return _b; }
                set { SetValue(nameof(B), value != _b, value, ref _b); }
            }

            public double C
            {
                get { return _c; }
                set { SetValue(nameof(C), value != _c, value, ref _c); }
            }

            private double _a, _b, _c;

            private static readonly IEnumerable<IProperty> _availableProperties = new[] { "A", "B", "C" }.Select((name) => CreateProperty<ManipulationVerticalShape>(name));
        }

        /// <summary>
        /// Combines the four parts; in this class the size overrides and port regions read only
        /// HorizontalShape.
        /// </summary>
        public class Shape : ShapeDescription
        {
            public static readonly IProperty HorizontalShapeProperty, VerticalShapeProperty, ManipulationHorizontalShapeProperty, ManipulationVerticalShapeProperty;

            public Shape(HorizontalShape horizontalShape, VerticalShape verticalShape, ManipulationHorizontalShape manipulationHorizontalShape, ManipulationVerticalShape manipulationVerticalShape)
                : base()
            {
                HorizontalShape = horizontalShape;
                VerticalShape = verticalShape;
                ManipulationHorizontalShape = manipulationHorizontalShape;
                ManipulationVerticalShape = manipulationVerticalShape;
            }

            /// <summary>
            /// Yields only the four part properties, not the dimensions inside them, which each
            /// part reports through its own AvailableProperties.
            /// </summary>
            public override IEnumerable<IProperty> AvailableProperties
            {
                get
                {
                    yield return HorizontalShapeProperty;
                    yield return VerticalShapeProperty;
                    yield return ManipulationHorizontalShapeProperty;
                    yield return ManipulationVerticalShapeProperty;
                }
            }

            public HorizontalShape HorizontalShape
            {
                get { return _horizontalShape; }
                // These setters use the SetValue overload without a change flag, unlike the
                // dimension setters.
                set { SetValue(nameof(HorizontalShape), value, ref _horizontalShape); }
            }

            public VerticalShape VerticalShape
            {
                get { return _verticalShape; }
                set { SetValue(nameof(VerticalShape), value, ref _verticalShape); }
            }

            public ManipulationHorizontalShape ManipulationHorizontalShape
            {
                get { return _manipulationHorizontalShape; }
                set { SetValue(nameof(ManipulationHorizontalShape), value, ref _manipulationHorizontalShape); }
            }

            public ManipulationVerticalShape ManipulationVerticalShape
            {
                get { return _manipulationVerticalShape; }
                set { SetValue(nameof(ManipulationVerticalShape), value, ref _manipulationVerticalShape); }
            }

            private HorizontalShape _horizontalShape;
            private VerticalShape _verticalShape;
            private ManipulationHorizontalShape _manipulationHorizontalShape;
            private ManipulationVerticalShape _manipulationVerticalShape;

            /// <summary>
            /// Marks the four part properties as not read-only at property and value level while
            /// setting IsReadOnlyValueAccess to true, the opposite of the heater and fan settings
            /// in Data.
            /// </summary>
            static Shape()
            {
                IProperty property;

                HorizontalShapeProperty = property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Shape>(nameof(HorizontalShape));
                Metadata.IsReadOnly[property.Metadata] = false;
                Metadata.IsReadOnlyValue[property.Metadata] = false;
                Metadata.IsReadOnlyValueAccess[property.Metadata] = true;

                VerticalShapeProperty = property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Shape>(nameof(VerticalShape));
                Metadata.IsReadOnly[property.Metadata] = false;
                Metadata.IsReadOnlyValue[property.Metadata] = false;
                Metadata.IsReadOnlyValueAccess[property.Metadata] = true;

                ManipulationHorizontalShapeProperty = property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Shape>(nameof(ManipulationHorizontalShape));
                Metadata.IsReadOnly[property.Metadata] = false;
                Metadata.IsReadOnlyValue[property.Metadata] = false;
                Metadata.IsReadOnlyValueAccess[property.Metadata] = true;

                ManipulationVerticalShapeProperty = property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Shape>(nameof(ManipulationVerticalShape));
                Metadata.IsReadOnly[property.Metadata] = false;
                Metadata.IsReadOnlyValue[property.Metadata] = false;
                Metadata.IsReadOnlyValueAccess[property.Metadata] = true;
            }
        }

        #endregion private
    }
}
