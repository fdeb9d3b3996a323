/*
 * Models a compact recuperator unit whose parts (heater, cooler, filters, fans, dampers) live in
 * two component lists: getters read the list chosen by omitting the boolean argument (inlet
 * members) or passing false (exhaust members). Each settable slot compares against the current
 * value, rewrites the list inside a SuppressSpecificationSet(true) scope, and raises a property
 * change afterwards. Outer dimensions and port regions come from the nested Shape, read by
 * horizontal or vertical construction. Shape holds four shape descriptions and round-trips them
 * through cloning, serialization and its Activator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;

namespace AlvoNor.Products.G3.DuoventCompact2018
{
	public class Data : LorsaRa.Products.HVAC.Units.Recuperator.Data
	{
		/// <summary>
		/// Heater and Cooler hide the base properties with "new"; the static constructor registers
		/// them against this type with their own metadata.
		/// </summary>
		public new static readonly IProperty HeaterProperty;
		public static readonly IProperty InletFilterProperty;
		public static readonly IProperty ExhaustFilterProperty;
		public new static readonly IProperty CoolerProperty;

		/// <summary>
		/// Registers the four settable slots under the settings group with localized names, and
		/// clears all three read-only flags so each stays editable.
		/// </summary>
		static Data()
		{
			IProperty p;

			p = HeaterProperty = Helper.PropertyOf<Data>("Heater", true);
			Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name[p.Metadata] = AlvoNor.Products.Properties.Resources.Heater;
			Metadata.IsReadOnlyValueAccess[p.Metadata] = false;
			Metadata.IsReadOnlyValue[p.Metadata] = false;
			Metadata.IsReadOnly[p.Metadata] = false;

			p = InletFilterProperty = Helper.PropertyOf<Data>("InletFilter", true);
			Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name[p.Metadata] = AlvoNor.Products.Properties.Resources.InletFilter;
			Metadata.IsReadOnlyValueAccess[p.Metadata] = false;
			Metadata.IsReadOnlyValue[p.Metadata] = false;
			Metadata.IsReadOnly[p.Metadata] = false;

			p = ExhaustFilterProperty = Helper.PropertyOf<Data>("ExhaustFilter", true);
			Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name[p.Metadata] = AlvoNor.Products.Properties.Resources.ExhaustFilter;
			Metadata.IsReadOnlyValueAccess[p.Metadata] = false;
			Metadata.IsReadOnlyValue[p.Metadata] = false;
			Metadata.IsReadOnly[p.Metadata] = false;

			p = CoolerProperty = Helper.PropertyOf<Data>("Cooler", true);
			Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name[p.Metadata] = AlvoNor.Products.Properties.Resources.Cooler;
			Metadata.IsReadOnlyValueAccess[p.Metadata] = false;
			Metadata.IsReadOnlyValue[p.Metadata] = false;
			Metadata.IsReadOnly[p.Metadata] = false;
		}

		public new Product Heater
		{
			get {
				// An electric heater wins over a water heater if both are in the list.
				return FindComponents<Heater.Electric.Specification>().FirstOrDefault() ??
				       FindComponents<Heater.Water.Specification>().FirstOrDefault();
			}
			set {
				Product oldValue = Heater;
				if (value == oldValue)
					return;

				// The list edit runs while specification set is suppressed; the change event fires
				// only after the scope is disposed.
				using (Specification.SuppressSpecificationSet(true))
					SetHeater(value, oldValue);

				OnPropertyChanged(HeaterProperty.Name, value, oldValue);
			}
		}

		public new Product Cooler
		{
			get {
				// A water cooler wins over a direct evaporator if both are present.
				return FindComponents<Cooler.Water.Specification>().FirstOrDefault() ??
				       FindComponents<DirectEvaporator.Specification>().FirstOrDefault();
			}
			set {
				Product oldValue = Cooler;
				if (value == oldValue)
					return;

				using (Specification.SuppressSpecificationSet(true))
					SetCooler(value, oldValue);

				OnPropertyChanged(CoolerProperty.Name, value, oldValue);
			}
		}

		public Product InletPreFilter
		{
			get {
				// A pre-filter exists only when exactly two filters are found: with one filter
				// this returns null, and with three it also returns null.
				Product[] filters = FindComponents<Filter.Specification>().ToArray();
				return filters.Length == 2 ? filters[0] : null;
			}
			set {
				Product oldValue = InletPreFilter;
				if (value == oldValue)
					return;

				// SetInletFilter places the new filter just after the damper, ahead of any
				// remaining filter, so it reads back as the first of two.
				using (Specification.SuppressSpecificationSet(true))
					SetInletFilter(value, oldValue);

				OnPropertyChanged("InletPreFilter", value, oldValue);
			}
		}

		public Product InletFilter
		{
			get {
				// With two filters the second is the main one; otherwise the first, or null when
				// none exist. Example: one filter yields it here and null from InletPreFilter.
				Product[] filters = FindComponents<Filter.Specification>().ToArray();
				return filters.Length == 2 ? filters[1] : filters.FirstOrDefault();
			}
			set {
				Product oldValue = InletFilter;
				if (value == oldValue)
					return;

				// SetSecondInletFilter puts the new filter after a filter matched by IndexOf, so
				// it reads back as the second of two.
				using (Specification.SuppressSpecificationSet(true))
					SetSecondInletFilter(value, oldValue);

				OnPropertyChanged(InletFilterProperty.Name, value, oldValue);
			}
		}

		public Product ExhaustFilter
		{
			// The exhaust side has a single filter slot, so the first filter found there is
			// returned.
			get { return FindComponents<Filter.Specification>(false).FirstOrDefault(); }
			set {
				Product oldValue = ExhaustFilter;
				if (value == oldValue)
					return;

				using (Specification.SuppressSpecificationSet(true))
					SetExhaustFilter(value, oldValue);

				OnPropertyChanged(ExhaustFilterProperty.Name, value, oldValue);
			}
		}

		public Product InletFan => FindComponents<Fan.Specification>().FirstOrDefault();

		public Product ExhaustFan => FindComponents<Fan.Specification>(false).FirstOrDefault();


		public Product InletDamper { get { return FindComponents<Damper.Specification>().FirstOrDefault(); } }
		public Product ExhaustDamper { get { return FindComponents<Damper.Specification>(false).FirstOrDefault(); } }

		public new Specification Specification
		{
			// Yields null when the base specification is not this unit's Specification type.
			get { return base.Specification as Specification; }
			set { base.Specification = value; }
		}

		public new Shape ShapeDescription
		{
			get { return base.ShapeDescription as Shape; }
			set { base.ShapeDescription = value; }
		}

		public override double Width
		{
			get {
				// Horizontal units take width from B and height from A; vertical units swap them,
				// and depth is L in both cases.
				return Specification.Construction == Construction.Horizontal
					? ShapeDescription.HorizontalShape["B"]
					: ShapeDescription.VerticalShape["A"];
			}
		}

		public override double Height
		{
			get {
				return Specification.Construction == Construction.Horizontal
					? ShapeDescription.HorizontalShape["A"]
					: ShapeDescription.VerticalShape["B"];
			}
		}

		public override double Depth
		{
			get {
				return Specification.Construction == Construction.Horizontal
					? ShapeDescription.HorizontalShape["L"]
					: ShapeDescription.VerticalShape["L"];
			}
		}

		/// <summary>
		/// Rebuilds the four port regions from the current dimensions; returns without change if
		/// the shape, the specification or any of the four port data objects is missing.
		/// </summary>
		public override void UpdatePortRegions()
		{
			Shape shape = ShapeDescription;
			if (shape == null || AirExhaustInputPortData == null || AirExhaustOutputPortData == null || AirInletInputPortData == null || AirInletOutputPortData == null)
				return;

			Specification spec = Specification;
			if (spec == null)
				return;

			Model3DFactory.GetDimensions(spec, shape, out double A, out double B, out double L, out double D, out double G, out double K, out double M, out double N, out double P, out double Q, out double R, out double S, out double T, out double U, out double V, out double W, out double Y);
			// Only the inlet and exhaust flange positions are kept; they feed the flange check
			// below.
			Model3DFactory.GetFlangePositions(spec, A, B, L, G, K, M, N, Y, out _, out _, out _, out Vector3 flangeInletPosition, out _, out _, out _, out Vector3 flangeExhaustPosition, out _, out _, out _, out _);

			
			// A non-positive D means rectangular connections, so the outlet sizes R×S and V×W may
			// be adjusted by reference against the flange positions before use.
			if (D <= 0)
			{
				Model3DFactory.CheckFlangeDimensions(flangeInletPosition, spec.Construction, spec.UnitSize, ref R, ref S);
				Model3DFactory.CheckFlangeDimensions(flangeExhaustPosition, spec.Construction, spec.UnitSize, ref V, ref W);
			}

			if (spec.IsEvo)
			{
				// Both input ports share one Ellipse(D) instance.
				IRegion collectorInletRegion =
					AirInletInputPortData.Region = new Ellipse(D);

				AirExhaustInputPortData.Region = collectorInletRegion;
				// Evo outlets are fixed 0.35 × 0.29 rectangles, overriding any adjustment made
				// above.
				V = R = 0.35;
				W = S = 0.29;
				AirInletOutputPortData.Region = new Rectangle(R, S);
				AirExhaustOutputPortData.Region = new Rectangle(V, W);
			}
			else if (D <= 0)
			{
				// Rectangular units get four rectangles: inlet in P×Q, inlet out R×S, exhaust in
				// T×U, exhaust out V×W.
				AirInletInputPortData.Region = new Rectangle(P, Q);
				AirInletOutputPortData.Region = new Rectangle(R, S);
				AirExhaustInputPortData.Region = new Rectangle(T, U);
				AirExhaustOutputPortData.Region = new Rectangle(V, W);
			}
			else
			{
				// With a positive D all four ports share one circular region instance.
				AirExhaustInputPortData.Region = AirExhaustOutputPortData.Region = AirInletInputPortData.Region = AirInletOutputPortData.Region =
					new Ellipse(D);
			}		
		}

		/// <summary>
		/// Adds one damper at the front of each list that lacks one, so repeated calls add nothing
		/// more; an unknown unit size throws from GetDamperK before anything is inserted on that
		/// side.
		/// </summary>
		public void AddDampers()
		{
			var spec = Specification;
			if (spec == null)
				return;

			var components = EnsureEditableComponents();
			if (!components.Any(p => p.Specification is Damper.Specification)) {
				var product = CreateDamper(spec.UnitSize);
				components.Insert(0, product);
			}

			components = EnsureEditableComponents(false);
			if (!components.Any(p => p.Specification is Damper.Specification)) {
				var product = CreateDamper(spec.UnitSize);
				components.Insert(0, product);
			}
		}

		/// <summary>
		/// Removes every damper component from both lists using the same local predicate.
		/// </summary>
		public void RemoveDampers()
		{
			bool Predicate(Product p) => (p.Specification is Damper.Specification);

			EnsureEditableComponents().Remove(Predicate);
			EnsureEditableComponents(false).Remove(Predicate);
		}

		/// <summary>
		/// Only changes to properties named "D" or "E" trigger a port region rebuild.
		/// </summary>
		protected override bool NeedToUpdatePortRegions(string propertyName)
		{
			return propertyName == "D" || propertyName == "E";
		}

		/// <summary>
		/// The cooler always goes to the front of the list; the old one is removed first, so a swap
		/// leaves one cooler.
		/// </summary>
		private void SetCooler(Product newValue, Product oldValue)
		{
			var components = EnsureEditableComponents(true, false);

			if (oldValue != null)
				components.Remove(oldValue);

			if (newValue != null)
				components.Insert(0, newValue);
		}

		private void SetInletFilter(Product newValue, Product oldValue)
		{
			var components = EnsureEditableComponents(true);

			if (oldValue != null)
				components.Remove(oldValue);

			if (newValue != null) {
				// If IndexOf returns -1 because no damper is present, index + 1 is 0 and the
				// filter goes to the front.
				int index = components.IndexOf(p => (p.Specification is Damper.Specification), true);
				components.Insert(index + 1, newValue);
			}
		}

		private void SetSecondInletFilter(Product newValue, Product oldValue)
		{
			var components = EnsureEditableComponents(true);

			if (oldValue != null)
				components.Remove(oldValue);

			if (newValue != null) {
				// Falls back to the damper position when no filter exists, and to the front when
				// there is neither.
				int index = components.IndexOf(p => (p.Specification is Filter.Specification), true);
				if (index < 0)
					index = components.IndexOf(p => (p.Specification is Damper.Specification), true);

				components.Insert(index + 1, newValue);
			}
		}

		private void SetExhaustFilter(Product newValue, Product oldValue)
		{
			var components = EnsureEditableComponents(false);

			if (oldValue != null)
				components.Remove(oldValue);

			if (newValue != null) {
				// Places the exhaust filter directly after the damper, or at the front if none is
				// found.
				int index = components.IndexOf(p => (p.Specification is Damper.Specification), true);
				components.Insert(index + 1, newValue);
			}
		}

		/// <summary>
		/// Uses IsNull() on both values to pick one of three cases.
		/// </summary>
		private void SetHeater(Product newValue, Product oldValue)
		{
			var components = EnsureEditableComponents(true, false);

			// Replacing keeps the heater's position; oldValue came from the Heater getter, so
			// IndexOf finds it.
			if (!oldValue.IsNull() && !newValue.IsNull())
				components[components.IndexOf(oldValue)] = newValue;
			else if (!oldValue.IsNull())
				components.Remove(oldValue);
			else if (!newValue.IsNull()) {
				// A new heater goes right after the cooler, or to the front if there is no cooler.
				int index = components.IndexOf(p => (p.Specification is Cooler.Water.Specification || p.Specification is DirectEvaporator.Specification), true);
				components.Insert(index + 1, newValue);
			}
		}

		private static Product CreateDamper(int unitSize)
		{
			// Builds a damper whose pressure drop uses a KV characteristic sized by unit size.
			// Example: 1200 gives K = 45 and type "DUO-DV-IJK-1200".
			var product = new Product {
				Specification = new Damper.Specification {
					Data = new Damper.Data {
						Air = new PressureData {
							InputPortData = new LorsaRa.Products.Specifications.PortData(),
							OutputPortData = new LorsaRa.Products.Specifications.PortData(),
							PressureCharacteristic = new KVPressureCharacteristic(GetDamperK(unitSize))
						}
					}
				},
				Type = new InvariantValue<string>("DUO-DV-IJK-" + unitSize)
			};
			// Name is a resource value keyed "Damper" rather than a fixed string.
			product.Name = new ResourceValue<string>("Damper");
			return product;
		}

		/// <summary>
		/// Maps each of the ten supported unit sizes to a damper K; larger units get smaller K. Any
		/// other size throws InvalidOperationException.
		/// </summary>
		private static double GetDamperK(int unitSize)
		{
			switch (unitSize) {
				case 500: return 320;
				case 800: return 125;
				case 1200: return 45;
				case 1800: return 20;
				case 3000: return 7.2;
				case 4200: return 3.7;
				case 5100: return 2.5;
				case 6000: return 1.8;
				case 6900: return 1.5;
				case 7800: return 1.2;
			}

			throw new InvalidOperationException($"Uknown unit size: {unitSize}.");
		}

		public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
		{
			/// <summary>
			/// Returns a new Data and reads nothing from data.
			/// </summary>
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}

		/// <summary>
		/// Holds four shape descriptions used by Data: horizontal and vertical outlines, a
		/// horizontal variant under the roof, and a manipulation space.
		/// </summary>
		public class Shape : ShapeDescription
		{
			public static readonly IProperty ManipulationSpaceProperty;
			public static readonly IProperty HorizontalShapeProperty;
			public static readonly IProperty HorizontalShapeUnderTheRoofProperty;
			public static readonly IProperty VerticalShapeProperty;

			private UniversalShapeDescription _horizontalShapeUnderTheRoof;
			private UniversalShapeDescription _manipulationSpace;
			private UniversalShapeDescription _horizontalShape;
			private UniversalShapeDescription _verticalShape;

			static Shape()
			{
				// Each property gets a fixed, untranslated display name.
				ManipulationSpaceProperty = Helper.PropertyOf<Shape>("ManipulationSpace", false, false, "Manipulation space".Invariant());
				HorizontalShapeProperty = Helper.PropertyOf<Shape>("HorizontalShape", false, false, "Horizontal shape".Invariant());
				HorizontalShapeUnderTheRoofProperty = Helper.PropertyOf<Shape>("HorizontalShapeUnderTheRoof", false, false, "Horizontal shape under the roof".Invariant());
				VerticalShapeProperty = Helper.PropertyOf<Shape>("VerticalShape", false, false, "Vertical shape".Invariant());
			}

			public Shape(UniversalShapeDescription horizontalShape, UniversalShapeDescription horizontalShapeUnderTheRoof, UniversalShapeDescription verticalShape, UniversalShapeDescription manipulationSpace)
				: base(null)
			{
				HorizontalShape = horizontalShape;
				HorizontalShapeUnderTheRoof = horizontalShapeUnderTheRoof;
				VerticalShape = verticalShape;
				ManipulationSpace = manipulationSpace;
			}

			public UniversalShapeDescription ManipulationSpace
			{
				get { return _manipulationSpace; }
				// Change is detected by reference, so assigning an equal but distinct instance
				// still counts as a change.
				set { SetValue(ManipulationSpaceProperty.Name, !ReferenceEquals(_manipulationSpace, value), value, ref _manipulationSpace); }
			}

			public UniversalShapeDescription HorizontalShape
			{
				get { return _horizontalShape; }
				set { SetValue(HorizontalShapeProperty.Name, !ReferenceEquals(_horizontalShape, value), value, ref _horizontalShape); }
			}

			public UniversalShapeDescription HorizontalShapeUnderTheRoof
			{
				get { return _horizontalShapeUnderTheRoof; }
				set { SetValue(HorizontalShapeUnderTheRoofProperty.Name, !ReferenceEquals(_horizontalShapeUnderTheRoof, value), value, ref _horizontalShapeUnderTheRoof); }
			}

			public UniversalShapeDescription VerticalShape
			{
				get { return _verticalShape; }
				set { SetValue(VerticalShapeProperty.Name, !ReferenceEquals(_verticalShape, value), value, ref _verticalShape); }
			}

			public override IEnumerable<IProperty> AvailableProperties
			{
				get {
					yield return ManipulationSpaceProperty;
					yield return HorizontalShapeProperty;
					yield return HorizontalShapeUnderTheRoofProperty;
					yield return VerticalShapeProperty;
				}
			}

			/// <summary>
			/// Deep-copies each description with the same context, keeps nulls as null, and writes
			/// the fields directly, bypassing the setters.
			/// </summary>
			protected override object DoClone(object context)
			{
				var clone = base.DoClone(context) as Shape;

				clone._horizontalShapeUnderTheRoof = _horizontalShapeUnderTheRoof?.CloneWithContext(context);
				clone._manipulationSpace = _manipulationSpace?.CloneWithContext(context);
				clone._horizontalShape = _horizontalShape?.CloneWithContext(context);
				clone._verticalShape = _verticalShape?.CloneWithContext(context);

				return clone;
			}

			public override void Serialize(ISerializationData data)
			{
				base.Serialize(data);

				// The keys match the names the Activator reads back.
				data.Add(ManipulationSpace, "ManipulationSpace");
				data.Add(HorizontalShape, "HorizontalShape");
				data.Add(HorizontalShapeUnderTheRoof, "HorizontalShapeUnderTheRoof");
				data.Add(VerticalShape, "VerticalShape");
			}

			public class Activator : ShapeDescription.Activator
			{
				public override object CreateObject(IDeserializationData data)
				{
					// The constructor takes horizontal, under-roof, vertical, then manipulation
					// space, which differs from the serialization order; any missing entry becomes
					// null.
					return new Shape(
						data.GetPropertyValue("HorizontalShape", default(UniversalShapeDescription)),
						data.GetPropertyValue("HorizontalShapeUnderTheRoof", default(UniversalShapeDescription)),
						data.GetPropertyValue("VerticalShape", default(UniversalShapeDescription)),
						data.GetPropertyValue("ManipulationSpace", default(UniversalShapeDescription)));
				}
			}
		}
	}
}
