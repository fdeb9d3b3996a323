/*
 * Models a modular recuperator unit whose optional parts (heater, inlet and exhaust filters,
 * cooler) are read from and written into ordered inlet and exhaust component lists. Getters search
 * those lists with FindComponents, passing true for the inlet side and false for the exhaust side.
 * Setters return early if the value is unchanged, otherwise edit the list inside a
 * specification-set suppression scope, then raise OnPropertyChanged. Each private Set method
 * removes the old product and inserts the new one next to a damper, filter or cooler, so list
 * order encodes placement. Dimensions and the shared port region come from lettered
 * shape-description entries.
 */
using System;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.Specifications.Flows;

using PortData = LorsaRa.Products.Specifications.PortData;

namespace AlvoNor.Products.G3.DuoventModularDV
{
    public class Data : LorsaRa.Products.HVAC.Units.Recuperator.Data
    {
        public static readonly IProperty HeaterProperty;
        public static readonly IProperty InletFilterProperty;
        public static readonly IProperty ExhaustFilterProperty;
        public static readonly IProperty CoolerProperty;

        /// <summary>
        /// Registers descriptors for Heater, InletFilter, ExhaustFilter and Cooler in the settings
        /// group, with localized names and all three read-only flags cleared so they stay editable;
        /// InletPreFilter, fans and dampers get no descriptor here.
        /// </summary>
        static Data()
        {
            IProperty property;

            // The chained assignment stores the descriptor in the static field and in the local,
            // so the following lines configure that same descriptor.
            property = HeaterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("Heater");
            Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[property.Metadata] = Properties.Resources.Heater;
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = false;
            Metadata.IsReadOnly[property.Metadata] = false;

            property = InletFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("InletFilter");
            Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[property.Metadata] = Properties.Resources.InletFilter;
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = false;
            Metadata.IsReadOnly[property.Metadata] = false;

            property = ExhaustFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("ExhaustFilter");
            Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[property.Metadata] = Properties.Resources.ExhaustFilter;
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = false;
            Metadata.IsReadOnly[property.Metadata] = false;

            property = CoolerProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("Cooler");
            Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[property.Metadata] = Properties.Resources.Cooler;
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = false;
            Metadata.IsReadOnly[property.Metadata] = false;
        }

        #region Properties

        /// <summary>
        /// An electric heater takes precedence: the water heater is looked up only when no electric
        /// one is on the inlet side.
        /// </summary>
        public Product Heater
        {
            get {
                // Check if there's an electric heater
                var result = FindComponents<Heater.Electric.Specification>(true).FirstOrDefault();

                // If not, check if there's a water heater
                if (result == null)
                    result = FindComponents<Heater.Water.Specification>(true).FirstOrDefault();

                return result;
            }
            set {
                var oldValue = Heater;

                if (value == oldValue)
                    return;

                // The list edit runs inside the suppression scope, which is disposed before
                // OnPropertyChanged, so the notification is raised outside it.
                using (Specification.SuppressSpecificationSet()) {
                    SetHeater(value, oldValue);
                }

                OnPropertyChanged("Heater", value, oldValue);
            }
        }

        /// <summary>
        /// Returns the first inlet filter only when exactly two exist; with zero, one or three
        /// filters it is null, so a single filter is reported by InletFilter instead.
        /// </summary>
        public Product InletPreFilter {
            get
            {
                var filters = FindComponents<Filter.Specification>(true).ToArray();

                if (filters.Length == 2)
                    return filters[0];

                return null;
            }
            set
            {
                var oldProduct = InletPreFilter;

                if (value == oldProduct)
                    return;

                using (Specification.SuppressSpecificationSet()) {
                    // SetInletFilter inserts right after the damper, ahead of any existing filter,
                    // so the new product becomes the first of two filters as this getter expects.
                    SetInletFilter(value, oldProduct);
                }

                OnPropertyChanged("InletPreFilter", value, oldProduct);
            }
        }

        /// <summary>
        /// With two filters this is the second; otherwise it is the first filter found, or null
        /// when there is none. For example, inlet filters [F1] give InletFilter = F1 and
        /// InletPreFilter = null.
        /// </summary>
        public Product InletFilter {
            get
            {
                var filters = FindComponents<Filter.Specification>(true).ToArray();

                if (filters.Length == 2)
                    return filters[1];

                return filters.FirstOrDefault();
            }
            set {
                var oldProduct = InletFilter;

                if (value == oldProduct)
                    return;

                using (Specification.SuppressSpecificationSet()) {
                    // The old filter is removed before the new one is placed. Replacing the only
                    // filter F with G in [damper, F] finds no filter left and yields [damper, G].
                    SetSecondInletFilter(value, oldProduct);
                }

                OnPropertyChanged("InletFilter", value, oldProduct);
            }
        }

        public Product ExhaustFilter {
            get {
                // The exhaust side supports one filter: the first one found is returned.
                return FindComponents<Filter.Specification>(false).FirstOrDefault();
            }
            set {
                var oldValue = ExhaustFilter;

                if (value == oldValue)
                    return;

                using (Specification.SuppressSpecificationSet()) {
                    SetExhaustFilter(value, oldValue);
                }

                OnPropertyChanged("ExhaustFilter", value, oldValue);
            }
        }

        /// <summary>
        /// A water cooler takes precedence over a direct evaporator when both are on the inlet
        /// side.
        /// </summary>
        public Product Cooler
        {
            get
            {
                // Check if there's a water cooler
                var result = FindComponents<Cooler.Water.Specification>(true).FirstOrDefault();

                // If not, check if there's a direct evaporator
                if (result == null)
                    result = FindComponents<DirectEvaporator.Specification>(true).FirstOrDefault();

                return result;
            }
            set {
                var oldValue = Cooler;

                if (value == oldValue)
                    return;

                using (Specification.SuppressSpecificationSet()) {
                    SetCooler(value, oldValue);
                }

                OnPropertyChanged("Cooler", value, oldValue);
            }
        }

        /// <summary>
        /// Fans and dampers are read-only here; dampers are added and removed only through
        /// AddDampers and RemoveDampers.
        /// </summary>
        public Product InletFan {
            get {
                return FindComponents<Fan.Specification>(true).FirstOrDefault();
            }
        }

        public Product ExhaustFan {
            get {
                return FindComponents<Fan.Specification>(false).FirstOrDefault();
            }
        }

        public Product InletDamper {
            get {
                return FindComponents<Damper.Specification>(true).FirstOrDefault();
            }
        }

        public Product ExhaustDamper {
            get {
                return FindComponents<Damper.Specification>(false).FirstOrDefault();
            }
        }

        /// <summary>
        /// Hides the base property with the narrower type; the as-cast yields null if the base
        /// holds some other specification type, which later code treats as no specification.
        /// </summary>
        new public Specification Specification
        {
            get { return base.Specification as Specification; }
            set { base.Specification = value; }
        }

        new public UniversalShapeDescription ShapeDescription
        {
            get { return base.ShapeDescription as UniversalShapeDescription; }
            set { base.ShapeDescription = value; }
        }

        /// <summary>
        /// Width, Height and Depth read the shape-description entries "A", "B" and "L" on every
        /// access, so they track edits to the shape.
        /// </summary>
        public override double Width
        {
            get
            {
                return ShapeDescription["A"];
            }
        }

        public override double Height
        {
            get
            {
                return ShapeDescription["B"];
            }
        }

        public override double Depth
        {
            get
            {
                return ShapeDescription["L"];
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Leaves regions unchanged unless the shape, all four port data objects and the
        /// specification are present, then gives every air port one rectangle sized from entries
        /// "D" and "E".
        /// </summary>
        public override void UpdatePortRegions()
        {
            var shapeDescription = ShapeDescription;

            if (shapeDescription == null
                || AirExhaustInputPortData == null
                || AirExhaustOutputPortData == null
                || AirInletInputPortData == null
                || AirInletOutputPortData == null
            )
                return;

            if (Specification == null)
                return;

            var region = new Rectangle(shapeDescription["D"], shapeDescription["E"]);
            AirInletInputPortData.Region = region;
            AirInletOutputPortData.Region = region;
            AirExhaustInputPortData.Region = region;
            AirExhaustOutputPortData.Region = region;
        }

        /// <summary>
        /// Inserts a damper at the front of each list only if that list has none, so repeated calls
        /// add no duplicates. Unit size 10100 gives K = 0.6 and type "DUO-RV-IJK-10100"; without a
        /// specification the size stays 0 and GetDamperK throws once a damper is needed.
        /// </summary>
        public void AddDampers()
        {
            var specification = Specification;

            var unitSize = 0;
            if (specification != null)
                unitSize = specification.UnitSize;

            var inletComponents = EnsureEditableComponents();
            if (!inletComponents.Any(p => p.Specification is Damper.Specification))
                inletComponents.Insert(0, CreateDamper(unitSize));

            // The exhaust list is requested with false; the inlet list above uses the method's
            // default arguments.
            var exhaustComponents = EnsureEditableComponents(false);
            if (!exhaustComponents.Any(p => p.Specification is Damper.Specification))
                exhaustComponents.Insert(0, CreateDamper(unitSize));
        }

        /// <summary>
        /// Removes damper entries from both lists by predicate; the filter and heater placement
        /// code then falls back to inserting at the front.
        /// </summary>
        public void RemoveDampers()
        {
            var inletComponents = EnsureEditableComponents();
            inletComponents.Remove(p => p.Specification is Damper.Specification);

            var exhaustComponents = EnsureEditableComponents(false);
            exhaustComponents.Remove(p => p.Specification is Damper.Specification);
        }

        /// <summary>
        /// Limited to "D" and "E" because those are the only shape entries UpdatePortRegions reads.
        /// </summary>
        protected override bool NeedToUpdatePortRegions(string propertyName) {
            return propertyName == "D" || propertyName == "E";
        }
        #endregion

        #region Setters

        /// <summary>
        /// The cooler goes to index 0 of the list obtained with (true, false), the same call
        /// SetHeater uses, so the heater can be placed relative to it.
        /// </summary>
        private void SetCooler(Product newValue, Product oldValue)
        {
            var components = EnsureEditableComponents(true, false);

            if (oldValue != null) {
                components.Remove(oldValue);
            }

            if (newValue != null) {
                // Cooler should be 1st component
                components.Insert(0, newValue);
            }
        }

        private void SetInletFilter(Product newValue, Product oldValue)
        {
            var components = EnsureEditableComponents();

            if (oldValue != null) {
                components.Remove(oldValue);
            }

            if (newValue != null) {
                // A negative not-found result (the check SetSecondInletFilter relies on) makes
                // indexOfDamper + 1 equal 0, putting the filter at the front when there is no
                // damper.
                var indexOfDamper = components.IndexOf(p => p.Specification is Damper.Specification, true);

                // Filter should go after damper
                components.Insert(indexOfDamper + 1, newValue);
            }
        }

        private void SetSecondInletFilter(Product newValue, Product oldValue)
        {
            var components = EnsureEditableComponents();

            if (oldValue != null) {
                components.Remove(oldValue);
            }

            if (newValue != null) {
                // Looks for a filter remaining after the old value was removed; that one is
                // treated as the pre-filter.
                var indexOfFilter = components.IndexOf(p => p.Specification is Filter.Specification, true);

                // Second filter should go after a pre-filter
                if (indexOfFilter < 0) {
                    // If a pre-filter is missing, then check for damper
                    var indexOfDamper = components.IndexOf(p => p.Specification is Damper.Specification, true);
                    // With no pre-filter, placement falls back to just after the damper, or the
                    // front of the list when there is no damper.
                    components.Insert(indexOfDamper + 1, newValue);
                }
                else {
                    // For [damper, pre] the pre-filter is at index 1, so the new filter goes to
                    // index 2, giving [damper, pre, main].
                    components.Insert(indexOfFilter + 1, newValue);
                }
            }
        }

        private void SetExhaustFilter(Product newValue, Product oldValue)
        {
            var components = EnsureEditableComponents(false);

            if (oldValue != null) {
                components.Remove(oldValue);
            }

            if (newValue != null) {
                // Same placement rule as the inlet filter, applied to the exhaust list.
                var indexOfDamper = components.IndexOf(p => p.Specification is Damper.Specification, true);

                // Filter should go after damper
                components.Insert(indexOfDamper + 1, newValue);
            }
        }

        private void SetHeater(Product newValue, Product oldValue)
        {
            var components = EnsureEditableComponents(true, false);

            if (oldValue != null)
                components.Remove(oldValue);

            if (newValue != null) {
                // Either cooler type counts; for [cooler] the index is 0 and the heater lands at
                // 1, and with no cooler it goes to the front.
                var indexOfCooler = components.IndexOf(
                    p => p.Specification is Cooler.Water.Specification || p.Specification is DirectEvaporator.Specification, true
                );

                // Heater should go after the cooler
                components.Insert(indexOfCooler + 1, newValue);
            }
        }

        /// <summary>
        /// Builds a damper product with fresh input and output port data, a KV pressure
        /// characteristic taken from the unit size, and a type code ending in that size.
        /// </summary>
        private static Product CreateDamper(int unitSize)
        {
            var part = new Product
            {
                Specification = new Damper.Specification {
                    Data = new Damper.Data {
                        Air = new PressureData {
                            InputPortData = new PortData(),
                            OutputPortData = new PortData(),
                            PressureCharacteristic = new KVPressureCharacteristic(GetDamperK(unitSize)),
                        }
                    }
                },
                Type = new InvariantValue<string>("DUO-RV-IJK-" + unitSize),

            };

            part.Name = new ResourceValue<string>("Damper");
            return part;
        }

        /// <summary>
        /// Only four unit sizes are supported: 8500 gives 0.9, 10100 gives 0.6, 12000 gives 0.5 and
        /// 14500 gives 0.3; any other value, including 0, throws InvalidOperationException.
        /// </summary>
        private static double GetDamperK(int unitSize)
        {
            switch (unitSize)
            {
                case 8500:
                    return .9;
                case 10100:
                    return .6;
                case 12000:
                    return .5;
                case 14500:
                    return .3;
                default:
                    throw new InvalidOperationException($"Uknown unit size: {unitSize}.");
            }
        }

        #endregion

        /// <summary>
        /// Deserialization factory that returns a new empty Data and does not read the data
        /// argument.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
