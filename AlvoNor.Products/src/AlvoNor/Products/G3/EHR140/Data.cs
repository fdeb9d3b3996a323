/*
 * Holds a unit's fixed dimensions, its filter components and a cached controller product that is
 * appended to its product content. The static constructor registers four property definitions in
 * the settings group. Setting the inlet filter swaps the inlet component and puts a clone of it on
 * the exhaust side, with specification updates suppressed while both edits run, then raises one
 * change event. The controller is built lazily and cached; changing UseRemoteControler or cloning
 * clears the cache so the next read rebuilds it.
 */
using AlvoNor.Service.Common;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Properties;
using LorsaRa.Modelling;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.EHR140
{
	public class Data : ResidentialUnitSpecificationData
	{
		public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
		{
			/// <summary>
			/// The deserialization data is not read here; a new empty Data is returned.
			/// </summary>
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Data();
			}
		}

		public static readonly IProperty HeaterProperty;
		public static readonly IProperty InletFilterProperty;
		public static readonly IProperty ExhaustFilterProperty;
		public static readonly IProperty UseRemoteControlerProperty;

		private bool _useRemoteControler;
		private Product _controler;

		static Data()
		{
			// Each block looks up a property definition by member name and then writes its display
			// group, name and read-only flags.
			IProperty def = HeaterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(Heater));
			var md = def.Metadata;
			Metadata.Group[md] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name[md] = Products.Properties.Resources.Heater;
			Metadata.IsReadOnlyValueAccess[md] = false;
			Metadata.IsReadOnlyValue[md] = false;
			Metadata.IsReadOnly[md] = false;

			def = InletFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(InletFilter));
			md = def.Metadata;
			Metadata.Group[md] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name[md] = Products.Properties.Resources.InletFilter;
			Metadata.IsReadOnlyValueAccess[md] = false;
			Metadata.IsReadOnlyValue[md] = false;
			Metadata.IsReadOnly[md] = false;

			def = ExhaustFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(ExhaustFilter));
			md = def.Metadata;
			Metadata.Group[md] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name[md] = Products.Properties.Resources.ExhaustFilter;
			// Only IsReadOnly is set here, matching ExhaustFilter having a getter and no setter.
			Metadata.IsReadOnly[md] = true;

			def = UseRemoteControlerProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(UseRemoteControler));
			md = def.Metadata;
			Metadata.Group[md] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name[md] = Products.Properties.Resources.G3_EHR_RemoteControler_Name;
			Metadata.IsReadOnlyValueAccess[md] = false;
			Metadata.IsReadOnlyValue[md] = true;
			Metadata.IsReadOnly[md] = false;
		}

		public Product InletFilter
		{
			// Returns the first inlet-side filter component, or null when there is none.
			get => FindComponents<Filter.Specification>(true).FirstOrDefault();
			set
			{
				var filter = InletFilter;
				// An unchanged value returns early, so the components are not edited and no event
				// is raised.
				if (value == filter)
					return;
				using (Specification.SuppressSpecificationSet(true))
				{
					SetInletFilter(value, filter);
					// The exhaust side receives a clone, not the same instance; a null value
					// clears both filters.
					SetOutletFilter(value?.Clone(), ExhaustFilter);
				}
				// Raised only after the suppression scope has been disposed.
				OnPropertyChanged(nameof(InletFilter), value, filter);
			}
		}

		public Product ExhaustFilter
		{
			get => FindComponents<Filter.Specification>(false).FirstOrDefault();
		}

		public new Specification Specification
		{
			get => base.Specification as Specification;
			set => base.Specification = value;
		}

		public override double Width => 0.28;
		public override double Height => 0.786;
		public override double Depth => 0.597;

		public override IEnumerable<Product> ProductContent
		{
			// Controler never returns null, so the content always ends with a controller product.
			get => LorsaRa.Common.Collections.Helper.Concat(base.ProductContent, Controler);
		}

		public bool UseRemoteControler
		{
			get => _useRemoteControler;
			set => SetValue(nameof(UseRemoteControler), _useRemoteControler != value, value, ref _useRemoteControler);
		}

		public override void UpdatePortRegions()
		{
			// One ellipse instance is shared by all four port regions.
			var region = new Ellipse(0.122, GeometryWithBorderModes.None);
			AirExhaustInputPortData.Region = region;
			AirExhaustOutputPortData.Region = region;
			AirInletInputPortData.Region = region;
			AirInletOutputPortData.Region = region;
		}

		protected override bool NeedToUpdatePortRegions(string propertyName)
		{
			// With false, no property change triggers a port region refresh through this check.
			return false;
		}

		protected override object DoClone(object context)
		{
			var data = base.DoClone(context) as Data;
			// Drops the copied cache so the clone builds its own controller on first access.
			data._controler = null;
			return data;
		}

		protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
		{
			base.DoOnPropertyChanged(propertyName, newValue, oldValue);
			if (propertyName == nameof(UseRemoteControler))
				_controler = null;
		}

		private Product Controler
		{
			get
			{
				if (_controler == null)
				{
					_controler = new Product();
					if (UseRemoteControler)
					{
						_controler.Specification = new RemoteControler.Specification();
						_controler.Name = new ResourceValue<string>("G3_EHR_RemoteControler_Name");
					}
					else
					{
						_controler.Specification = new WiredControler.Specification();
						// Only the wired variant gets a type and a price list key; the remote
						// variant gets just a name.
						_controler.Type = LorsaRa.Common.Collections.Helper.Invariant("SA 1-3V");
						Helper.SetPriceListKey(_controler, "SA 1-3V");
						_controler.Name = new ResourceValue<string>("G3_EHR_WiredControler_Name");
					}
				}
				return _controler;
			}
		}

		private void SetInletFilter(Product newValue, Product oldValue)
		{
			// The old filter is removed and the new one inserted at index 0, so the getter's
			// FirstOrDefault returns it.
			var components = EnsureEditableComponents(true, true);
			if (oldValue != null)
				components.Remove(oldValue);
			if (newValue != null)
				components.Insert(0, newValue);
		}

		private void SetOutletFilter(Product newValue, Product oldValue)
		{
			var components = EnsureEditableComponents(false, true);
			if (oldValue != null)
				components.Remove(oldValue);
			if (newValue != null)
				components.Insert(0, newValue);
		}
	}
}
