/*
 * Describes a recuperator unit whose parts sit in two component lists, one per air side, and
 * exposes heater, filter, cooler, fan and damper slots by searching those lists by specification
 * type. The four editable slots share one setter pattern: read the current part through the getter
 * and stop if it is unchanged. Otherwise, inside a SuppressSpecificationSet scope, remove the old
 * part and insert the new one relative to a damper, filter or cooler, then raise a change
 * notification. The outer dimensions and the shared air port region come from named
 * shape-description values, and dampers are built with a pressure coefficient looked up by unit
 * size.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using AlvoNor.Products.Properties;
using System.Linq;
using PropertyMetadata = LorsaRa.Common.Metadata;
using PortData = LorsaRa.Products.Specifications.PortData;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018 {
	public class Data : LorsaRa.Products.HVAC.Units.Recuperator.Data {
		public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator {
			/// <summary>
			/// Deserialization only needs an empty instance, because every slot value is computed
			/// from the component lists rather than held in a field.
			/// </summary>
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) {
				return new Data();
			}
		}

		/// <summary>
		/// Property definitions for the editable slots, each assigned once by the static
		/// constructor.
		/// </summary>
		public static readonly LorsaRa.Common.PropertyDefinitions.IProperty HeaterProperty;

		public static readonly LorsaRa.Common.PropertyDefinitions.IProperty InletFilterProperty;

		public static readonly LorsaRa.Common.PropertyDefinitions.IProperty ExhaustFilterProperty;

		public static readonly LorsaRa.Common.PropertyDefinitions.IProperty CoolerProperty;

		/// <summary>
		/// Each block looks up the named instance property on Data and places it in the shared
		/// Settings group with a localized display name. It then clears all three read-only flags
		/// so the value can be edited. The four blocks differ only in the property name, the
		/// resource and the target field.
		/// </summary>
		static Data() {
			{
				var p = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(Data.Heater), true, false);
				PropertyMetadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
				PropertyMetadata.Name[p.Metadata] = Properties.Resources.Heater;
				PropertyMetadata.IsReadOnlyValueAccess[p.Metadata] = false;
				PropertyMetadata.IsReadOnlyValue[p.Metadata] = false;
				PropertyMetadata.IsReadOnly[p.Metadata] = false;
				HeaterProperty = p;
			}
			{
				var p = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(Data.InletFilter), true, false);
				PropertyMetadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
				PropertyMetadata.Name[p.Metadata] = Properties.Resources.InletFilter;
				PropertyMetadata.IsReadOnlyValueAccess[p.Metadata] = false;
				PropertyMetadata.IsReadOnlyValue[p.Metadata] = false;
				PropertyMetadata.IsReadOnly[p.Metadata] = false;
				InletFilterProperty = p;
			}
			{
				var p = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(Data.ExhaustFilter), true, false);
				PropertyMetadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
				PropertyMetadata.Name[p.Metadata] = Properties.Resources.ExhaustFilter;
				PropertyMetadata.IsReadOnlyValueAccess[p.Metadata] = false;
				PropertyMetadata.IsReadOnlyValue[p.Metadata] = false;
				PropertyMetadata.IsReadOnly[p.Metadata] = false;
				ExhaustFilterProperty = p;
			}
			{
				var p = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(Data.Cooler), true, false);
				PropertyMetadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
				PropertyMetadata.Name[p.Metadata] = Properties.Resources.Cooler;
				PropertyMetadata.IsReadOnlyValueAccess[p.Metadata] = false;
				PropertyMetadata.IsReadOnlyValue[p.Metadata] = false;
				PropertyMetadata.IsReadOnly[p.Metadata] = false;
				CoolerProperty = p;
			}
		}

		public LorsaRa.Products.Product Heater {
			get {
				// The first argument true selects the side that all Inlet-named members use. An
				// electric heater wins over a water heater, and a water heater is reported only
				// when no electric one exists.
				var heater = FindComponents<Heater.Electric.Specification>(true).FirstOrDefault();

				if (heater == null) {
					heater = FindComponents<Heater.Water.Specification>(true).FirstOrDefault();
				}

				return heater;
			}
			set {
				var old = Heater;

				// The getter supplies the comparison value, so assigning the part already in place
				// changes nothing and raises no notification.
				if (value == old) {
					return;
				}

				// The removal and the insertion share one suppression scope, which is disposed
				// before OnPropertyChanged, so listeners see the finished list.
				using (Specification.SuppressSpecificationSet(true)) {
					SetHeater(value, old);
				}

				OnPropertyChanged(nameof(Data.Heater), value, old);				
			}
		}

		public LorsaRa.Products.Product InletPreFilter {
			get {
				var filters = FindComponents<Filter.Specification>(true).ToArray();

				// A pre-filter exists only when exactly two filters are on the inlet side, and it
				// is the first of them. With one or three filters this returns null.
				if (filters.Length == 2) {
					return filters[0];
				}

				return null;
			}
			set {
				var old = InletPreFilter;

				if (value == old) {
					return;
				}

				// SetInletFilter puts the new part directly after the damper, ahead of any
				// existing filter. For example, [damper, F] gives old null and then [damper, P,
				// F], so P becomes the first of two filters.
				using (Specification.SuppressSpecificationSet(true)) {
					SetInletFilter(value, old);
				}

				OnPropertyChanged(nameof(Data.InletPreFilter), value, old);
			}
		}

		public LorsaRa.Products.Product InletFilter {
			get {
				var filters = FindComponents<Filter.Specification>(true).ToArray();

				// With two filters the main filter is the second one, otherwise the first or null.
				// One filter F yields F here and null from InletPreFilter, and three filters yield
				// the first.
				if (filters.Length == 2) {
					return filters[1];
				}

				return filters.FirstOrDefault();
			}
			set {
				var old = InletFilter;

				if (value == old) {
					return;
				}

				using (Specification.SuppressSpecificationSet(true)) {
					// The old filter is removed first because SetSecondInletFilter inserts after
					// the first remaining filter. So [damper, P, F] becomes [damper, P] and then
					// [damper, P, Fnew].
					SetSecondInletFilter(value, old);
				}

				OnPropertyChanged(nameof(Data.InletFilter), value, old);				
			}
		}

		public LorsaRa.Products.Product ExhaustFilter {
			get {
				// False selects the side that the Exhaust-named members use, and only the first
				// filter found there is reported.
				return FindComponents<Filter.Specification>(false).FirstOrDefault();
			}
			set {
				var old = ExhaustFilter;

				if (value == old) {
					return;
				}

				using (Specification.SuppressSpecificationSet(true)) {
					SetExhaustFilter(value, old);
				}

				OnPropertyChanged(nameof(Data.ExhaustFilter), value, old);				
			}
		}


		public LorsaRa.Products.Product Cooler {
			get {
				// A water cooler takes precedence over a direct evaporator when both are present.
				var cooler = FindComponents<Cooler.Water.Specification>(true).FirstOrDefault();

				if (cooler == null) {
					cooler = FindComponents<DirectEvaporator.Specification>(true).FirstOrDefault();
				}

				return cooler;
			}
			set {
				var old = Cooler;

				if (value == old) {
					return;
				}

				using (Specification.SuppressSpecificationSet(true)) {
					SetCooler(value, old);
				}

				OnPropertyChanged(nameof(Data.Cooler), value, old);				
			}
		}

		/// <summary>
		/// The fan and damper slots are read-only lookups of the first match on each side. They
		/// change only through the component lists, for example via AddDampers and RemoveDampers.
		/// </summary>
		public LorsaRa.Products.Product InletFan {
			get {
				return FindComponents<Fan.Specification>(true).FirstOrDefault();
				
			}
		}

		public LorsaRa.Products.Product ExhaustFan {
			get {
				return FindComponents<Fan.Specification>(false).FirstOrDefault();
			}
		}

		public LorsaRa.Products.Product InletDamper {
			get {
				return FindComponents<Damper.Specification>(true).FirstOrDefault();
			}
		}

		public LorsaRa.Products.Product ExhaustDamper {
			get {
				return FindComponents<Damper.Specification>(false).FirstOrDefault();
			}
		}

		/// <summary>
		/// Hides the base property with a typed view that yields null when the base specification
		/// is of another type, a case UpdatePortRegions checks.
		/// </summary>
		public new Specification Specification {
			get => base.Specification as Specification;

			set => base.Specification = value;
		}

		public new UniversalShapeDescription ShapeDescription { get => base.ShapeDescription as UniversalShapeDescription; set => base.ShapeDescription = value; }

		public override double Width => ShapeDescription["A"];

		/// <summary>
		/// Width and depth are the A and L values unchanged, while height adds a fixed 0.15 to B.
		/// </summary>
		public override double Height => ShapeDescription["B"]+0.15;

		public override double Depth => ShapeDescription["L"];

		public override void UpdatePortRegions() {
			var ud = ShapeDescription;

			// Nothing is changed until the shape description and all four port data objects exist.
			if (ud == null || AirExhaustInputPortData == null || AirExhaustOutputPortData == null || AirInletInputPortData == null || AirInletOutputPortData == null) {
				return;
			}

			var spec = Specification;

			if (spec == null) {
				return;
			}

			IRegion region = null;

			// Sizes below 5100 (500 through 3600 in the damper table) get an ellipse from D. Sizes
			// 5100 and above get an E by D rectangle anchored at its corner.
			if (spec.UnitSize < 5100) {
				region = new Ellipse(ud["D"], GeometryWithBorderModes.D_X);
			}
			else {
				region = new Rectangle(ud["E"], ud["D"], LorsaRa.Math.LinearAlgebra.Geometry.OriginLocation.Corner, GeometryWithBorderModes.D_X);
			}

			// One region instance is assigned to all four ports, so both air sides share the same
			// opening shape.
			AirExhaustInputPortData.Region = region;
			AirExhaustOutputPortData.Region = region;
			AirInletInputPortData.Region = region;
			AirInletOutputPortData.Region = region;
		}

		public void AddDampers() {
			// The Any check makes the call repeatable: a side that already has a damper keeps it,
			// and a new damper goes to the front of the list. An unsupported unit size throws from
			// GetDamperK.
			var editable = EnsureEditableComponents(true, true);

			if (!editable.Any(p => p.Specification is G3.DuoventCompactDVTop2018.Damper.Specification)) {
				var damper = CreateDamper(Specification.UnitSize);
				editable.Insert(0, damper);
			}

			editable = EnsureEditableComponents(false, true);

			if (!editable.Any(p => p.Specification is G3.DuoventCompactDVTop2018.Damper.Specification)) {
				var damper = CreateDamper(Specification.UnitSize);
				editable.Insert(0, damper);
			}
		}

		public void RemoveDampers() {
			// Removes every damper of this specification type on both sides, not only those
			// AddDampers inserted.
			LorsaRa.Common.Collections.Helper.Remove(EnsureEditableComponents(true, true), p => p.Specification is G3.DuoventCompactDVTop2018.Damper.Specification);
			LorsaRa.Common.Collections.Helper.Remove(EnsureEditableComponents(false, true), p => p.Specification is G3.DuoventCompactDVTop2018.Damper.Specification);
		}

		#region Helpers

		/// <summary>
		/// Only D and E feed UpdatePortRegions, so changes to other shape values skip the region
		/// rebuild.
		/// </summary>
		protected override bool NeedToUpdatePortRegions(string propertyName) => propertyName == "D" || propertyName == "E";

		private void SetCooler(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue) {
			// Heater and cooler are edited in the list obtained with a second argument of false,
			// while filters and dampers use true.
			var cmps = EnsureEditableComponents(true, false);

			if (oldValue != null) {
				cmps.Remove(oldValue);
			}

			if (newValue != null) {
				// The cooler goes to the front of this list, and SetHeater then places a heater
				// right after it.
				cmps.Insert(0, newValue);
			}
		}

		private void SetInletFilter(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue) {
			var cmps = EnsureEditableComponents(true, true);

			if (oldValue != null) {
				cmps.Remove(oldValue);
			}

			if (newValue != null) {
				// If the search finds no damper and returns -1, the filter is inserted at index 0.
				var damperIndex = cmps.IndexOf(p => p.Specification is G3.DuoventCompactDVTop2018.Damper.Specification, true);

				// Insert after the damper.
				cmps.Insert(damperIndex + 1, newValue);
			}
		}

		private void SetSecondInletFilter(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue) {
			var cmps = EnsureEditableComponents(true, true);

			if (oldValue != null) {
				cmps.Remove(oldValue);
			}

			if (newValue != null) {
				// With a filter already present, the new one lands right after it and becomes the
				// second of two. Without one, it falls back to the damper position, as in
				// SetInletFilter.
				var filterIndex = cmps.IndexOf(p => p.Specification is G3.DuoventCompactDVTop2018.Filter.Specification, true);

				if (filterIndex < 0) {
					var damperIndex = cmps.IndexOf(p => p.Specification is G3.DuoventCompactDVTop2018.Damper.Specification, true);
					// Insert after the damper.
					cmps.Insert(damperIndex + 1, newValue);
				}
				else {
					// Insert after the filter.
					cmps.Insert(filterIndex + 1, newValue);
				}
				
			}
		}

		private void SetExhaustFilter(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue) {
			var cmps = EnsureEditableComponents(false, true);

			if (oldValue != null) {
				cmps.Remove(oldValue);
			}

			if (newValue != null) {
				// Same placement rule as the inlet side, applied to the list selected by false.
				var damperIndex = cmps.IndexOf(p => p.Specification is G3.DuoventCompactDVTop2018.Damper.Specification, true);

				// Insert after the damper.
				cmps.Insert(damperIndex + 1, newValue);
			}
		}

		private void SetHeater(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue) {
			var cmps = EnsureEditableComponents(true, false);

			if (oldValue != null) {
				cmps.Remove(oldValue);
			}

			if (newValue != null) {
				// The heater follows the first water cooler or direct evaporator. With no cooler
				// and a -1 result, it goes to the front.
				var coolerIndex = cmps.IndexOf(p => p.Specification is G3.DuoventCompactDVTop2018.Cooler.Water.Specification || p.Specification is G3.DuoventCompactDVTop2018.DirectEvaporator.Specification, true);

				// Insert after the cooler.
				cmps.Insert(coolerIndex + 1, newValue);
			}
		}

		private static Product CreateDamper(int unitSize) {
			// Each damper gets fresh input and output port data and a KV pressure characteristic.
			// For unit size 1500 the coefficient is 17.3 and the type is DUO-DV-IJK-1500-TOP.
			var damper = new LorsaRa.Products.Product(){
				Specification = new G3.DuoventCompactDVTop2018.Damper.Specification() {
					Data = new G3.DuoventCompactDVTop2018.Damper.Data() {
						Air = new PressureData() {
							InputPortData = new PortData(),
							OutputPortData = new PortData(),
							PressureCharacteristic = new KVPressureCharacteristic(GetDamperK(unitSize))
						}
					}
				},
				Type = new LorsaRa.Common.Collections.InvariantValue<string>("DUO-DV-IJK-" + unitSize.ToString() + "-TOP")
			};

			damper.Name = new ResourceValue<string>("Damper");

			return damper;
		}

		private static double GetDamperK(int unitSize) {
			// Only the eight listed unit sizes are supported. Any other value, such as 4000,
			// throws InvalidOperationException, which propagates out of AddDampers and
			// CreateDamper.
			switch (unitSize){
				case 500: return 103.7;
				case 1000: return 25.9;
				case 1500: return 17.3;
				case 2200: return 10.7;
				case 3600: return 6;
				case 5100: return 3.5;
				case 6000: return 2.2;
				case 7800: return 1.4;
				default: throw new System.InvalidOperationException($"Uknown unit size: {unitSize}.");
			}
		}
		#endregion
	}
}
