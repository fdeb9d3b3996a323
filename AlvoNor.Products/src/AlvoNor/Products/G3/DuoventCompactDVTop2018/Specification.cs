/*
 * Describes one vertical heat-recovery unit configuration for a given integer unit size, and
 * controls how the configurator shows its settings, filters compatible components, names the unit
 * and weighs it. The static constructor registers the property descriptors with their display
 * metadata and fills static lookup tables: a weight table keyed by size and heater/cooler mix, and
 * two sets of accepted heater/cooler orderings. When the product is applied, SetToOwner repairs
 * the actuator and flange choices, runs the base logic, swaps heater and cooler if their order
 * fails those sets, writes filter content lists and sets the weight. UpdateComponentConnections
 * rebuilds the type string and price list key through CreateTypeOrPriceListKey, which also caches
 * the regulator key that IsValidRegulator compares against. One lazily built generator, shared by
 * all instances, supplies the regulator variants for the eight sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.Properties;
using DIGIREG = AlvoNor.Products.G9.DIGIREG;
using Universal = AlvoNor.Products.G9.Universal;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018
{
	public partial class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, IVariantGeneratorSource, IProductGeneratorSource,
		ISpecificationWithConstruction, ISpecificationWithCameraViews, ISpecificationWithSiphon, ISpecificationWithValidDirectEvaporatorCircuitCounts
	{
		/// <summary>
		/// Property descriptors shared by every instance, assigned once in the static constructor
		/// and returned from SettingsProperties so the configurator can address them through the
		/// owning product's specification.
		/// </summary>
		public static readonly IProperty FlangeConfigurationProperty;
		public static readonly IProperty HeaterProperty;
		public static readonly IProperty InletFilterProperty;
		public static readonly IProperty ExhaustFilterProperty;
		public static readonly IProperty CoolerProperty;

		/// <summary>
		/// Cached regulator-matching key, in the heater-then-cooler form CreateTypeOrPriceListKey
		/// builds with usedForRegulatorSelection set. UpdateTypeAndPriceListKey refreshes it, and
		/// IsValidRegulator fills it lazily if it is still null.
		/// </summary>
		string _regulationConditionType;

		/// <summary>
		/// Backing field for FlangeConfiguration. It starts at the enum's default value, and
		/// SetToOwner replaces it with the first valid configuration when the current one is not
		/// allowed for the unit size.
		/// </summary>
		TypeOfFlangeConfiguration _flangeConfiguration;

		static Specification()
		{
			SubProperty flangeConfProperty;
			// The flange descriptor is a sub-property of Product.SpecificationProperty, so it
			// resolves from the product to this specification and then to the member named by the
			// string, which must match the FlangeConfiguration property name.
			FlangeConfigurationProperty = flangeConfProperty = Helper.SubProperty(Product.SpecificationProperty, Helper.PropertyOf<Specification>("FlangeConfiguration", true, false, new ResourceValue<string>("FlangeConfiguration")));

			Metadata.Group[flangeConfProperty.Metadata] = Resources.Group_Construction;
			Metadata.IsReadOnlyValueAccess[flangeConfProperty.Metadata] = false;
			Metadata.IsReadOnlyValue[flangeConfProperty.Metadata] = true;
			Metadata.IsReadOnly[flangeConfProperty.Metadata] = false;
			// The local flangeConfProperty is reused as a scratch variable for the inlet and
			// exhaust filter descriptors. Each following block of metadata assignments applies to
			// whichever descriptor was assigned last, so moving a line across these assignments
			// would tag the wrong property.
			InletFilterProperty = flangeConfProperty = Helper.SubProperty(Helper.SubProperty(Product.SpecificationProperty, Specification.DataProperty),
				AlvoNor.Products.G3.DuoventCompactDVTop2018.Data.InletFilterProperty);
			Metadata.IsReadOnlyValueAccess[flangeConfProperty.Metadata] = false;
			Metadata.IsReadOnlyValue[flangeConfProperty.Metadata] = true;
			Metadata.IsReadOnly[flangeConfProperty.Metadata] = false;
			Metadata.Group[flangeConfProperty.Metadata] = Resources.Inlet;
			Metadata.Name[flangeConfProperty.Metadata] = Resources.Filter;
			// The exhaust filter gets the same four metadata flags as the inlet filter, but its
			// group is the outlet resource, which places it on the other side of the unit in the
			// settings grouping.
			ExhaustFilterProperty = flangeConfProperty = Helper.SubProperty(Product.SpecificationProperty,
				Helper.SubProperty(Specification.DataProperty, Data.ExhaustFilterProperty));
			Metadata.IsReadOnlyValueAccess[flangeConfProperty.Metadata] = false;
			Metadata.IsReadOnlyValue[flangeConfProperty.Metadata] = true;
			Metadata.IsReadOnly[flangeConfProperty.Metadata] = false;
			Metadata.Group[flangeConfProperty.Metadata] = Resources.Outlet;
			Metadata.Name[flangeConfProperty.Metadata] = Resources.Filter;
			// Heater and cooler descriptors both reach into the unit's Data object, and both are
			// grouped with the inlet settings.
			HeaterProperty = Helper.SubProperty(Product.SpecificationProperty,
					Helper.SubProperty(Specification.DataProperty, AlvoNor.Products.G3.DuoventCompactDVTop2018.Data.HeaterProperty));
			CoolerProperty = Helper.SubProperty(Product.SpecificationProperty,
					Helper.SubProperty(Specification.DataProperty, AlvoNor.Products.G3.DuoventCompactDVTop2018.Data.CoolerProperty));
			Metadata.Group[HeaterProperty.Metadata] = Resources.Inlet;
			Metadata.Group[CoolerProperty.Metadata] = Resources.Inlet;

			// The bypass flag is made read-only only for this specification type, through the
			// typeof argument, without changing the shared descriptor for other unit types.
			Metadata.IsReadOnly.SetValue(HasBypassProperty.Metadata, true, typeof(Specification));


			// These static readonly fields are declared in the Fields region at the end of the
			// class. They can only be assigned here in the static constructor, and each gets a
			// display group right after creation.
			UsePrefilterProperty = Helper.SubProperty(Product.SpecificationProperty,
				Helper.PropertyOf<Specification>("UsePreFilter", true, false, new ResourceValue<string>("UsePreFilterG4")));
			Metadata.Group[UsePrefilterProperty.Metadata] = Resources.Inlet;
			HasOutletDamperProperty = Helper.SubProperty(Product.SpecificationProperty,
				Helper.PropertyOf<Specification>("HasInletDamper", true, false, new ResourceValue<string>("Damper")));
			Metadata.Group[HasOutletDamperProperty.Metadata] = Resources.Outlet;
			HasInletDamperProperty = Helper.SubProperty(Product.SpecificationProperty,
				Helper.PropertyOf<Specification>("HasOutletDamper", true, false, new ResourceValue<string>("Damper")));
			Metadata.Group[HasInletDamperProperty.Metadata] = Resources.Inlet;

			// The fan voltage descriptor is created without a display-name resource, and its name
			// is then set separately through Metadata.Name.
			Use400VFanFor1500UnitProperty = Helper.SubProperty(Product.SpecificationProperty, Helper.PropertyOf<Specification>("Use400VFanFor1500Unit", true, false));

			Metadata.Name.SetValue(Use400VFanFor1500UnitProperty.Metadata, new ResourceValue<string>("FanVoltage"));

			Metadata.Group[Use400VFanFor1500UnitProperty.Metadata] = Resources.Inlet;
			// Must run during static initialization, because SetToOwner reads the two ordering
			// sets on every application and would fail on null sets.
			InitValidConfigurations();

			// The weight table has 24 entries, three heater/cooler categories for each of the
			// eight sizes, and every key uses vertical construction, floor design and false.
			// SetToOwner builds its key with the same fixed values, so lookups differ only by size
			// and category. For example, size 1500 with both heater and cooler maps to 202, before
			// the regulator weight is added.
			_weightProvider = new WeightProvider();

			_weightProvider.SetWeight(new WeightKey(500, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 120);
			_weightProvider.SetWeight(new WeightKey(500, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 122);
			_weightProvider.SetWeight(new WeightKey(500, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 125);

			_weightProvider.SetWeight(new WeightKey(1000, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 165);
			_weightProvider.SetWeight(new WeightKey(1000, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 169);
			_weightProvider.SetWeight(new WeightKey(1000, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 173);

			_weightProvider.SetWeight(new WeightKey(1500, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 179);
			_weightProvider.SetWeight(new WeightKey(1500, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 189);
			_weightProvider.SetWeight(new WeightKey(1500, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 202);

			// The same pattern continues for the larger sizes: each size gets one row per
			// heater/cooler category, and the weight rises with each added component.
			_weightProvider.SetWeight(new WeightKey(2200, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 297);
			_weightProvider.SetWeight(new WeightKey(2200, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 305);
			_weightProvider.SetWeight(new WeightKey(2200, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 315);

			_weightProvider.SetWeight(new WeightKey(3600, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 336);
			_weightProvider.SetWeight(new WeightKey(3600, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 347);
			_weightProvider.SetWeight(new WeightKey(3600, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 360);

			_weightProvider.SetWeight(new WeightKey(5100, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 512);
			_weightProvider.SetWeight(new WeightKey(5100, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 525);
			_weightProvider.SetWeight(new WeightKey(5100, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 540);

			_weightProvider.SetWeight(new WeightKey(6000, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 567);
			_weightProvider.SetWeight(new WeightKey(6000, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 583);
			_weightProvider.SetWeight(new WeightKey(6000, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 600);

			_weightProvider.SetWeight(new WeightKey(7800, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 693);
			_weightProvider.SetWeight(new WeightKey(7800, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 708);
			_weightProvider.SetWeight(new WeightKey(7800, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 728);

		}

        /// <summary>
        /// Fills the accepted heater/cooler orderings that SetToOwner matches with string.Contains
        /// against the unit's type string. In the small set the cooler code comes first. In the big
        /// set the heater code comes first, except that reversible evaporator codes come first in
        /// both sets. An entry ending in a space matches only when another token follows it in the
        /// type string.
        /// </summary>
        private static void InitValidConfigurations()
        {
            // Example for size 1000 with a direct evaporator placed before an electric heater: the
            // type string contains "1000 DX DI " followed by more suffixes, so the "DX DI " entry
            // matches and no swap happens.
            _smallVerticalConfiguration = new HashSet<string>();
            _smallVerticalConfiguration.Add("DX DI ");
            _smallVerticalConfiguration.Add("DX DCA ");
            _smallVerticalConfiguration.Add("DX DCB ");
            _smallVerticalConfiguration.Add("DXr DI ");
            _smallVerticalConfiguration.Add("DXr DCA ");
            _smallVerticalConfiguration.Add("DXr DCB ");
            _smallVerticalConfiguration.Add("DCC DI");
            _smallVerticalConfiguration.Add("DCC DCA");
            _smallVerticalConfiguration.Add("DCC DCB");

            // Example for size 2200 with an electric heater before a water cooler: the type string
            // contains " DI DCC " and matches "DI DCC ". If the cooler came first, the string
            // would contain "DCC DI", nothing here would match, and SetToOwner would swap the two
            // components.
            _bigVerticalConfiguration = new HashSet<string>();
            _bigVerticalConfiguration.Add("DI DX ");
            _bigVerticalConfiguration.Add("DCA DX ");
            _bigVerticalConfiguration.Add("DCB DX ");
            _bigVerticalConfiguration.Add("DXr DI ");
            _bigVerticalConfiguration.Add("DXr DCA ");
            _bigVerticalConfiguration.Add("DXr DCB ");
            _bigVerticalConfiguration.Add("DI DCC ");
            _bigVerticalConfiguration.Add("DCA DCC ");
            _bigVerticalConfiguration.Add("DCB DCC ");
        }

        /// <summary>
        /// Writes the size straight into the backing field instead of going through the UnitSize
        /// setter, so no change notification is raised during construction. Every size-dependent
        /// rule in this class reads the value set here.
        /// </summary>
        public Specification(int unitSize)
		{
			_unitSize = unitSize;
		}

		#region Product_Overrides

		/// <summary>
		/// Returns the same localized display name for every unit size.
		/// </summary>
		public override string Name
		{
			get
			{
				return Resources.DuoventCompactDVTOP_SpecificationName2018;
			}
		}

		/// <summary>
		/// Yields the editable properties in display order. Some entries depend on the current
		/// state (size, unit design, evaporator presence, regulator), so the list can change after
		/// the configuration is edited and is rebuilt on every enumeration.
		/// </summary>
		public override IEnumerable<IProperty> SettingsProperties
		{
			get
			{
				yield return HeaterProperty;
				yield return CoolerProperty;
				yield return InletFilterProperty;


				// The pre-filter option appears only for sizes of 5100 and above. Among the sizes
				// listed in this class, that means 5100, 6000 and 7800.
				if (UnitSize >= 5100)
				{
					yield return UsePrefilterProperty;
				}
				yield return ExhaustFilterProperty;

				foreach (var property in base.SettingsProperties)
				{
					// The roof property from the base list is dropped, which matches IsValidRoof
					// rejecting every roof.
					if (property == RoofProperty)
						continue;

					yield return property;
				}
				yield return FlangeConfigurationProperty;
				yield return Helper.SubProperty(Product.SpecificationProperty, Helper.FilterAccessProperty.Property);

				// The dismountable option is offered only for the normal unit design.
				// DoOnPropertyChanged also resets it to false when the design changes away from
				// normal.
				if (Helper.Value<UnitDesign>(this, Helper.UnitDesignProperty) == UnitDesign.Normal)
				{
					yield return Helper.SubProperty(Product.SpecificationProperty, Helper.IsDismountableProperty.Property);
				}

				yield return Helper.SubProperty(Product.SpecificationProperty, Helper.HasAirMixingProperty.Property);
				yield return Helper.SubProperty(Product.SpecificationProperty, Helper.HasCirculationProperty.Property);
				yield return Helper.SubProperty(Product.SpecificationProperty, Helper.UnitDesignProperty.Property);

				yield return HasInletDamperProperty;
				yield return HasOutletDamperProperty;
				yield return HasBypassProperty;
				// The reversible flag is only meaningful once a direct evaporator is present in
				// Data, so it is hidden otherwise.
				if (Data?.DirectEvaporator != null)
				{
					yield return DirectEvaporatorIsReversibleProperty.Instance;
				}

				// Each regulator setting is wrapped under RegulatorProperty, so its path resolves
				// from this specification through the regulator product to the regulator's own
				// specification.
				if (Regulator?.Specification != null)
				{
					IProperty regulatorProperty = RegulatorProperty;

					foreach (IProperty property in Regulator.Specification.SettingsProperties)
					{
						yield return Helper.SubProperty(regulatorProperty, property);
					}
				}
				// The fan voltage switch is listed only for size 1500, because its setter throws
				// InvalidOperationException for every other size.
				if (UnitSize == 1500)
				{
					yield return Use400VFanFor1500UnitProperty;
				}
			}
		}

		/// <summary>
		/// Narrows the base Data to this unit's Data type. The `as` cast yields null when the base
		/// holds nothing or another type, and members here that dereference Data without a check
		/// would then throw.
		/// </summary>
		public new Data Data
		{
			get
			{
				return base.Data as Data;
			}

			set
			{
				base.Data = value;
			}
		}

		#endregion

		#region Conditions

		/// <summary>
		/// Accepts a product that satisfies either the electric-heater or the water-heater
		/// condition.
		/// </summary>
		public IConditionGroup<Product> HeaterCondition
		{
			get
			{
				return new ConditionGroup<Product>(ElectricHeaterCondition, WaterHeaterCondition)
				{
					Operation = LogicalMultaryOperators.Or,
				};
			}
		}

		/// <summary>
		/// Requires an electric heater whose input power is the single value assigned to this size.
		/// For example, size 3600 gives 13500, and sizes 5100 and 6000 share 22500. A size missing
		/// from the switch leaves the value at 0.
		/// </summary>
		public IConditionGroup<Product> ElectricHeaterCondition
		{
			get
			{
				ConditionGroup<Product> group = new ConditionGroup<Product>(LogicalMultaryOperators.And)
				{
					Operation = LogicalMultaryOperators.And
				};

				double value = 0;
				switch (UnitSize)
				{
					case 500:
						value = 2000;
						break;
					case 1000:
						value = 4000;
						break;
					case 1500:
						value = 4500;
						break;
					case 2200:
						value = 9000;
						break;
					case 3600:
						value = 13500;
						break;
					case 5100:
						value = 22500;
						break;
					case 6000:
						value = 22500;
						break;
					case 7800:
						value = 30000;
						break;
				}

				// The type check and the power check are combined with And, so an electric heater
				// of the right type but another power rating is rejected.
				group.Children.Add(new ProductSpecificationCondition(typeof(Heater.Electric.Specification)));

				// The power value is read through the heater in Data and the Owner product, and
				// compared against a containment holding only the value selected above.
				group.Children.Add(new PropertyCondition<double>(Helper.InputPowerProperty.Property, Data.Heater, Owner, new ContainmentCondition<double>(new EnumerableContainment<double>(value))));
				return group;
			}
		}

		/// <summary>
		/// Accepts a water heater whose unit type text, from Helper.UnitType, equals this size
		/// written as a plain integer. For example, size 2200 needs exactly "2200". A null or empty
		/// unit type is rejected before the comparison.
		/// </summary>
		public ICondition<Product> WaterHeaterCondition
		{
			get
			{
				return new PredicateCondition<Product>(delegate (Product p)
				{
					if (!(p.Specification is Heater.Water.Specification))
					{
						return false;
					}
					string unitType = Helper.UnitType(p);
					if (string.IsNullOrEmpty(unitType))
					{
						return false;
					}
					return UnitSize.ToString().Equals(unitType);
				});
			}
		}


		/// <summary>
		/// Accepts a direct evaporator whose current type string contains the size with a space on
		/// each side. For example, size 500 looks for " 500 ", so a type containing " 1500 " does
		/// not match. A type that ends with the size and has no trailing space is rejected.
		/// </summary>
		public ICondition<Product> DirectEvaporatorCondition
		{
			get
			{
				return new PredicateCondition<Product>(delegate (Product p)
				{
					if (!(p.Specification is DirectEvaporator.Specification))
					{
						return false;
					}
					string cur = p.Type?.Current;
					if (cur == null)
					{
						return false;
					}
					if (!cur.Contains(" " + UnitSize.ToString() + " "))
					{
						return false;
					}
					return true;
				});
			}
		}

		/// <summary>
		/// Builds the condition from Owner.Type.Current, so it needs an owner with a type.
		/// Otherwise the property getter throws instead of returning a condition.
		/// </summary>
		public ICondition<Product> InletFilterCondition
		{
			get
			{
				return new ComponentUnitTypeCondition(typeof(AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification), Owner.Type.Current);
			}
		}

		/// <summary>
		/// Requires both the component unit-type match and the predicate below: the product must be
		/// this unit's filter type, its unit type must equal the size text, and its filtration
		/// class must be G4 or M5.
		/// </summary>
		public ICondition<Product> ExhaustFilterCondition
		{
			get
			{
				ConditionGroup<Product> condition = new ConditionGroup<Product>(LogicalMultaryOperators.And);
				condition.Children.Add(new ComponentUnitTypeCondition(typeof(AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification), Owner.Type.Current));
				condition.Children.Add(new PredicateCondition<Product>(delegate (Product p)
				{
					AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification filterSpec = p.Specification as AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification;

					if (TypeHelper.IsNull(filterSpec))
					{
						return false;
					}
					if (Helper.UnitType(p) != UnitSize.ToString())
					{
						return false;
					}
					return filterSpec.FiltrationClass == FiltrationClasses.G4 || filterSpec.FiltrationClass == FiltrationClasses.M5;
				}));

				return condition;
			}
		}

		/// <summary>
		/// Accepts a water cooler whose unit type text equals this size exactly. For example, size
		/// 7800 needs "7800". Null or empty unit types are rejected.
		/// </summary>
		public ICondition<Product> WaterCoolerCondition
        {
            get
            {
                return new PredicateCondition<Product>(delegate (Product p)
                {
                    if (!(p.Specification is Cooler.Water.Specification))
                    {
                        return false;
                    }
                    string unitType = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(unitType))
                    {
                        return false;
                    }
                    return UnitSize.ToString().Equals(unitType);
                });
            }
        }

        /// <summary>
        /// Gets the condition for at least one cooler which has to be selected.
        /// </summary>
        public IConditionGroup<Product> CoolerCondition
		{
			get
			{
				// The object initializer runs after the constructor, so the Or set here replaces
				// the And passed to the constructor. A product then needs to satisfy only one of
				// the two cooler conditions.
				ConditionGroup<Product> group = new ConditionGroup<Product>(LogicalMultaryOperators.And) { Operation = LogicalMultaryOperators.Or };

				group.Children.Add(WaterCoolerCondition);
				group.Children.Add(DirectEvaporatorCondition);

				return group;
			}
		}
		#endregion

		/// <summary>
		/// Setting the current value again returns early without a notification. A real change goes
		/// through SetValue under the name "FlangeConfiguration", which IsSetRequired lists as a
		/// property that forces the specification to be re-applied.
		/// </summary>
		public TypeOfFlangeConfiguration FlangeConfiguration
		{
			get
			{
				return _flangeConfiguration;
			}

			set
			{
				if (_flangeConfiguration == value)
				{
					return;
				}
				SetValue("FlangeConfiguration", value, ref _flangeConfiguration);
			}
		}

		/// <summary>
		/// Sizes below 1500 allow only P and L. Every other size allows all enum values, which
		/// Enum.GetValues returns sorted by underlying value. SetToOwner falls back to the first
		/// entry, so a size 1000 unit with any other flange becomes P.
		/// </summary>
		public IEnumerable<TypeOfFlangeConfiguration> ValidFlangeConfigurations
		{
			get
			{
				if(UnitSize < 1500)
				{
					return new TypeOfFlangeConfiguration[] { TypeOfFlangeConfiguration.P, TypeOfFlangeConfiguration.L };
				}
				return Enum.GetValues(typeof(TypeOfFlangeConfiguration)).OfType<TypeOfFlangeConfiguration>();
			}
		}

		public IEnumerable<UnitDesign> AvailableUnitDesigns
		{
			get { return Enum.GetValues(typeof(UnitDesign)).OfType<UnitDesign>(); }
		}

		/// <summary>
		/// Every size-dependent branch reads this field: conditions, settings, siphons, actuators,
		/// weights, filter content and the type string.
		/// </summary>
		private int _unitSize;
		public int UnitSize
		{
			get { return _unitSize; }
			// The private setter passes the result of the inequality test to SetValue together
			// with the new value. The only assignment shown in this class is the direct field
			// write in the constructor.
			private set
			{
				SetValue("UnitSize", _unitSize != value, value, ref _unitSize);
			}
		}

		/// <summary>
		/// Fixed to vertical. The weight key, the flange info key and the single entry in
		/// ValidConstructions all depend on this.
		/// </summary>
		public Construction Construction
		{
			get { return Construction.Vertical; }
		}

		public IEnumerable<Construction> ValidConstructions
		{
			get
			{
				yield return Construction.Vertical;
			}
		}

		/// <summary>
		/// Has no backing field: the value is true exactly when Data holds an inlet pre-filter. A
		/// null Data also reads as false.
		/// </summary>
		public bool UsePreFilter
		{
			get
			{
				return this.Data?.InletPreFilter != null;
			}

			set
			{
				// Compares with the derived current value, so setting the same state is a no-op.
				// On a change, the callback passed to SetValue either queries a pre-filter matched
				// to the owner's type or clears it. The callback dereferences Data and Owner.Type,
				// so both must be set at that point.
				var wasSet = UsePreFilter;
				if (wasSet == value)
				{
					return;
				}
				SetValue("UsePreFilter", value, wasSet, usePreFilter =>
				{
					if (usePreFilter)
					{
						Data.InletPreFilter = Helper.QueryPrefilterG4(new ComponentUnitTypeCondition(typeof(AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification), Owner.Type.Current));
					}
					else
                    {
						Data.InletPreFilter = null;
					}
				});
			}
		}

		/// <summary>
		/// Backing field for both damper properties. HasOutletDamper reads and writes this same
		/// field, so the two properties always report the same value. Serialize stores it under
		/// "HasDamper".
		/// </summary>
		bool _hasInletDamper;
		public bool HasInletDamper
		{
			get
			{
				return _hasInletDamper;
			}

			set
			{
				if (value == _hasInletDamper)
				{
					return;
				}

				// The write happens inside the SuppressSpecificationSet scope. DoOnPropertyChanged
				// reacts to this property name by adding or removing the dampers in Data.
				using (SuppressSpecificationSet())
				{
					SetValue("HasInletDamper", value, ref _hasInletDamper, false);
				}
			}
		}

		/// <summary>
		/// Shares _hasInletDamper with HasInletDamper and differs only in the property name passed
		/// to SetValue.
		/// </summary>
		public bool HasOutletDamper
		{
			get
			{
				return _hasInletDamper;
			}

			set
			{
				if (value == _hasInletDamper)
				{
					return;
				}

				using (SuppressSpecificationSet())
				{
					SetValue("HasOutletDamper", value, ref _hasInletDamper, false);
				}
			}
		}

		/// <summary>
		/// Has no backing field: the getter returns true only when the inlet fan's current type
		/// equals the 400 V fan type string that the setter writes. A missing Data, fan or type
		/// reads as false.
		/// </summary>
		public bool Use400VFanFor1500Unit
		{
			get
			{
				string cur = this.Data?.InletFan?.Type?.Current;
				if (cur == "K3G250")
				{
					return true;
				}
				return false;
			}
			set
			{
				// Size 1500 is the only size that supports this switch. Other sizes throw, and
				// SettingsProperties does not list the property for them.
				if (UnitSize != 1500)
				{
					throw new InvalidOperationException("This property is supported only for size 1500.");
				}

				// Before both fans exist, the request is ignored. Because the value is derived
				// from the inlet fan, it is not remembered for later.
				if (this.Data?.InletFan == null || this.Data?.ExhaustFan == null)
				{
					//Nothing yet
					return;
				}

				if (Use400VFanFor1500Unit == value)
				{
					return;
				}

				// Both fans are switched together. The 400 V type gets rated currents of 0.81
				// (inlet) and 0.69 (exhaust), while the 230 V type in the else branch gets 2.4 and
				// 2.1. IsValidRegulator compares the inlet fan voltage set here against the
				// regulator's control unit.
				if (value)
				{
					Data.InletFan.Type = Helper.Invariant("K3G250");
					Helper.SetRatedVoltage(Data.InletFan, 400);
					Helper.SetRatedCurrent(Data.InletFan, 0.81);

					Data.ExhaustFan.Type = Helper.Invariant("K3G250");
					Helper.SetRatedVoltage(Data.ExhaustFan, 400);
					Helper.SetRatedCurrent(Data.ExhaustFan, 0.69);
				}
				else
				{
					Data.InletFan.Type = Helper.Invariant("RH25C");
					Helper.SetRatedVoltage(Data.InletFan, 230);
					Helper.SetRatedCurrent(Data.InletFan, 2.4);

					Data.ExhaustFan.Type = Helper.Invariant("RH25C");
					Helper.SetRatedVoltage(Data.ExhaustFan, 230);
					Helper.SetRatedCurrent(Data.ExhaustFan, 2.1);
				}

				// The change is raised by hand with the previous value taken as the opposite of
				// the new one, which holds because equal values returned earlier. IsSetRequired
				// lists this name, so the specification is applied again.
				OnPropertyChanged("Use400VFanFor1500Unit", value, !value);
			}
		}

		/// <summary>
		/// The four camera views are fixed for this vertical unit. Floor plan and manipulation
		/// space both use the top view.
		/// </summary>
		public CameraView DelineationView
		{
			get
			{
				return CameraView.FrontView;
			}
		}

		public CameraView ElevationView
		{
			get
			{
				return CameraView.LeftView;
			}
		}

		public CameraView FloorPlanView
		{
			get
			{
				return CameraView.TopView;
			}
		}

		public CameraView ManipulationSpaceView
		{
			get
			{
				return CameraView.TopView;
			}
		}

		/// <summary>
		/// Each tag array selects which dimension groups are drawn in the matching view.
		/// Delineation shows bounding box, water exhaust, water and air port description groups,
		/// while elevation shows only the bounding box.
		/// </summary>
		public string[] DelineationViewDimensionTags
		{
			get
			{
				return new string[]
				{
							Helper.BoundingBoxGroup,
							Helper.WaterExhaustPortsGroup,
							Helper.WaterPortsGroup,
							Helper.AirPortsDescriptionGroup,
				};
			}
		}

		public string[] ElevationViewDimensionTags
		{
			get
			{
				return new string[]
				{
					Helper.BoundingBoxGroup
				};
			}
		}

		/// <summary>
		/// The floor plan tags leave out the bounding box and use the air port group together with
		/// the water exhaust and air port description groups.
		/// </summary>
		public string[] FloorPlanViewDimensionTags
		{
			get
			{
				return new string[]
				{
					Helper.AirPortsGroup,
					Helper.WaterExhaustPortsGroup,
					Helper.AirPortsDescriptionGroup,
				};
			}
		}

		/// <summary>
		/// Siphon needs depend on size and on whether Data holds a cooler. Size 3600 and below need
		/// one siphon of the second listed type, plus one of the first type when a cooler is
		/// present. Larger sizes use only the first type, one without a cooler and two with one.
		/// Data must not be null here.
		/// </summary>
		public Tuple<string, int>[] RequiredSiphons
		{
			get
			{
				if (UnitSize <= 3600)
				{
					if (Data.Cooler == null)
					{
						return new Tuple<string, int>[] { Tuple.Create("SF-P 400 PR", 1) };
					}
					return new Tuple<string, int>[] { Tuple.Create("SF-P 300", 1), Tuple.Create("SF-P 400 PR", 1) };
				}
				else
				{
					if (Data.Cooler == null)
					{
						return new Tuple<string, int>[] { Tuple.Create("SF-P 300", 1) };
					}
					return new Tuple<string, int>[] { Tuple.Create("SF-P 300", 2) };
				}
			}
		}

		/// <summary>
		/// Sizes up to 1200 allow only one evaporator circuit, which among the listed sizes covers
		/// 500 and 1000. From 1500 up, one to four circuits are allowed.
		/// </summary>
		public int[] ValidDirectEvaporatorCircuitCounts
		{
			get
			{
				if (UnitSize <= 1200)
				{
					return new int[] { 1 };
				}
				return new int[] { 1, 2, 3, 4 };
			}
		}

		/// <summary>
		/// Accepts any Universal regulator outright. A DIGIREG regulator must match this unit's
		/// regulator key, specification type and inlet fan voltage. Every other regulator type is
		/// rejected.
		/// </summary>
		public override bool IsValidRegulator(ISpecificationBase specification)
		{
			if(specification is Universal.Specification)
            {
				return true;
            }
			DIGIREG.Specification digiregSpec = specification as DIGIREG.Specification;
			if (digiregSpec == null)
			{
				return false;
			}
			Product product = Owner;
			if (product == null || product.Type == null)
			{
				//Not set already but we do not know the type
				return true;
			}
			// The regulator product must report a non-empty unit type string, or the regulator is
			// rejected.
			string type = Helper.DigiregUnitType(digiregSpec.Owner);
			if (string.IsNullOrEmpty(type))
			{
				return false;
			}

			if (_regulationConditionType == null)
			{
				//Should be set already
				_regulationConditionType = CreateTypeOrPriceListKey(false, true);
			}

			if (_regulationConditionType == null)
			{
				return false;
			}

			// Both checks must pass: the regulator's type string must equal the cached key, and
			// the regulator must be bound to this exact specification class by full name. Example:
			// size 1000 with an electric heater and a reversible evaporator gives the key prefix +
			// " 1000 DI DX", the same form as the names in the generator data.
			if (!(string.Equals(_regulationConditionType, type) && digiregSpec.UnitSpecificationType == GetType().FullName))
			{
				return false;
			}

			//Check fan voltages
			if (digiregSpec.Data?.ControlUnit == null || Data?.InletFan == null)
			{
				return false;
			}

			// Compares the two voltages with exact equality, so switching a size 1500 unit between
			// 230 V and 400 V fans changes which regulator variants pass.
			double controlUnitVoltage = digiregSpec.Data.ControlUnit.Value<double>(Helper.InletFanVoltageProperty);
			double unitSpecFanVoltage = Data.InletFan.RatedVoltage();

			return (controlUnitVoltage == unitSpecFanVoltage);
		}

		/// <summary>
		/// Updates the type and the price list key.
		/// </summary>
		public void UpdateTypeAndPriceListKey()
		{
			// Without an owner there is nowhere to write the type or price key, so nothing is
			// updated, including the cached regulator key.
			Product product = Owner;

			if (product == null)
			{
				return;
			}

			// Builds three strings in turn: the regulator key cached for IsValidRegulator, the
			// full type string with type set to true, and the price list key with both flags
			// false. The last two can differ only where Helper.AddWaterHeaterTypeSufix receives
			// the type flag.
			_regulationConditionType = CreateTypeOrPriceListKey(false, true);
			product.Type = Helper.Invariant(CreateTypeOrPriceListKey(true, false));
			Helper.SetPriceListKey(product, CreateTypeOrPriceListKey(false, false));

		}

		/// <summary>
		/// After the base activation, the port regions in Data are recomputed. This requires Data
		/// to be of this unit's Data type and not null.
		/// </summary>
		public override void OnActivated(IReader reader)
		{
			base.OnActivated(reader);
			Data.UpdatePortRegions();
		}

		/// <summary>
		/// Only a DIGIREG regulator accepts a bypass actuator, and the accepted actuator type
		/// depends on size. Sizes below 1800 (500, 1000, 1500) take the first type, sizes below
		/// 6900 (2200 to 6000) the second, and larger sizes (7800) the third.
		/// </summary>
		public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
		{
			if (TypeHelper.IsNull(Regulator))
			{
				return false;
			}

			if (Regulator.Specification is DIGIREG.Specification)
			{
				int unitSize = UnitSize;
				if (unitSize < 1800)
				{
					return string.Equals(specification.Owner.Type.CurrentOrDefault(), "CM24-SR");
				}
				if (unitSize < 6900)
				{
					return string.Equals(specification.Owner.Type.CurrentOrDefault(), "LM24A-SR");
				}
				return string.Equals(specification.Owner.Type.CurrentOrDefault(), "NM24A-SR");
			}

			return false;
		}

		/// <summary>
		/// Adds the flange configuration, unit size and shared damper flag to the base data. The
		/// key names are the written format, so renaming one changes what gets stored.
		/// </summary>
		public override void Serialize(ISerializationData data)
		{
			base.Serialize(data);
			data.AddValueType(_flangeConfiguration, "FlangeConfiguration");
			data.AddValueType(UnitSize, "UnitSize");
			data.AddValueType(_hasInletDamper, "HasDamper");
		}

		/// <summary>
		/// Every roof is rejected, which matches RoofProperty being dropped from
		/// SettingsProperties.
		/// </summary>
		public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
		{
			return false;
		}

		/// <summary>
		/// Finds the first heater (water or electric) and the first cooler (water cooler or direct
		/// evaporator) in the editable component list. It swaps them in place only when both are
		/// found, and does nothing when either is missing.
		/// </summary>
		public void SwapHeaterAndCooler()
		{
			IList<Product> components = Data.EnsureEditableComponents();
			int heaterIndex = components.IndexOf(p => p.Specification is Heater.Water.Specification || p.Specification is Heater.Electric.Specification, true);
			int coolerIndex = components.IndexOf(p => p.Specification is Cooler.Water.Specification || p.Specification is DirectEvaporator.Specification, true);

			if (heaterIndex >= 0 && coolerIndex >= 0)
			{
				using (SuppressSpecificationSet())
				{
					components.Swap(heaterIndex, coolerIndex);
				}
			}
		}

		/// <summary>
		/// Builds an image key from the construction letter and the enum name. For example,
		/// horizontal with P gives "Flange_PH.PNG", and vertical or any other construction with L
		/// gives "Flange_LV.PNG".
		/// </summary>
		public static string CreateFlangeConfigurationInfoKey(Construction construction, TypeOfFlangeConfiguration flangeConfiguration)
		{
			if (construction == Construction.Horizontal)
			{
				return string.Format("Flange_{0}H.PNG", flangeConfiguration);
			}
			return string.Format("Flange_{0}V.PNG", flangeConfiguration);
		}

		#region IProductGeneratorSource

		/// <summary>
		/// The generator is created with the first data source it receives and cached in a static
		/// field. Later calls add the same generator instance again, and their dataSource argument
		/// is not used.
		/// </summary>
		void IProductGeneratorSource.CreateGenerators(IDataSource dataSource, List<IProductGenerator> generators)
		{

			if (_digiregGenerator == null)
			{
				_digiregGenerator = new DIGIREG.Generator(dataSource);

				_digiregGenerator.Variants.Add(CreateDigiregGeneratorData500());
				_digiregGenerator.Variants.Add(CreateDigiregGeneratorData1000());
				_digiregGenerator.Variants.Add(CreateDigiregGeneratorData1500());
				_digiregGenerator.Variants.Add(CreateDigiregGeneratorData2200());
				_digiregGenerator.Variants.Add(CreateDigiregGeneratorData3600());
				_digiregGenerator.Variants.Add(CreateDigiregGeneratorData5100());
				_digiregGenerator.Variants.Add(CreateDigiregGeneratorData6000());
				_digiregGenerator.Variants.Add(CreateDigiregGeneratorData7800());
			}

			generators.Add(_digiregGenerator);
		}

		/// <summary>
		/// Each entry pairs a regulator variant name with positional component type arguments. The
		/// names use the same form as the regulator key from CreateTypeOrPriceListKey, so
		/// IsValidRegulator can match them. Entries named with DI fill the fifth argument, and
		/// entries named DC fill the fifteenth and eighteenth arguments instead of passing null.
		/// </summary>
		private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData500()
		{
			yield return DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact DVTOP 500", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500",
                "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
                "TF24", "CM24", null,
                Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 500 DI", "M1-E2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"TF24", "CM24", null,
				Helper.RevolutionControl.VAV, null);

            yield return DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact DVTOP 500 DI DCC", "M1-E2", "EC Motor", "EC Motor",
                "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
                "TF24", "CM24", null,
                Helper.RevolutionControl.VAV, null);

            yield return DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact DVTOP 500 DI DX", "M1-E2", "EC Motor", "EC Motor",
                "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
                "TF24", "CM24", null,
                Helper.RevolutionControl.VAV, null);

            yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 500 DC", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"TF24", "CM24", "ESU C40-V0.6 B",
                Helper.RevolutionControl.VAV, null);

            yield return DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact DVTOP 500 DC DCC", "M1-Vx", "EC Motor", "EC Motor", null,
                "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
                "TF24", "CM24", "ESU C40-V0.6 B",
                Helper.RevolutionControl.VAV, null);

            yield return DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact DVTOP 500 DC DX", "M1-Vx", "EC Motor", "EC Motor", null,
                "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
                "TF24", "CM24", "ESU C40-V0.6 B",
                Helper.RevolutionControl.VAV, null);

            yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 500 DCC", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"TF24", "CM24", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 500 DX", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"TF24", "CM24", "ESU C40-V0.6 B",
				Helper.RevolutionControl.VAV, null);
		}

		/// <summary>
		/// Size 1000 follows the same layout as 500, with its own second argument for DI entries
		/// and its own last type string for DC entries.
		/// </summary>
		private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData1000()
		{
			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1000", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"TF24", "CM24", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1000 DI", "M1-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"TF24", "CM24", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1000 DI DCC", "M1-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"TF24", "CM24", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1000 DI DX", "M1-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"TF24", "CM24", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1000 DC", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"TF24", "CM24", "ESU C40-V1.0 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1000 DC DCC", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"TF24", "CM24", "ESU C40-V1.0 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1000 DCC", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"TF24", "CM24", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1000 DX", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"TF24", "CM24", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1000 DC DX", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"TF24", "CM24", "ESU C40-V1.0 B",
				Helper.RevolutionControl.VAV, null);
		}

		/// <summary>
		/// From size 1500 up, the two type strings just before the last type argument differ from
		/// sizes 500 and 1000. At size 1500, each name appears twice with a different second
		/// argument, and the DI1 names appear for the first time.
		/// </summary>
		private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData1500()
		{
			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);


			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DI1", "M1-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DI1", "M3-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DI1 DX", "M1-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DI1 DX", "M3-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DI1 DCC", "M1-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DI1 DCC", "M3-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DI", "M1-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DI", "M3-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DI DX", "M1-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DI DX", "M3-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DI DCC", "M1-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DI DCC", "M3-E8-2", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V1.0 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DC", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V1.0 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V1.0 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DC DCC", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V1.0 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DCC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DCC", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DX", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DX", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DC DX", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V1.6 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 1500 DC DX", "M1-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V1.6 B",
				Helper.RevolutionControl.VAV, null);
		}

		/// <summary>
		/// Size 2200 lists each name once. The DI, DI1 and their DX and DCC combinations all share
		/// one second argument.
		/// </summary>
		private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData2200()
		{
			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 2200", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 2200 DI1", "M3-E15", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 2200 DI1 DX", "M3-E15", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 2200 DI1 DCC", "M3-E15", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 2200 DI", "M3-E15", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 2200 DI DX", "M3-E15", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 2200 DI DCC", "M3-E15", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 2200 DC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V1.0 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 2200 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V1.0 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 2200 DCC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 2200 DX", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 2200 DC DX", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V1.6 B",
				Helper.RevolutionControl.VAV, null);
		}

		/// <summary>
		/// At size 3600 the DI1 entries use a different second argument from the DI entries, unlike
		/// size 2200.
		/// </summary>
		private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData3600()
		{
			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 3600", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 3600 DI1", "M3-E24", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 3600 DI1 DCC", "M3-E24", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 3600 DI1 DX", "M3-E24", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 3600 DI", "M3-E15", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 3600 DI DCC", "M3-E15", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 3600 DI DX", "M3-E15", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 3600 DC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V1.0 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 3600 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V1.0 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 3600 DCC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 3600 DX", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 3600 DC DX", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V1.6 B",
				Helper.RevolutionControl.VAV, null);
		}

		/// <summary>
		/// Sizes 5100 and 6000 use the same second arguments for DI1 and DI and the same last type
		/// string for DC entries.
		/// </summary>
		private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData5100()
		{
			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 5100", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 5100 DI1", "M3-E72", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 5100 DI1 DCC", "M3-E72", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 5100 DI1 DX", "M3-E72", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 5100 DI", "M3-E24", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 5100 DI DCC", "M3-E24", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 5100 DI DX", "M3-E24", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 5100 DC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V6.3 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 5100 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V6.3 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 5100 DCC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 5100 DX", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 5100 DC DX", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V6.3 B",
				Helper.RevolutionControl.VAV, null);
		}

		private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData6000()
		{
			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 6000", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 6000 DI1", "M3-E72", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 6000 DI1 DCC", "M3-E72", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 6000 DI1 DX", "M3-E72", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 6000 DI", "M3-E24", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 6000 DI DCC", "M3-E24", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 6000 DI DX", "M3-E24", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 6000 DC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V6.3 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 6000 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V6.3 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 6000 DCC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 6000 DX", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 6000 DC DX", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V6.3 B",
				Helper.RevolutionControl.VAV, null);
		}

		/// <summary>
		/// Size 7800 follows the 6000 layout but uses its own second argument for the DI entries.
		/// </summary>
		private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData7800()
		{
			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 7800", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 7800 DI1", "M3-E72", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 7800 DI1 DCC", "M3-E72", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 7800 DI1 DX", "M3-E72", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 7800 DI", "M3-E36", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 7800 DI DCC", "M3-E36", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 7800 DI DX", "M3-E36", "EC Motor", "EC Motor",
				"DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 7800 DC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V6.3 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 7800 DCC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 7800 DX", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null,
				"LF24", "LM24A", null,
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 7800 DC DX", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V6.3 B",
				Helper.RevolutionControl.VAV, null);

			yield return DIGIREG.Generator.CreateData<Specification>(
				"Duovent Compact DVTOP 7800 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null,
				"DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
				"TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3",
				"LF24", "LM24A", "ESU C40-V6.3 B",
				Helper.RevolutionControl.VAV, null);
		}
		#endregion

		/// <summary>
		/// Supplies the 3D appearance factory bound to this specification instance.
		/// </summary>
		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return new Model3DFactory(this);
		}

		/// <summary>
		/// Rebuilds the type, price key and regulator key after the base has updated component
		/// connections, so the strings reflect the current component set.
		/// </summary>
		protected override void UpdateComponentConnections()
		{
			base.UpdateComponentConnections();

			UpdateTypeAndPriceListKey();
		}

		/// <summary>
		/// These property names, along with any name the base requires, cause the whole
		/// specification to be applied again after a change, because each one affects the type
		/// string, the geometry or the fan setup.
		/// </summary>
		protected override bool IsSetRequired(EventArgs args, string propertyName)
		{
			return propertyName == "Construction" || propertyName == "ConstructionDesign" || propertyName == "FlangeConfiguration"
				|| propertyName == "UnitDesign" || propertyName == "FilterAccess" || propertyName == "IsDismountable"
				|| propertyName == "Regulator.AirQualitySensor" || propertyName == "Regulator.AirHumiditySensor"
				|| propertyName == "Regulator.HygieneMinimum" || propertyName == "Use400VFanFor1500Unit" || base.IsSetRequired(args, propertyName);
		}

		protected override bool SetToOwner(bool updateAppearances)
		{
			// The bypass actuator and the flange configuration are repaired inside this scope
			// before the base application runs. For example, a size 1000 unit holding a flange
			// other than P or L is reset to P.
			using (SuppressSpecificationSet(false))
			{
				//Make sure that bypass actuator is valid
				Helper.EnsureBypassActuator(this);

				//Make sure flange config is valid
				IEnumerable<TypeOfFlangeConfiguration> validFlangeConfigs = ValidFlangeConfigurations;
				if (!validFlangeConfigs.Contains(FlangeConfiguration))
				{
					FlangeConfiguration = validFlangeConfigs.First();
				}
			}

			// The base runs first, and the ordering check below reads the owner's type string as
			// it stands after that call.
			base.SetToOwner(updateAppearances);

			//Check hot water cooler and direct evaporator. If heater and cooler are in wrong order for the current unit, swap it.
			string unitType = Owner?.Type?.Current;
			// Ordering only matters when both a heater and a cooler are present and the owner has
			// a type string.
			if (!string.IsNullOrEmpty(unitType) && Data.Heater != null && Data.Cooler != null)
			{
				bool isGoodOrder = false;
				// Sizes up to 1000 use the cooler-first set, while larger sizes use the
				// heater-first set, apart from the reversible evaporator codes. When no entry
				// occurs in the type string, the heater and cooler components are swapped.
				if (UnitSize <= 1000)
				{
					isGoodOrder = _smallVerticalConfiguration.Any(conf => unitType.Contains(conf));
				}
				else
				{
					isGoodOrder = _bigVerticalConfiguration.Any(conf => unitType.Contains(conf));
				}

				if (!isGoodOrder)
                {
					SwapHeaterAndCooler();
				}
			}

			//Create default content for filters
			EnsureFilterContent();

			//Weight
			WeightKey key = new WeightKey(UnitSize, _weightProvider.GetHeaterConfig(this), Construction, ConstructionDesign.FloorDesign, false);
			// The weight is the table entry for this size, fixed construction and the
			// heater/cooler category from GetHeaterConfig, plus the regulator weight. Example:
			// size 500 in the middle category gives 122 plus the regulator part.
			var weight = _weightProvider.GetWeight(key) + _weightProvider.GetDigiregWeight(this);
			Owner.SetWeight(weight);
			// Always reports success once the weight has been set.
			return true;
		}

		/// <summary>
		/// Both damper property names lead here, and because the two share one field, the dampers
		/// are added or removed together based on the single shared flag. Nothing happens while
		/// Data is null.
		/// </summary>
		protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
		{
			base.DoOnPropertyChanged(propertyName, newValue, oldValue);

			if (propertyName == "HasInletDamper" || propertyName == "HasOutletDamper")
			{
				if (Data != null)
				{
					if (HasInletDamper)
					{
						Data.AddDampers();
					}
					else
					{
						Data.RemoveDampers();
					}
				}
			}
		}

		/// <summary>
		/// Keeps air mixing and circulation mutually exclusive. Turning one on sets the other to
		/// false, while turning one off leaves the other unchanged. A unit design other than normal
		/// forces the dismountable flag to false.
		/// </summary>
		protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
		{
			base.DoOnPropertyChanged(property, newValue, oldValue);

			bool update = false;
			if (property == Helper.HasAirMixingProperty)
			{
				update = true;
				if (Helper.HasAirMixing(this))
				{
					Helper.SetHasCirculation(this, false);
				}
			}
			else if (property == Helper.HasCirculationProperty)
			{
				update = true;
				if (Helper.HasCirculation(this))
				{
					Helper.SetHasAirMixing(this, false);
				}
			}
			else if (property == Helper.UnitDesignProperty)
			{
                if (Helper.Value<UnitDesign>(this, Helper.UnitDesignProperty) != UnitDesign.Normal)
                {
					SetValue(Helper.IsDismountableProperty, false);
				}
			}

			// Only a mixing or circulation change re-applies the recuperator's specification to
			// its product. This is skipped when Data, the recuperator or its specification is
			// missing.
			if (update && Data != null && Data.Recuperator != null && Data.Recuperator.Specification != null)
			{
				Data.Recuperator.Specification.Set(Data.Recuperator, true);
			}
		}

		/// <summary>
		/// Creates the type string or the price list key for this unit.
		/// </summary>
		/// <param name="type">if set to <c>true</c> the type string is created, otherwise the price list key.</param>
		/// <param name="usedForRegulatorSelection">true if used for regulator selection otherwise false.</param>
		/// <returns>the type string or the price list key for this unit.</returns>
		private string CreateTypeOrPriceListKey(bool type, bool usedForRegulatorSelection)
		{
			Data data = Data;
			Product owner = Owner;
			// Returns an empty string, not null, when data or owner is missing. IsValidRegulator
			// then compares against the empty string and rejects DIGIREG regulators with a
			// non-empty type.
			if (TypeHelper.IsNull(data) || TypeHelper.IsNull(owner))
			{
				return string.Empty;
			}

			StringBuilder builder = new StringBuilder();
			// The regulator form uses the same longer prefix as the generator variant names, while
			// the type string and price key use a shorter prefix.
			if (usedForRegulatorSelection)
			{
				builder.Append("Duovent Compact DVTOP");
			}
			else
			{
				builder.Append("Duovent Compact DV");
			}
			builder.Append(" " + UnitSize);

			// The cooler suffix comes first only for the type string and price key, and only when
			// the helper reports the cooler ahead of the heater. The regulator key always takes
			// the else branch, which writes heater then cooler.
			if ( (Helper.IsCoolerBeforeHeater(data)) && !usedForRegulatorSelection)
			{
				var cooler = data.Cooler;
				if (cooler != null)
				{
					if (cooler.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)
					{ // Add sufix DX or DXr for directevaporator 
						// A reversible direct evaporator is written as DXr, and any other direct
						// evaporator as DX. Cooler types other than these two add nothing.
						if (!usedForRegulatorSelection && ((LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)(cooler.Specification)).IsReversible)
						{
							builder.Append(" DXr");
						}
						else
						{
							builder.Append(" DX");
						}
					}
					else if (cooler.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
					{ // Add sufix DCC for watercooler 
						builder.Append(" DCC");
					}
				}

				var heater = data.Heater;
				if (heater != null)
				{
					if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
					{ // Add sufix DI for electricheater 
						builder.Append(" DI");
					}
					else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
					{ // Add sufix DCA/DCB/DCI for waterheater 
						// The water heater suffix comes from the helper, which receives the type
						// flag, so the type string and the price key may get different suffixes
						// here.
						Helper.AddWaterHeaterTypeSufix(builder, heater, type, false);
					}
					else if (heater.Specification != null)
					{
						//Control unit does not check types 
						throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
					}
				}
			}
			else
			{
				// Heater-first order, used for the regulator key and for units without the
				// cooler-first layout. A heater of an unrecognized type throws
				// NotSupportedException, and that exception reaches UpdateTypeAndPriceListKey and
				// IsValidRegulator.
				var heater = data.Heater;
				if (heater != null)
				{
					if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
					{ // Add sufix DI for electricheater 
						builder.Append(" DI");
					}
					else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
					{ // Add sufix DCA/DCB/DCI for waterheater 
						Helper.AddWaterHeaterTypeSufix(builder, heater, type, false);
					}
					else if (heater.Specification != null)
					{
						//Control unit does not check types 
						throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
					}
				}

				var cooler = data.Cooler;
				if (cooler != null)
				{
					if (cooler.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)
					{ // Add sufix DX or DXr for directevaporator 
						// Inside the regulator form this test is false, so a reversible evaporator
						// is written as DX. That lets one regulator variant name cover both
						// evaporator kinds.
						if (!usedForRegulatorSelection && ((LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)(cooler.Specification)).IsReversible)
						{
							builder.Append(" DXr");
						}
						else
						{
							builder.Append(" DX");
						}
					}
					else if (cooler.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
					{ // Add sufix DCC for watercooler 
						builder.Append(" DCC");
					}
				}
			}
			
			// The regulator key stops after the heater and cooler codes. For example, size 2200
			// with an electric heater and a reversible evaporator gives prefix + " 2200 DI DX".
			if (usedForRegulatorSelection)
			{
				return builder.ToString();
			}

			Product regulator = Regulator;

			// The remaining suffixes are appended in a fixed order: MX, C, KL, filter classes,
			// regulation string, flange, TOP, then the unit design code. Example: size 1000,
			// electric heater, dampers on, G4 inlet and M5 exhaust, flange P gives prefix + " 1000
			// DI KL G4/M5", then the regulation string, then " P TOP" and the design code.
			if (Helper.HasAirMixing(this))
			{
				builder.Append(" MX");
			}

			if (Helper.HasCirculation(this))
			{
				builder.Append(" C");
			}

			// KL follows the shared damper field, so it also appears when the damper was switched
			// on through HasOutletDamper.
			if (HasInletDamper)
			{
				builder.Append(" KL");
			}

			// filters
			if (!TypeHelper.IsNull(data.InletFilter) && !TypeHelper.IsNull(data.ExhaustFilter))
			{
				Filter.Specification ifilterSpec = data.InletFilter.Specification as Filter.Specification;
				Filter.Specification efilterSpec = data.ExhaustFilter.Specification as Filter.Specification;
				if (!TypeHelper.IsNull(data.InletPreFilter))
				{
					Filter.Specification prefilterSpec = data.InletPreFilter.Specification as Filter.Specification;
					builder.Append($" {prefilterSpec.FiltrationClass}+{ifilterSpec.FiltrationClass}/{efilterSpec.FiltrationClass}");
				}
				else
				{
					builder.Append($" {ifilterSpec.FiltrationClass}/{efilterSpec.FiltrationClass}");
				}
			}

            // A null regulation string adds nothing, and a non-null one is appended as returned,
            // without an added separator.
            string regString = Helper.GetRegulationString(regulator);
            if (regString != null)
			{
				builder.Append(regString);
			}

			// The flange name and the TOP marker are always appended, so changing
			// FlangeConfiguration changes the type string and the price key.
			builder.Append(" ");
			builder.Append(FlangeConfiguration.ToString());
			builder.Append(" TOP");

			Helper.AddUnitDesignCode(this, builder);
			return builder.ToString();
		}

		/// <summary>
		/// Writes filter content lists only for sizes 5100, 6000 and 7800, and leaves the filters
		/// of other sizes untouched. Each list holds panel description strings that embed the
		/// filter's own filtration class. Sizes 5100 and 6000 get two strings per filter, and 7800
		/// gets three.
		/// </summary>
		private void EnsureFilterContent()
		{
			if (UnitSize == 5100)
			{
				// Every filter of this unit's filter type anywhere in ProductContent gets the same
				// two-string list, differing only by its filtration class.
				IEnumerable<Product> products = Data.ProductContent.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification);
				foreach (var product in products)
				{
					AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification spec = product.Specification as AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification;

					List<string> filterContent = new List<string>(2);
					filterContent.Add($"AFRM DV5100TOP 48 {spec.FiltrationClass} - 550x577x48");
					filterContent.Add($"AFRM DV5100TOP 48 {spec.FiltrationClass} - 550x314x48");

					product.SetValueFast(Helper.FilterContentProperty, filterContent);
				}
			}
			else if (UnitSize == 6000)
			{

                IEnumerable<Product> products = Data.ProductContent.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification);
                foreach (var product in products)
				{
					AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification spec = product.Specification as AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification;

					List<string> filterContent = new List<string>(2);
					filterContent.Add($"AFRM DV6000TOP 48 {spec.FiltrationClass} - 550x577x48");
					filterContent.Add($"AFRM DV6000TOP 48 {spec.FiltrationClass} - 550x471x48");

					product.SetValueFast(Helper.FilterContentProperty, filterContent);
				}
			}
			else if (UnitSize == 7800)
			{
				// With a pre-filter, the 7800 filters among the inlet components get the 48 panel
				// strings and those among the exhaust components get the 96 strings. Without a
				// pre-filter, every filter in ProductContent gets the 96 strings.
				if (UsePreFilter)
				{
					IEnumerable<Product> filterInletProducts = Data.AirInletComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification);
					foreach (var product in filterInletProducts)
					{
						AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification spec = product.Specification as AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification;

						List<string> filterContent = new List<string>(3);
						filterContent.Add($"AFRM DV7800TOP 48 {spec.FiltrationClass} - 550x577x48");
						filterContent.Add($"AFRM DV7800TOP 48 {spec.FiltrationClass} - 550x471x48");
						filterContent.Add($"AFRM DV7800TOP 48 {spec.FiltrationClass} - 550x314x48");

						product.SetValueFast(Helper.FilterContentProperty, filterContent);
					}

					IEnumerable<Product> filterExhaustProducts = Data.AirExhaustComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification);
					foreach (var product in filterExhaustProducts)
					{
						AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification spec = product.Specification as AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification;

						List<string> filterContent = new List<string>(3);
						filterContent.Add($"AFRM DV7800TOP 96 {spec.FiltrationClass} - 550x577x96");
						filterContent.Add($"AFRM DV7800TOP 96 {spec.FiltrationClass} - 550x471x96");
						filterContent.Add($"AFRM DV7800TOP 96 {spec.FiltrationClass} - 550x314x96");

						product.SetValueFast(Helper.FilterContentProperty, filterContent);
					}
				}
				else
				{
					// Without a pre-filter, inlet and exhaust filters are not told apart, and each
					// one receives the same three-string list built from its own filtration class.
					IEnumerable<Product> filterProducts = Data.ProductContent.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification);
					foreach (var product in filterProducts)
					{
						AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification spec = product.Specification as AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter.Specification;

						List<string> filterContent = new List<string>(3);
						filterContent.Add($"AFRM DV7800TOP 96 {spec.FiltrationClass} - 550x577x96");
						filterContent.Add($"AFRM DV7800TOP 96 {spec.FiltrationClass} - 550x471x96");
						filterContent.Add($"AFRM DV7800TOP 96 {spec.FiltrationClass} - 550x314x96");

						product.SetValueFast(Helper.FilterContentProperty, filterContent);
					}
				}
			}
		}

        #region Fields

		/// <summary>
		/// Declared here but assigned in the static constructor, which also sets their display
		/// groups and names.
		/// </summary>
		public static readonly IProperty UsePrefilterProperty;
		public static readonly IProperty HasInletDamperProperty;
		public static readonly IProperty HasOutletDamperProperty;
		public static readonly IProperty Use400VFanFor1500UnitProperty;

		/// <summary>
		/// Ordering sets filled by InitValidConfigurations and read by SetToOwner. The small set
		/// applies to sizes up to 1000, the big set to larger sizes.
		/// </summary>
		private static HashSet<string> _smallVerticalConfiguration;
		private static HashSet<string> _bigVerticalConfiguration;
		/// <summary>
		/// Shared by all instances and built on the first CreateGenerators call.
		/// </summary>
		private static DIGIREG.Generator _digiregGenerator;
		/// <summary>
		/// Weight table shared by all instances, filled in the static constructor and read in
		/// SetToOwner.
		/// </summary>
		private static WeightProvider _weightProvider;

		#endregion Fields
	}
}
