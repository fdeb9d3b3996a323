/*
 * Describes a recuperator unit whose optional parts (heater, cooler, inlet pre-filter and filter,
 * exhaust filter, dampers) are held as products inside the unit's component lists. Each part's
 * getter finds it by specification type through FindComponents. Each setter removes the old
 * product and inserts the new one at a position fixed by an anchor already in the same list:
 * filters after a damper, a heater after a cooler, a cooler at the front. Because of those
 * anchors, AddDampers must run before an inlet or exhaust filter is set, and a cooler must be
 * present before a heater is set, or the anchor lookup made with throwOnNotFound: true fails.
 * Outer dimensions and port regions come from named entries of the universal shape description.
 * Four static component properties for these parts are registered when the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using AlvoNor.Products.G3.DuoventCompactRVTOP.Cooler.Water;
using AlvoNor.Products.G3.DuoventCompactRVTOP.DirectEvaporator;
using AlvoNor.Products.G3.DuoventCompactRVTOP.Filter;
using AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Electric;
using AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Water;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using AlvoNor.Products.Properties;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using PortData = LorsaRa.Products.Specifications.PortData;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP
{
	public class Data : LorsaRa.Products.HVAC.Units.Recuperator.Data
	{
		public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Data();
			}
		}

		/// <summary>
		/// Component property descriptors built once in the static constructor through
		/// CreateComponentProperty, so each sits in the settings group and is marked editable.
		/// </summary>
		public static readonly IProperty HeaterProperty;

        public static readonly IProperty InletFilterProperty;

        public static readonly IProperty ExhaustFilterProperty;

        public static readonly IProperty CoolerProperty;

        /// <summary>
        /// Looks for an electric heater first and falls back to a water heater, so if both were
        /// present only the electric one is returned.
        /// </summary>
        public Product Heater
		{
			get
			{
				Product heaterProduct = this.FindComponents<AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Electric.Specification>().FirstOrDefault();
				if (heaterProduct == null)
				{
					heaterProduct = this.FindComponents<AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Water.Specification>().FirstOrDefault();
				}
				return heaterProduct;
			}
			set
			{
				// Assigning the product that is already current does nothing; otherwise the list
				// edit runs inside the SuppressSpecificationSet scope, and OnPropertyChanged
				// reports the new and old values only after that scope is disposed. The other
				// setters below follow the same pattern.
				Product oldValue = Heater;
				if (value == oldValue)
				{
					return;
				}
				using (Specification.SuppressSpecificationSet(suppress: true))
				{
					SetHeater(value, oldValue);
				}
				OnPropertyChanged("Heater", value, oldValue);
			}
		}

		/// <summary>
		/// Reports a pre-filter only when exactly two filter products are found; with one or three
		/// it returns null, so the positions SetInletFilter and SetSecondInletFilter give the
		/// filters decide which one counts as the pre-filter.
		/// </summary>
		public Product InletPreFilter
		{
			get
			{
				Product[] filters = this.FindComponents<Filter.Specification>().ToArray();
				if (filters.Length == 2)
				{
					return filters[0];
				}
				return null;
			}
			set
			{
				Product oldValue = InletPreFilter;
				if (value == oldValue)
				{
					return;
				}
				using (Specification.SuppressSpecificationSet(suppress: true))
				{
					SetInletFilter(value, oldValue);
				}
				OnPropertyChanged("InletPreFilter", value, oldValue);
			}
		}

		/// <summary>
		/// With two filters found this is the second one; with any other count it is the first
		/// found, or null when there is none, so a single filter is reported here and not as
		/// InletPreFilter.
		/// </summary>
		public Product InletFilter
		{
			get
			{
				Product[] filters = this.FindComponents<Filter.Specification>().ToArray();
				if (filters.Length == 2)
				{
					return filters[1];
				}
				return filters.FirstOrDefault();
			}
			set
			{
				Product oldValue = InletFilter;
				if (value == oldValue)
				{
					return;
				}
				using (Specification.SuppressSpecificationSet(suppress: true))
				{
					SetSecondInletFilter(value, oldValue);
				}
				OnPropertyChanged("InletFilter", value, oldValue);
			}
		}

		/// <summary>
		/// Searches with air: false, the same flag ExhaustFan and ExhaustDamper use.
		/// </summary>
		public Product ExhaustFilter
		{
			get
			{
				return this.FindComponents<Filter.Specification>(air: (false)).FirstOrDefault();
			}
			set
			{
				Product oldValue = ExhaustFilter;
				if (value == oldValue)
				{
					return;
				}
				using (Specification.SuppressSpecificationSet(suppress: true))
				{
					SetExhaustFilter(value, oldValue);
				}
				OnPropertyChanged("ExhaustFilter", value, oldValue);
			}
		}

		/// <summary>
		/// Prefers a water cooler and falls back to a direct evaporator; SetHeater depends on one
		/// of these two types being present.
		/// </summary>
		public Product Cooler
		{
			get
			{
				Product coolerProduct = this.FindComponents<AlvoNor.Products.G3.DuoventCompactRVTOP.Cooler.Water.Specification>().FirstOrDefault();
				if (coolerProduct == null)
				{
					coolerProduct = this.FindComponents<AlvoNor.Products.G3.DuoventCompactRVTOP.DirectEvaporator.Specification>().FirstOrDefault();
				}
				return coolerProduct;
			}
			set
			{
				Product oldValue = Cooler;
				if (value == oldValue)
				{
					return;
				}
				using (Specification.SuppressSpecificationSet(suppress: true))
				{
					SetCooler(value, oldValue);
				}
				OnPropertyChanged("Cooler", value, oldValue);
			}
		}

        /// <summary>
        /// Fans and dampers have getters only here; dampers are added and removed through
        /// AddDampers and RemoveDampers.
        /// </summary>
        public Product InletFan
        {
            get
            {
                return this.FindComponents<AlvoNor.Products.G3.DuoventCompactRVTOP.Fan.Specification>().FirstOrDefault();
            }
        }

        public Product ExhaustFan
        {
            get
            {
                return this.FindComponents<AlvoNor.Products.G3.DuoventCompactRVTOP.Fan.Specification>(air: (false)).FirstOrDefault();
            }
        }

        public Product InletDamper
        {
            get
            {
                return this.FindComponents<AlvoNor.Products.G3.DuoventCompactRVTOP.Damper.Specification>().FirstOrDefault();
            }
        }

        public Product ExhaustDamper
        {
            get
            {
                return this.FindComponents<AlvoNor.Products.G3.DuoventCompactRVTOP.Damper.Specification>(air: (false)).FirstOrDefault();
            }
        }

        /// <summary>
        /// The as cast yields null when the base holds a specification of another type, and
        /// UpdatePortRegions and Depth check for that null.
        /// </summary>
        public new Specification Specification
		{
			get
			{
				return base.Specification as Specification;
			}
			set
			{
				base.Specification = value;
			}
		}

		public new UniversalShapeDescription ShapeDescription
		{
			get 
			{
				return base.ShapeDescription as UniversalShapeDescription;
			}
			set
			{
				base.ShapeDescription = value;
			}
		}

		/// <summary>
		/// Outer width is the shape's A entry plus a fixed 0.051, so A = 1.2 gives 1.251; Height
		/// adds 0.15 to B in the same way.
		/// </summary>
		public override double Width
		{
			get
			{
				return ShapeDescription["A"] + 0.051;
			}
		}

		public override double Height
		{
			get
			{
				return ShapeDescription["B"] + 0.15;
			}
		}

		public override double Depth
		{
			get
			{
				// The depth flag is true only when a specification exists and it has air mixing or
				// circulation.
				bool updateSchema = Specification != null && (Helper.HasAirMixing(Specification) || Helper.HasCirculation(Specification));
				return Model3DFactory.GetDepth(ShapeDescription, updateSchema);
			}
		}

		/// <summary>
		/// All four air ports get one shared rectangle built from the shape's D and E entries.
		/// Nothing changes if the shape, any of the four port data objects or the specification is
		/// missing.
		/// </summary>
		public override void UpdatePortRegions()
		{
			var shape = ShapeDescription;
			if (shape == null || AirExhaustInputPortData == null || AirExhaustOutputPortData == null || AirInletInputPortData == null || AirInletOutputPortData == null)
			{
				return;
			}

			Specification specification = Specification;
			if (specification == null)
			{
				return;
			}
			Rectangle region = new Rectangle(shape["D"], shape["E"]);
			AirInletInputPortData.Region = region;
			AirInletOutputPortData.Region = region;
			AirExhaustInputPortData.Region = region;
			AirExhaustOutputPortData.Region = region;
		}

		/// <summary>
		/// Puts a damper at index 0 of the airInlet: true, air: true list, and another at index 0
		/// of an airInlet: false list, using air: false when the specification has circulation and
		/// air: true otherwise. A list that already holds a damper is left alone, so repeated calls
		/// add nothing more. The filter setters need these dampers as anchors.
		/// </summary>
		public void AddDampers()
		{
			Specification spec = Specification;
			// With no specification the size stays 0, and GetDamperK throws for 0 as soon as a
			// damper has to be created.
			int unitSize = 0;
			if (spec != null)
			{
				unitSize = spec.UnitSize;
			}
			IList<Product> components = EnsureEditableComponents(airInlet: true, air: true);

			var damper = components.Any((Product p) => p.Specification is Damper.Specification);
			if (!damper)
			{
				components.Insert(0, CreateDamper(unitSize));
			}

			var heatRecovery = Helper.HasCirculation(spec);
			if (heatRecovery)
			{
				components = EnsureEditableComponents(airInlet: false, air: false);
			}
			else
			{
				components = EnsureEditableComponents(airInlet: false, air: true);
			}

			damper = components.Any((Product p) => p.Specification is Damper.Specification);
			if (!damper)
			{
				components.Insert(0, CreateDamper(unitSize));
			}
		}

		/// <summary>
		/// Removes dampers from all three lists AddDampers can fill, so it works whichever
		/// circulation setting was in force when they were added.
		/// </summary>
		public void RemoveDampers()
		{
			EnsureEditableComponents(airInlet: true, air: true).Remove((Product p) => p.Specification is Damper.Specification);
			EnsureEditableComponents(airInlet: false, air: true).Remove((Product p) => p.Specification is Damper.Specification);
			EnsureEditableComponents(airInlet: false, air: false).Remove((Product p) => p.Specification is Damper.Specification);
		}

		/// <summary>
		/// Only D and E feed UpdatePortRegions, so only changes to those two shape entries require
		/// the regions to be rebuilt.
		/// </summary>
		protected override bool NeedToUpdatePortRegions(string propertyName)
		{
			return (propertyName == "D" || propertyName == "E");
		}

		/// <summary>
		/// The cooler always goes to the front of the airInlet: true, air: false list, which is
		/// where SetHeater looks for its anchor.
		/// </summary>
		private void SetCooler(Product newValue, Product oldValue)
		{
			IList<Product> items = EnsureEditableComponents(airInlet: true, air: false);
			if (oldValue != null)
			{
				items.Remove(oldValue);
			}
			if (newValue != null)
			{
				items.Insert(0, newValue);
			}
		}

		/// <summary>
		/// The pre-filter goes right after the damper: with [Damper, Filter] present, the new
		/// product is inserted at index 1, ahead of the existing filter.
		/// </summary>
		private void SetInletFilter(Product newValue, Product oldValue)
		{
			IList<Product> components = EnsureEditableComponents(airInlet: true, air: true);
			if (oldValue != null)
			{
				components.Remove(oldValue);
			}

			if (newValue != null)
			{
				int pos = components.IndexOf((Product p) => p.Specification is Damper.Specification, throwOnNotFound: true);
				components.Insert(pos + 1, newValue);
			}
		}

		/// <summary>
		/// Trace: with [Damper, PreFilter] the filter lookup gives 1 and the new filter goes to
		/// index 2; with only [Damper] it gives a negative index, the damper's index 0 is used
		/// instead, and the new filter goes to 1. The old value is removed before the lookup, so it
		/// never serves as the anchor.
		/// </summary>
		private void SetSecondInletFilter(Product newValue, Product oldValue)
		{
			IList<Product> components = EnsureEditableComponents(airInlet: true, air: true);
			if (oldValue != null)
			{
				components.Remove(oldValue);
			}

			if (newValue != null)
			{
				// The second filter goes right after the first filter found. When there is none,
				// the lookup returns a negative index and the damper fallback below is used.
				int pos = components.IndexOf((Product p) => p.Specification is Filter.Specification, throwOnNotFound: false);

				if (pos < 0)
				{
					pos = components.IndexOf((Product p) => p.Specification is Damper.Specification, throwOnNotFound: true);
				}
				
				components.Insert(pos + 1, newValue);
			}
		}

		/// <summary>
		/// The exhaust filter is placed just after the damper in the airInlet: false, air: true
		/// list.
		/// </summary>
		private void SetExhaustFilter(Product newValue, Product oldValue)
		{
			IList<Product> components = EnsureEditableComponents(airInlet: false, air: true);
			if (oldValue != null)
			{
				components.Remove(oldValue);
			}

			if (newValue != null)
			{
				int pos = components.IndexOf((Product p) => p.Specification is Damper.Specification, throwOnNotFound: true);
				components.Insert(++pos, newValue);
			}
		}

		/// <summary>
		/// The heater goes directly after the water cooler or direct evaporator in the same list
		/// SetCooler fills, so [Cooler] becomes [Cooler, Heater]; with no cooler in that list there
		/// is no anchor.
		/// </summary>
		private void SetHeater(Product newValue, Product oldValue)
		{
			IList<Product> items = EnsureEditableComponents(airInlet: true, air: false);
			if (oldValue != null)
			{
				items.Remove(oldValue);
			}
			if (newValue != null)
			{
				int pos = items.IndexOf((Product p) => p.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Cooler.Water.Specification || p.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.DirectEvaporator.Specification, throwOnNotFound: true);
				items.Insert(++pos, newValue);
			}
		}

		/// <summary>
		/// Builds a standalone damper product whose pressure drop uses a KV characteristic with the
		/// K value for the given size; for size 1800 the type is DUO-RV-TOP-IJK-1800 and K is 20.
		/// </summary>
		private static Product CreateDamper(int unitSize)
		{
			var product = new Product()
			{
				Specification = new Damper.Specification()
				{
					Data = new Damper.Data()
					{
						Air = new PressureData()
						{
							InputPortData = new PortData(),
							OutputPortData = new PortData(),
							PressureCharacteristic = new KVPressureCharacteristic(GetDamperK(unitSize)),
						},
					},
				},
				Type = new InvariantValue<string>("DUO-RV-TOP-IJK-" + unitSize.ToString()),
			};

			product.Name = new ResourceValue<string>("Damper");
			return product;
		}

		/// <summary>
		/// Maps each of the five supported unit sizes to a damper K; any other size, including 0,
		/// throws InvalidOperationException.
		/// </summary>
		private static double GetDamperK(int unitSize)
		{
			switch (unitSize)
			{
				case 800:
					return 132.2;
				case 1800:
					return 20;
				case 3000:
					return 7.2;
				case 4200:
					return 3.7;
				case 6000:
					return 2.1;
				default:
					throw new InvalidOperationException($"Uknown unit size: {unitSize}.");
			}
		}

		static Data()
		{
			HeaterProperty = CreateComponentProperty("Heater", AlvoNor.Products.Properties.Resources.Heater);
			InletFilterProperty = CreateComponentProperty("InletFilter", AlvoNor.Products.Properties.Resources.InletFilter);
			ExhaustFilterProperty = CreateComponentProperty("ExhaustFilter", AlvoNor.Products.Properties.Resources.ExhaustFilter);
			CoolerProperty = CreateComponentProperty("Cooler", AlvoNor.Products.Properties.Resources.Cooler);
		}

		/// <summary>
		/// Registers a settable property of Data with the given display name under the settings
		/// group and clears all three read-only flags.
		/// </summary>
		private static IProperty CreateComponentProperty(string propertyName, string displayName)
		{
			IProperty property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(propertyName, true, false);
			LorsaRa.Common.Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			LorsaRa.Common.Metadata.Name[property.Metadata] = displayName;
			LorsaRa.Common.Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
			LorsaRa.Common.Metadata.IsReadOnlyValue[property.Metadata] = false;
			LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = false;
			return property;
		}
	}
}
