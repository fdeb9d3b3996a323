/*
 * Models one size of a vertical recuperation unit as a configurable product specification. It
 * lists the editable settings, builds the conditions that pick matching heaters, coolers, filters,
 * roofs, actuators and regulators, and keeps derived values such as the unit type string, price
 * list key, weight and filter access in step with the chosen components. Tables filled once in the
 * static constructor hold per-size weights, roof pack weights, the heater/cooler orders that may
 * stay as built, and the DIGIREG regulator variants. SetToOwner and UpdateComponentConnections
 * refresh the derived values after changes. The nested Generator builds heater/cooler variants,
 * and the Activator restores what Serialize writes.
 */
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using AlvoNor.Products.G9.DIGIREG;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G3.DuoventCompactRV2018.Cooler.Water;
using AlvoNor.Products.G3.DuoventCompactRV2018.DirectEvaporator;
using AlvoNor.Products.G3.DuoventCompactRV2018.Filter;
using AlvoNor.Products.G3.DuoventCompactRV2018.Heater.Electric;
using AlvoNor.Products.G3.DuoventCompactRV2018.Heater.Water;
using EHeater = AlvoNor.Products.G3.DuoventCompactRV2018.Heater;
using AlvoNor.Products.G3.DuoventCompactRV2018.Recuperator;
using AlvoNor.Products.G3.DuoventCompactRV2018.Roof;
using AlvoNor.Products.G9.Universal;
using AlvoNor.Products.Properties;
using LorsaRa.Common.PropertyDefinitions;
using Spec = LorsaRa.Products.HVAC.Components.Recuperator.Specification;
using LorsaRa.Common.Specifications;
using System;
using ISpecificationOld = LorsaRa.Products.Specifications.ISpecification;

namespace AlvoNor.Products.G3.DuoventCompactRV2018
{
    /// <summary>
    /// Nearly every decision here is driven by the unit size passed to the constructor. Tables and
    /// switches cover 800, 1800, 3000, 4200, 6000 and 7800. The interfaces let the host ask this
    /// one object for variant generators, product generators, construction choices, camera views,
    /// siphons and direct evaporator circuit counts.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, IVariantGeneratorSource, IProductGeneratorSource, ISpecificationWithConstruction, ISpecificationWithCameraViews, ISpecificationWithSiphon, ISpecificationWithValidDirectEvaporatorCircuitCounts
    {
        /// <summary>
        /// Property descriptors built once in the static constructor. Each one hangs off
        /// Product.SpecificationProperty, so SettingsProperties can yield it as a path that starts
        /// at the owning product.
        /// </summary>
        public static readonly IProperty FlangeConfigurationProperty;
        public static readonly IProperty HeaterProperty;
        public static readonly IProperty InletFilterProperty;
        public static readonly IProperty ExhaustFilterProperty;
        public static readonly IProperty CoolerProperty;
        public static readonly IProperty HasInletDamperProperty;
        public static readonly IProperty HasOutletDamperProperty;
        public static readonly IProperty UsePrefilterProperty;
        /// <summary>
        /// Backs AvailableUnitDesigns. The field is static, so every instance hands out this same
        /// array.
        /// </summary>
        public static UnitDesign[] _AvailableUnitDesigns = new[] { UnitDesign.StandardDesign, UnitDesign.LacqueredDesign };
        /// <summary>
        /// Cached regulator-selection key, made by CreateTypeOrPriceListKey(false, true). It stays
        /// null until IsValidRegulator first needs it, and UpdateTypeAndPriceListKey recomputes it
        /// whenever component connections are updated.
        /// </summary>
        private string _regulationConditionType;
        /// <summary>
        /// Backing field of FlangeConfiguration. The Activator writes it directly during
        /// deserialization, which skips the setter and its change notification.
        /// </summary>
        private TypeOfFlangeConfiguration _flangeConfiguration;
        /// <summary>
        /// One backing field serves both HasInletDamper and HasOutletDamper, so setting either one
        /// changes what both return. Serialize stores it under the single key "HasDamper".
        /// </summary>
        private bool _hasDamper;
        /// <summary>
        /// Set only by the constructor and never changed afterwards. A different size therefore
        /// needs a new Specification instance.
        /// </summary>
        private int _unitSize;
        /// <summary>
        /// Roof pack weights keyed by size, cooling-and-heating and mixing. InitRoofWeights fills
        /// them and UpdateWeight reads them with the indexer, so a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<RoofWeightKey, double> _roofpackAWeights;
        private static Dictionary<RoofWeightKey, double> _roofpackBWeights;
        /// <summary>
        /// Heater/cooler substrings that may appear in the unit type without SetToOwner swapping
        /// the two components. Each entry ends with a space, so "DI DX " does not match a type
        /// containing "DI DXr".
        /// </summary>
        private static HashSet<string> _validVerticalConfiguration;

        #region generators

        /// <summary>
        /// One DIGIREG generator shared by all instances. CreateGenerators builds it lazily on the
        /// first call.
        /// </summary>
        private static G9.DIGIREG.Generator _digiregGenerator;

        #endregion

        #region dev generators

        /// <summary>
        /// Weight table keyed by size, heater configuration, construction, construction design and
        /// mixing. It is filled by InitUnitWeightProvider and read by UpdateWeight.
        /// </summary>
        private static WeightProvider _unitWeightProvider;

        #endregion

        /// <summary>
        /// Runs once before the type is first used. It defines all static property descriptors
        /// first and then fills the static tables, so instance code can rely on both.
        /// </summary>
        static Specification()
        {
            // Binds the descriptor to the FlangeConfiguration member by name and labels it with
            // the "FlangeConfiguration" resource. The string must match the property name for the
            // binding to find it.
            FlangeConfigurationProperty = Helper.SubProperty(Product.SpecificationProperty,
                Helper.PropertyOf<Specification>("FlangeConfiguration", true, false,
                new ResourceValue<string>("FlangeConfiguration")),
                null
                );
            // Places the setting in the Construction group. The three read-only flags that follow
            // use the same combination as the two filter properties below.
            FlangeConfigurationProperty.Metadata[Metadata.Group] = Resources.Group_Construction;
            FlangeConfigurationProperty.Metadata[Metadata.IsReadOnlyValueAccess] = false;
            FlangeConfigurationProperty.Metadata[Metadata.IsReadOnlyValue] = true;
            FlangeConfigurationProperty.Metadata[Metadata.IsReadOnly] = false;

            // Reaches the inlet filter through the Data object: product, then specification, then
            // Data, then InletFilter. The Group and Name metadata show it as "Filter" under Inlet.
            InletFilterProperty = Helper.SubProperty(Helper.SubProperty(Product.SpecificationProperty, Specification.DataProperty,
                null), Data.InletFilterProperty,
                null
                );

            InletFilterProperty.Metadata[Metadata.IsReadOnlyValueAccess] = false;
            InletFilterProperty.Metadata[Metadata.IsReadOnlyValue] = true;
            InletFilterProperty.Metadata[Metadata.IsReadOnly] = false;
            InletFilterProperty.Metadata[Metadata.Group] = Resources.Inlet;
            InletFilterProperty.Metadata[Metadata.Name] = Resources.Filter;

            // The exhaust filter path uses the same Data link. Its display name is also "Filter",
            // so the Outlet group is what tells it apart from the inlet filter in the settings.
            ExhaustFilterProperty = Helper.SubProperty(Product.SpecificationProperty, 
                Helper.SubProperty(
                    Specification.DataProperty, Data.ExhaustFilterProperty),
                 null
                 );

            ExhaustFilterProperty.Metadata[Metadata.IsReadOnlyValueAccess] = false;
            ExhaustFilterProperty.Metadata[Metadata.IsReadOnlyValue] = true;
            ExhaustFilterProperty.Metadata[Metadata.IsReadOnly] = false;
            ExhaustFilterProperty.Metadata[Metadata.Group] = Resources.Outlet;
            ExhaustFilterProperty.Metadata[Metadata.Name] = Resources.Filter;

            // Both damper descriptors carry the "Damper" label and are told apart by their Outlet
            // and Inlet groups. Because the two members share _hasDamper, both always show the
            // same value.
            HasOutletDamperProperty = Helper.SubProperty(Product.SpecificationProperty
                                                         , Helper.PropertyOf<Specification>("HasInletDamper", true,
                                                             false, new ResourceValue<string>("Damper")
                                                          )
                                , null
                                );
            HasOutletDamperProperty.Metadata[Metadata.Group] = Resources.Outlet;

            HasInletDamperProperty = Helper.SubProperty(Product.SpecificationProperty
                                               , Helper.PropertyOf<Specification>("HasOutletDamper", true,
                                                   false, new ResourceValue<string>("Damper")
                                               )
                   , null
                   );
            HasInletDamperProperty.Metadata[Metadata.Group] = Resources.Inlet;


            HeaterProperty = Helper.SubProperty(Product.SpecificationProperty,
              Helper.SubProperty(Specification.DataProperty, Data.HeaterProperty,
                  null),
                  null
              );

            CoolerProperty = Helper.SubProperty(Product.SpecificationProperty,
                Helper.SubProperty(Specification.DataProperty, Data.CoolerProperty,
                    null),
                    null
                );

            HeaterProperty.Metadata[Metadata.Group] = Resources.Inlet;
            CoolerProperty.Metadata[Metadata.Group] = Resources.Inlet;

            // Makes the inherited HasBypassProperty read-only for this specification. The
            // Generator sets bypass itself, and IsValidBypassActuator rejects every actuator.
            Metadata.IsReadOnly.SetValue(HasBypassProperty.Metadata, true, typeof(Specification));

            // Bound with nameof, so renaming UsePreFilter keeps the binding intact. The
            // "UsePreFilterG4" label matches Helper.QueryPrefilterG4, which supplies the prefilter
            // when the flag is turned on.
            UsePrefilterProperty = Helper.SubProperty(Product.SpecificationProperty,
                Helper.PropertyOf<Specification>(nameof(UsePreFilter), true, false, new ResourceValue<string>("UsePreFilterG4")
                    ),
                null);
            
            UsePrefilterProperty.Metadata[Metadata.Group] = Resources.Inlet;

            // These run after the descriptors above. They fill the vertical-order set, the unit
            // weight table and the roof weight tables that SetToOwner and UpdateWeight read.
            InitValidConfigurations();
            InitUnitWeightProvider();
            InitRoofWeights();
        }

        /// <summary>
        /// The size is fixed for the life of the instance. The Activator reads it from serialized
        /// data before calling this constructor, because no setter exists.
        /// </summary>
        public Specification(int unitSize)
        {
            _unitSize = unitSize;
        }

        public override string Name => Resources.DuoventCompactRV_SpecificationName2018;

        /// <summary>
        /// Yields the settings in a fixed order. Heater and cooler come first, then the optional
        /// prefilter, the filters, the inherited settings, construction and design flags, the
        /// dampers, and finally the regulator's own settings. Some entries depend on the current
        /// state, so the list can change after a setting changes.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                yield return HeaterProperty;
                yield return CoolerProperty;

                // The prefilter option is offered only above size 800. A size-800 unit never lists
                // it, while 1800 and larger do.
                if (UnitSize > 800)
                {
                    yield return UsePrefilterProperty;
                }
                yield return InletFilterProperty;
                yield return ExhaustFilterProperty;

                // The inherited roof setting is hidden unless the exterior design flag is on.
                // DoOnPropertyChanged clears Roof when that flag is turned off, which keeps the
                // two in step.
                var isExterior = Is(Helper.ExteriorDesignProperty);
                foreach (var prop in base.SettingsProperties)
                {
                    if (isExterior || prop != RoofProperty)
                        yield return prop;
                }

                yield return HasBypassProperty;
                yield return FlangeConfigurationProperty;
                yield return Helper.SubProperty(Product.SpecificationProperty,
                             Helper.FilterAccessProperty.Property);
                // IsDismountable is offered only for the standard design. DoOnPropertyChanged
                // forces it to false when another design is chosen.
                if (UnitDesign == UnitDesign.StandardDesign)
                    yield return Helper.SubProperty(Product.SpecificationProperty,
                                 Helper.IsDismountableProperty.Property);
                yield return Helper.SubProperty(Product.SpecificationProperty,
                             Helper.HasAirMixingProperty.Property);

                yield return Helper.SubProperty(Product.SpecificationProperty,
                             Helper.HasCirculationProperty.Property);
                yield return Helper.SubProperty(Product.SpecificationProperty,
                             Helper.UnitDesignProperty.Property);
                yield return Helper.SubProperty(Product.SpecificationProperty,
                             Helper.ExteriorDesignProperty.Property);
                yield return HasInletDamperProperty;
                yield return HasOutletDamperProperty;

                // The reversibility flag only matters when a direct evaporator is fitted, because
                // CreateTypeOrPriceListKey uses it to append "DXr" instead of "DX".
                if (Data?.DirectEvaporator != null)
                    yield return DirectEvaporatorIsReversibleProperty.Instance;

                // Re-exposes each setting of the regulator's specification as a sub-property under
                // RegulatorProperty, so it is edited through this unit. Nothing is added when no
                // regulator or regulator specification is set.
                if (Regulator?.Specification != null)
                {
                    var parent = RegulatorProperty;
                    foreach (var prop in Regulator.Specification.SettingsProperties)
                    {
                        yield return Helper.SubProperty(parent, prop);
                    }
                }

                yield break;
            }
        }

        /// <summary>
        /// Hides the base Data with the unit-specific Data type. If the base object is of another
        /// type, the getter returns null instead of throwing.
        /// </summary>
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }


        /// <summary>
        /// A new group is built on every read, combining the electric and water heater conditions
        /// with Or. Each read therefore reflects the current size and data.
        /// </summary>
        public IConditionGroup<Product> HeaterCondition
        {
            get
            {
                return new ConditionGroup<Product>()
                {
                    Operation = LogicalMultaryOperators.Or,
                    Children =
                    {
                        ElectricHeaterCondition, WaterHeaterCondition
                    }
                };
            }
        }

        /// <summary>
        /// A heater qualifies when it has the electric heater specification and its input power
        /// equals the value fixed for this size.
        /// </summary>
        public IConditionGroup<Product> ElectricHeaterCondition
        {
            get
            {
                // The initializer sets And again, the same operation passed to the constructor, so
                // both child conditions must hold.
                ConditionGroup<Product> cond = new ConditionGroup<Product>(LogicalMultaryOperators.And)
                {
                    Operation = LogicalMultaryOperators.And
                };

                // Maps size to the only accepted heater input power. For example, 4200 maps to
                // 15000. A size not listed keeps 0, so only a heater whose input power is exactly
                // 0 could match.
                double unitPower = 0;

                switch (UnitSize)
                {
                    case 800: unitPower = 3000; break;
                    case 1800: unitPower = 7500; break;
                    case 3000: unitPower = 15000; break;
                    case 4200: unitPower = 15000; break;
                    case 6000: unitPower = 22500; break;
                    case 7800: unitPower = 30000; break;
                }

                cond.Children.Add(new ProductSpecificationCondition(typeof(Heater.Electric.Specification)));

                // Reads InputPowerProperty of the current Data.Heater in the context of Owner. The
                // containment holds only when that value appears in the one-element array, so the
                // match must be exact.
                cond.Children.Add(new PropertyCondition<double>(Helper.InputPowerProperty.Property, Data.Heater, Owner,
                    new ContainmentCondition<double>(
                            new EnumerableContainment<double>(new[]
                            { unitPower }
                            ))));

                return cond;
            }
        }

        /// <summary>
        /// Accepts water heaters of this unit's own water heater specification whose unit type text
        /// equals the size exactly. At size 1800 the type must be "1800"; an empty or missing type
        /// is rejected.
        /// </summary>
        public ICondition<Product> WaterHeaterCondition
        {
            get
            {
                return new PredicateCondition<Product>(p =>
                {
                    if (!(p.Specification is Heater.Water.Specification))
                    {
                        return false;
                    }

                    var unitType = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(unitType))
                        return false;

                    return UnitSize.ToString().Equals(unitType);
                });
            }
        }

        /// <summary>
        /// Accepts direct evaporators whose unit type starts with the size text. The owning unit's
        /// type must also be non-empty, so nothing matches before the unit has a type.
        /// </summary>
        public ICondition<Product> DirectEvaporatorCondition
        {
            get
            {
                return new PredicateCondition<Product>(p =>
                {
                    if (!(p.Specification is DirectEvaporator.Specification spec))
                    {
                        return false;
                    }

                    var unitType = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(unitType))
                        return false;

                    if (string.IsNullOrEmpty(Owner.Type.CurrentOrDefault()))
                        return false;

                    // A prefix match, unlike the exact match used for heaters and water coolers. A
                    // size of 800 accepts "800..." but not "1800...", because StartsWith compares
                    // from the first character.
                    if (!unitType.StartsWith(UnitSize.ToString()))
                        return false;

                    return true;
                });
            }
        }

        /// <summary>
        /// Only checks the filter specification against the owner's current type. Unlike the
        /// exhaust filter condition, it does not restrict the filtration class.
        /// </summary>
        public ICondition<Product> InletFilterCondition
        {
            get
            {
                return new ComponentUnitTypeCondition(typeof(Filter.Specification), Owner.Type.Current);
            }
        }

        /// <summary>
        /// Needs both the generic type check and a predicate. The predicate requires this unit's
        /// own filter specification, an exact size match on the unit type, and filtration class M5
        /// or G4.
        /// </summary>
        public ICondition<Product> ExhaustFilterCondition
        {
            get
            {
                var cond = new ConditionGroup<Product>(LogicalMultaryOperators.And);

                cond.Children.Add(new ComponentUnitTypeCondition(typeof(Filter.Specification), Owner.Type.Current));
                cond.Children.Add(new PredicateCondition<Product>(p =>
                {
                    if (!(p.Specification is G3.DuoventCompactRV2018.Filter.Specification spec))
                        return false;

                    if (Helper.UnitType(p) != UnitSize.ToString())
                        return false;

                    return spec.FiltrationClass == FiltrationClasses.M5 || spec.FiltrationClass == FiltrationClasses.G4;
                }));

                return cond;
            }
        }

        /// <summary>
        /// Same exact size rule as WaterHeaterCondition, but for this unit's own water cooler
        /// specification.
        /// </summary>
        public ICondition<Product> WaterCoolerCondition
        {
            get
            {
                return new PredicateCondition<Product>(p =>
                {
                    if (!(p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Cooler.Water.Specification))
                    {
                        return false;
                    }

                    var unitType = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(unitType))
                        return false;

                    return UnitSize.ToString().Equals(unitType);
                });
            }
        }

        /// <summary>
        /// The object initializer runs after the constructor, so Operation ends up as Or. A cooler
        /// is accepted when it is either a matching water cooler or a matching direct evaporator.
        /// </summary>
        public IConditionGroup<Product> CoolerCondition
        {
            get
            {
                var result = new ConditionGroup<Product>(LogicalMultaryOperators.And)
                {
                    Operation = LogicalMultaryOperators.Or
                };

                result.Children.Add(WaterCoolerCondition);
                result.Children.Add(DirectEvaporatorCondition);

                return result;
            }
        }

        /// <summary>
        /// The early return skips SetValue, and so any change notification, when the value does not
        /// change. FlangeConfiguration is listed in IsSetRequired, so a real change makes the
        /// specification be set again.
        /// </summary>
        public TypeOfFlangeConfiguration FlangeConfiguration
        {
            get { return _flangeConfiguration; }
            set
            {
                if (_flangeConfiguration == value)
                    return;

                SetValue<TypeOfFlangeConfiguration>("FlangeConfiguration", value, ref _flangeConfiguration);
            }
        }

        /// <summary>
        /// Returns every defined enum value. SetToOwner therefore only corrects a stored value that
        /// is not a defined member, for example one cast from a deserialized number.
        /// </summary>
        public IEnumerable<TypeOfFlangeConfiguration> ValidFlangeConfigurations =>
            Enum.GetValues(typeof(TypeOfFlangeConfiguration)).OfType<TypeOfFlangeConfiguration>();

        /// <summary>
        /// Fixed by the constructor. It is used as the key into every weight table and as the text
        /// matched against component unit types.
        /// </summary>
        public int UnitSize => _unitSize;

        /// <summary>
        /// SetValue runs inside a SuppressSpecificationSet scope, and neither damper name appears
        /// in IsSetRequired. The damper components are added or removed in DoOnPropertyChanged
        /// instead.
        /// </summary>
        public bool HasInletDamper
        {
            get { return _hasDamper; }
            set
            {
                if (value == _hasDamper)
                    return;

                using (SuppressSpecificationSet())
                {
                    SetValue("HasInletDamper", value, ref _hasDamper);
                }
            }
        }

        /// <summary>
        /// Shares _hasDamper and the same suppression with HasInletDamper, so only the notified
        /// property name differs.
        /// </summary>
        public bool HasOutletDamper
        {
            get { return _hasDamper; }
            set
            {
                if (value == _hasDamper)
                    return;

                using (SuppressSpecificationSet())
                {
                    SetValue("HasOutletDamper", value, ref _hasDamper);
                }
            }
        }

        /// <summary>
        /// Vertical is the only construction. The weight keys and the generator's options all use
        /// it.
        /// </summary>
        public Construction Construction => Construction.Vertical;
        public IEnumerable<Construction> ValidConstructions
        {
            get
            {
                yield return Construction.Vertical;
            }
        }

        /// <summary>
        /// Derived from whether Data holds an inlet prefilter, so the flag has no field of its own.
        /// With no Data it reads false.
        /// </summary>
        public bool UsePreFilter
        {
            get
            {
                return Data?.InletPreFilter != null;
            }
            set
            {
                // Comparing with the derived current value avoids re-querying and replacing the
                // prefilter when nothing changes.
                var oldValue = UsePreFilter;
                if (oldValue == value)
                    return;

                // The callback attaches the G4 prefilter that matches the owner's current type, or
                // removes the prefilter. DoOnPropertyChanged applies the same assignment again
                // when it sees the UsePreFilter name.
                SetValue(nameof(UsePreFilter), value, oldValue, usePreFilter =>
                {
                    if (usePreFilter)
                    {
                        Data.InletPreFilter = Helper.QueryPrefilterG4(
                            new ComponentUnitTypeCondition(typeof(Filter.Specification), Owner.Type.Current));
                    }
                    else
                    {
                        Data.InletPreFilter = null;
                    }
                });
            }
        }

        public IEnumerable<UnitDesign> AvailableUnitDesigns
        {
            get { return _AvailableUnitDesigns; }
        }

        /// <summary>The unit design, as Helper.UnitDesignProperty holds it.</summary>
        public UnitDesign UnitDesign => this.Value<UnitDesign>(Helper.UnitDesignProperty);

        /// <summary>
        /// Fixed camera assignments used for drawings. Elevation and manipulation space share the
        /// left view.
        /// </summary>
        public CameraView DelineationView => CameraView.FrontView;
        public CameraView ElevationView => CameraView.LeftView;
        public CameraView FloorPlanView => CameraView.TopView;
        public CameraView ManipulationSpaceView => CameraView.LeftView;
        /// <summary>
        /// Tag groups dimensioned in each view. The delineation view combines the bounding box,
        /// water exhaust ports, water ports and air port descriptions.
        /// </summary>
        public string[] DelineationViewDimensionTags =>
            new[] { Helper.BoundingBoxGroup, Helper.WaterExhaustPortsGroup, Helper.WaterPortsGroup, Helper.AirPortsDescriptionGroup };
        public string[] ElevationViewDimensionTags =>
            new[] { Helper.AirPortsGroup, Helper.AirPortsDescriptionGroup };
        public string[] FloorPlanViewDimensionTags =>
            new[] { Helper.BoundingBoxGroup, Helper.WaterPortsGroup };

        /// <summary>
        /// One "SF-P 300" siphon is always required. A unit with a cooler also needs one "SF-P 400
        /// PR", giving two entries.
        /// </summary>
        public Tuple<string, int>[] RequiredSiphons
        {
            get
            {
                if (Data.Cooler == null)
                    return new[]
                    {
                        Tuple.Create<string,int>("SF-P 300", 1),
                    };
                return new[] {
                    Tuple.Create<string,int>("SF-P 300", 1),
                    Tuple.Create<string,int>("SF-P 400 PR", 1)
                };
            }
        }

        /// <summary>
        /// Size 800 or smaller allows one direct evaporator circuit. Every larger size allows one
        /// to four circuits.
        /// </summary>
        public int[] ValidDirectEvaporatorCircuitCounts
        {
            get
            {
                if (UnitSize <= 800)
                    return new[] { 1 };
                return new[] { 1, 2, 3, 4 };
            }
        }

        /// <summary>
        /// Decides which regulator products fit this unit. Universal regulators always fit, other
        /// non-DIGIREG regulators never do, and a DIGIREG regulator must match both this unit's
        /// regulator-selection key and this specification type.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            if (specification is G9.Universal.Specification)
                return true;

            var digiregSpec = specification as G9.DIGIREG.Specification;
            if (digiregSpec == null)
                return false;

            // Before the unit has an owner or a type there is nothing to compare against, so any
            // DIGIREG regulator is accepted at that stage.
            var unitProduct = Owner;
            if (unitProduct == null || unitProduct.Type == null)
                return true;

            // A DIGIREG regulator whose owner yields no unit type cannot be matched and is
            // rejected.
            var specTypeReg = Helper.DigiregUnitType(digiregSpec.Owner);
            if (string.IsNullOrEmpty(specTypeReg))
                return false;

            //lazy init _regulationConditionType to be run after all specs in the restored model has been actived
            if (_regulationConditionType == null)
                _regulationConditionType = CreateTypeOrPriceListKey(false, true);
            // The key is cached, so later calls reuse the value made at first use until
            // UpdateTypeAndPriceListKey refreshes it.
            if (_regulationConditionType == null)
                return false;

            // Both must match: the key, e.g. "Duovent Compact RV 1800 DI DX" for an electric
            // heater and DX cooler, and the full type name of this class, so a regulator made for
            // another unit family with the same key is refused.
            return string.Equals(_regulationConditionType, specTypeReg) && digiregSpec.UnitSpecificationType == GetType().FullName;
        }

        /// <summary>
        /// Recomputes three strings from the current components: the cached regulator key, the
        /// product type (type flag true) and the price list key (both flags false). The type and
        /// price list key differ only in the type flag passed to Helper.AddWaterHeaterTypeSufix.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            var unitProduct = Owner;
            if (unitProduct == null)
                return;

            _regulationConditionType = CreateTypeOrPriceListKey(false, true);
            unitProduct.Type = CreateTypeOrPriceListKey(true, false).Invariant();
            Helper.SetPriceListKey(unitProduct, CreateTypeOrPriceListKey(false, false));
        }

        /// <summary>
        /// Each call makes a new variant generator around the current owner and the given data
        /// source.
        /// </summary>
        public IVariantGenerator CreateGenerator(IDataSource dataSource)
        {
            return new Generator(Owner, dataSource);
        }

        /// <summary>
        /// The DIGIREG generator and its variant lists are built on the first call only. Later
        /// calls, from any instance, add that same shared object, and their dataSource argument is
        /// not used for it.
        /// </summary>
        void IProductGeneratorSource.CreateGenerators(IDataSource dataSource, List<IProductGenerator> generators)
        {
            if (_digiregGenerator == null)
            {
                _digiregGenerator = new G9.DIGIREG.Generator(dataSource);
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData800());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData1800());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData3000());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData4200());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData6000());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData7800());
            }

            generators.Add(_digiregGenerator);
        }

        /// <summary>
        /// Port regions are refreshed after the base activation, once the restored data is in
        /// place.
        /// </summary>
        public override void OnActivated(IReader reader)
        {
            base.OnActivated(reader);
            Data.UpdatePortRegions();
        }

        /// <summary>
        /// Picks the air mixing actuator type by size, and only when a DIGIREG regulator is fitted.
        /// With no regulator, or a regulator of another kind, every actuator is rejected.
        /// </summary>
        public override bool IsValidAirMixingActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            if (Regulator.IsNull())
            {
                return false;
            }
            if (Regulator.Specification is G9.DIGIREG.Specification spec)
            {
                // Cases are tried in order. Sizes up to 800 need "CM24-SR", sizes up to 6000 need
                // "LM24A-SR", and larger sizes need "NM24A-SR". For example, 4200 falls into the
                // second case and 7800 into the default.
                switch (UnitSize)
                {
                    case <= 800:
                        return string.Equals(specification.Owner.Type.CurrentOrDefault(), "CM24-SR");
                    case <= 6000:
                        return string.Equals(specification.Owner.Type.CurrentOrDefault(), "LM24A-SR");
                    default:
                        return string.Equals(specification.Owner.Type.CurrentOrDefault(), "NM24A-SR");
                }
            }
            return false;
        }

        public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            //it has its own bypass
            return false;
        }

        /// <summary>
        /// The key names written here must match those the Activator reads. UnitSize is needed
        /// first, because CreateObject passes it to the constructor.
        /// </summary>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddValueType(_flangeConfiguration, nameof(FlangeConfiguration));
            data.AddValueType(_hasDamper, "HasDamper");
            data.AddValueType(UnitSize, nameof(UnitSize));
        }

        /// <summary>
        /// Only roofs of this unit's own roof specification with exactly the same unit size fit.
        /// Any other roof type is rejected.
        /// </summary>
        public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
        {
            if (specification is AlvoNor.Products.G3.DuoventCompactRV2018.Roof.Specification roof)
            {
                return roof.UnitSize == UnitSize;
            }

            return false;
        }

        /// <summary>
        /// Finds the first heater (water or electric) and the first cooler (water cooler or direct
        /// evaporator) in the editable component list and swaps their positions. Nothing happens
        /// unless both are present.
        /// </summary>
        public void SwapHeaterAndCooler()
        {
            var components = Data.EnsureEditableComponents();
            var idx1 = components.IndexOf(p => p.Specification is Heater.Water.Specification || p.Specification is Heater.Electric.Specification);
            var idx2 = components.IndexOf(p => p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Cooler.Water.Specification || p.Specification is DirectEvaporator.Specification);

            if (idx1 >= 0 && idx2 >= 0)
            {
                // The swap runs inside SuppressSpecificationSet, so reordering the list does not
                // itself start a new specification set.
                using (SuppressSpecificationSet())
                {
                    components.Swap(idx1, idx2);
                }
            }
        }

        /// <summary>
        /// Builds an image key from the flange value, with suffix H for horizontal construction and
        /// V for anything else. For example, Vertical with value X gives "Flange_XV.PNG".
        /// </summary>
        public static string CreateFlangeConfigurationInfoKey(Construction construction, TypeOfFlangeConfiguration flangeConfiguration)
        {
            return construction == Construction.Horizontal ? $"Flange_{flangeConfiguration}H.PNG" : $"Flange_{flangeConfiguration}V.PNG";
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        /// <summary>
        /// After the base class updates connections, the type, price list key and regulator key are
        /// rebuilt, so they reflect the components just connected.
        /// </summary>
        protected override void UpdateComponentConnections()
        {
            base.UpdateComponentConnections();
            UpdateTypeAndPriceListKey();
        }

        /// <summary>
        /// Names whose change requires the specification to be set again. Names such as
        /// "Regulator.AirQualitySensor" are written as dotted paths into sub-objects, so they must
        /// match the names the change events report.
        /// </summary>
        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            return propertyName == nameof(Construction) ||
                    propertyName == nameof(ConstructionDesign) ||
                    propertyName == nameof(UnitDesign) ||
                    propertyName == nameof(FlangeConfiguration) ||
                    propertyName == nameof(FilterAccess) ||
                    propertyName == "IsDismountable" ||
                    propertyName == "Regulator.AirQualitySensor" ||
                    propertyName == "Regulator.AirHumiditySensor" ||
                    propertyName == "Regulator.HygieneMinimum" ||
                    propertyName == "ExteriorDesign" ||
                    propertyName == "RecuperatorCharacteristic.Sealing" ||
                    base.IsSetRequired(args, propertyName);
        }

        /// <summary>
        /// Applies this specification to its owner in a fixed order. Flange and filter access are
        /// corrected under suppression, the base set runs, then heater and cooler may be swapped,
        /// the weight is recomputed and recuperator characteristic changes are registered.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            using (SuppressSpecificationSet(false))
            {
                // Runs first, still under suppression, so the bypass actuator exists before the
                // base set uses the components.
                Helper.EnsureBypassActuator(this);

                // Any stored value outside the defined enum members is replaced with the first
                // defined member.
                var validFlangeConfigurations = ValidFlangeConfigurations;
                if (!validFlangeConfigurations.Contains(FlangeConfiguration))
                {
                    FlangeConfiguration = validFlangeConfigurations.First();
                }

                // With a roof, the available list becomes a one-element array holding the enum's
                // default value when it was missing or longer than one. Access is then forced to
                // DoorsWithHinges.
                var accessTypes = Owner.Value<FilterAccess[]>(Helper.AvailableFilterAccessProperty);
                if (Roof != null)
                {
                    if (accessTypes == null || accessTypes.Length > 1)
                    {
                        accessTypes = new FilterAccess[1];
                    }
                    SetValue(Helper.FilterAccessProperty, FilterAccess.DoorsWithHinges);
                }
                else if (accessTypes == null || accessTypes.Length == 1)
                {
                    accessTypes = new[] {FilterAccess.DoorsWithHinges, FilterAccess.RemovablePanel};
                }

                SetValue(Helper.AvailableFilterAccessProperty, accessTypes);
            }

            // The base set runs after the corrections above, so it sees a valid flange and filter
            // access.
            base.SetToOwner(updateAppearances);

            // The unit type lists heater and cooler in component order. If neither appears in an
            // accepted order, the two are swapped. For example, an electric heater after a DX
            // cooler gives "DX DI ", which is not in the set, so they swap; "DXr DI " is in the
            // set and stays.
            var unitType = Owner?.Type?.Current;
            if (!string.IsNullOrEmpty(unitType) &&
                Data.Heater != null &&
                Data.Cooler != null &&
                !_validVerticalConfiguration.Any(conf => unitType.Contains(conf)))
            {
                SwapHeaterAndCooler();
            }

            // Runs after any swap. The weight depends on size, heater configuration, mixing, the
            // regulator and the roof, not on order.
            UpdateWeight();

            // Registers the recuperation characteristic as a sub-change under
            // "RecuperatorCharacteristic", the name IsSetRequired lists with ".Sealing". The first
            // call passes false and the second true.
            var recuperatorData = Data?.Recuperator?.Specification?.Data as Recuperator.Data;
            if (recuperatorData != null)
            {
                RegisterSubChange(false, recuperatorData.RecuperationCharacteristic, "RecuperatorCharacteristic");
                RegisterSubChange(true, recuperatorData.RecuperationCharacteristic, "RecuperatorCharacteristic");
            }

            return true;
        }

        /// <summary>
        /// Reacts to named property changes after the base handler. Damper flags add or remove
        /// damper components, the prefilter flag attaches or removes the prefilter, and roof or
        /// regulator changes limit where a DIGIREG regulator may be placed.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if (propertyName == nameof(HasInletDamper) || propertyName == nameof(HasOutletDamper))
            {
                // Because both damper names share _hasDamper, reading HasInletDamper here gives
                // the new value whichever name changed.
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
            else if (propertyName == nameof(UsePreFilter))
            {
                if (UsePreFilter)
                {
                    Data.InletPreFilter = Helper.QueryPrefilterG4(
                        new ComponentUnitTypeCondition(typeof(Filter.Specification), Owner.Type.Current));
                }
                else
                {
                    Data.InletPreFilter = null;
                }
            }
            else if (propertyName == nameof(Roof) || propertyName == nameof(Regulator))
            {
                // Only a DIGIREG regulator gets placement limits; other regulator types are left
                // unchanged.
                var digiSpec = Regulator?.Specification as G9.DIGIREG.Specification;
                if (digiSpec != null)
                {
                    if ((Roof == null))
                    {
                        // Without a roof, placements A, C and D are allowed.
                        digiSpec.AllowedRegulatorPlacements = new[] { RegulatorPlacement.A, RegulatorPlacement.C, RegulatorPlacement.D };
                    }
                    else
                    {
                        // With a roof, the allowed list becomes a one-element array holding the
                        // enum's default value, and the placement is set to A explicitly.
                        digiSpec.AllowedRegulatorPlacements = new RegulatorPlacement[1];
                        digiSpec.SetValue(Helper.RegulatorPlacementProperty, RegulatorPlacement.A);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to dynamic property changes. Air mixing and circulation are kept mutually
        /// exclusive, the exterior flag attaches or drops a roof, and a non-standard design turns
        /// off dismountability. A mixing or circulation change also re-sets the recuperator.
        /// </summary>
        protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            var reinit = false;
            // Turning air mixing on switches circulation off. Turning it off leaves circulation as
            // it is.
            if (property == Helper.HasAirMixingProperty)
            {
                reinit = true;
                if (Helper.HasAirMixing(this))
                {
                    Helper.SetHasCirculation(this, false);
                }
            }
            else if (property == Helper.HasCirculationProperty)
            {
                reinit = true;
                if (Helper.HasCirculation(this))
                {
                    Helper.SetHasAirMixing(this, false);
                }

                // With dampers fitted, they are removed and added again, so the damper components
                // are rebuilt for the new circulation setting.
                if (Data != null && HasInletDamper)
                {
                    Data.RemoveDampers();
                    Data.AddDampers();
                }
            }
            else if (property == Helper.ExteriorDesignProperty)
            {
                if (!this.Is(Helper.ExteriorDesignProperty))
                {
                    Roof = null;
                }
                else
                {
                    Roof = Helper.DataSource.Query<Product>().First(p => this.IsValidRoof(p.Specification as LorsaRa.Products.HVAC.Components.Roof.Specification)).CloneOrDefault();
                }
            }
            else if (property == Helper.UnitDesignProperty)
            {
                // Keeps IsDismountable false outside the standard design, matching
                // SettingsProperties, which offers that setting only for the standard design.
                if (UnitDesign != UnitDesign.StandardDesign)
                {
                    SetValue(Helper.IsDismountableProperty, false);
                }
            }

            // Mixing and circulation both change the recuperator. It is told whether either is on
            // and then set again on its own component.
            if (reinit)
            {
                if (Data != null && Data.Recuperator != null && Data.Recuperator.Specification != null)
                {
                    (Data?.Recuperator?.Specification as LorsaRa.Products.HVAC.Components.Recuperator.Specification).UnitHasMixingOrCirculation = Helper.HasAirMixing(this) || Helper.HasCirculation(this);

                    Data.Recuperator.Specification.Set(Data.Recuperator, true);
                }
            }
        }

        /// <summary>
        /// Builds the unit type, the price list key or the regulator-selection key. Every result
        /// starts with "Duovent Compact RV" and the size. The regulator key stops after heater and
        /// cooler; the others go on with options, filters, regulation, flange, design code and
        /// IP55. It returns an empty string when Data or Owner is missing.
        /// </summary>
        private string CreateTypeOrPriceListKey(bool type, bool usedForRegulatorSelection)
        {
            var data = Data;
            var p = Owner;
            if (data.IsNull() || p.IsNull())
                return string.Empty;

            // Example full string for size 3000 with a thermal recuperator, electric heater before
            // a water cooler, air mixing, dampers and G4/M5 filters: "Duovent Compact RV 3000 T DI
            // DCC MX KL G4/M5", then regulation text, a space, the flange value and the design
            // code.
            var typeString = new System.Text.StringBuilder();

            typeString.Append("Duovent Compact RV");
            typeString.Append(" " + UnitSize.ToString());
            // The recuperator letter (T, E or S) is left out of the regulator key. Any other
            // configuration value adds nothing.
            if (!usedForRegulatorSelection)
            {

                if (data?.Recuperator?.Specification is Recuperator.Specification recuperatorSpecification)
                {
                    switch (recuperatorSpecification.Configuration)
                    {
                        case Recuperator.Configuration.Thermal:
                            typeString.Append(" T");
                            break;
                        case Recuperator.Configuration.Enthalpic:
                            typeString.Append(" E");
                            break;
                        case Recuperator.Configuration.Sorption:
                            typeString.Append(" S");
                            break;
                    }
                }
            }
            // When Helper.IsCoolerBeforeHeater holds, the cooler code is written before the heater
            // code. The regulator key always takes the else branch, so it lists the heater first
            // and matches DIGIREG names such as "… 1800 DI DX".
            if (Helper.IsCoolerBeforeHeater(data) && !usedForRegulatorSelection)
            {
                var cooler = data.Cooler;
                if (cooler != null)
                {
                    if (cooler.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)
                    {
                        // Inside this branch usedForRegulatorSelection is already false, so the
                        // reversible flag alone decides between "DXr" and "DX".
                        if (!usedForRegulatorSelection && (cooler.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification).IsReversible)
                        {
                            typeString.Append(" DXr");
                        }
                        else
                        {
                            typeString.Append(" DX");
                        }
                    }
                    else if (cooler.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
                    {
                        typeString.Append(" DCC");
                    }
                }
                var heater = data.Heater;
                if (heater != null)
                {
                    if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                    {
                        typeString.Append(" DI");
                    }
                    else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                    {
                        // Water heaters get their code from the helper. The type flag is passed
                        // through, so this is where the type and price list key can differ.
                        Helper.AddWaterHeaterTypeSufix(typeString, heater, type, false);
                    }
                    else if(heater.Specification != null)
                        throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
                }
            }
            else
            {
                // Heater first, then cooler. This order is used for the regulator key and for
                // units whose cooler does not come first. A heater specification of another known
                // kind throws NotSupportedException, while a heater with no specification adds
                // nothing.
                var heater = data.Heater;
                if (heater != null)
                {
                    if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                    {
                        typeString.Append(" DI");
                    }
                    else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                    {
                        Helper.AddWaterHeaterTypeSufix(typeString, heater, type,false);
                    }
                    else if (heater.Specification != null)
                        throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
                }
                var cooler = data.Cooler;
                if (cooler != null)
                {
                    if (cooler.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)
                    {
                        // For the regulator key usedForRegulatorSelection is true, so a reversible
                        // evaporator still writes "DX". This keeps one DIGIREG entry for both DX
                        // kinds.
                        if (!usedForRegulatorSelection && (cooler.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification).IsReversible)
                        {
                            typeString.Append(" DXr");
                        }
                        else
                        {
                            typeString.Append(" DX");
                        }

                    }
                    else if (cooler.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
                    {
                        typeString.Append(" DCC");
                    }
                }
            }
            // The regulator key ends here with size, heater and cooler only, e.g. "Duovent Compact
            // RV 800 DI DCC".
            if (usedForRegulatorSelection)
            {
                //used for regulator selection
                return typeString.ToString();
            }

            // Mixing and circulation are mutually exclusive in DoOnPropertyChanged, so normally at
            // most one of " MX" and " C" is added.
            if (Helper.HasAirMixing(this))
            {
                typeString.Append(" MX");
            }
            if (Helper.HasCirculation(this))
            {
                typeString.Append(" C");
            }
            if (HasInletDamper)
            {
                typeString.Append(" KL");
            }
            // Filter classes are written only when both inlet and exhaust filters exist. The
            // pattern is "inlet/exhaust", or "prefilter+inlet/exhaust" with a prefilter, e.g. "
            // G4+M5/M5".
            if (!data.InletFilter.IsNull() && !data.ExhaustFilter.IsNull())
            {

                var spec1 = data.InletFilter.Specification as G3.DuoventCompactRV2018.Filter.Specification;
                var spec2 = data.ExhaustFilter.Specification as G3.DuoventCompactRV2018.Filter.Specification;
                if (data.InletPreFilter.IsNull())
                {
                    typeString.Append($" {spec1.FiltrationClass}/{spec2.FiltrationClass}");
                }
                else
                {
                    var spec3 = data.InletPreFilter.Specification as G3.DuoventCompactRV2018.Filter.Specification;
                    typeString.Append($" {spec3.FiltrationClass}+{spec1.FiltrationClass}/{spec2.FiltrationClass}");
                }
            }
            var regulationInfo = Helper.GetRegulationString(Regulator);
            if (regulationInfo != null)
            {
                typeString.Append(regulationInfo);
            }
            // The flange value always follows a space. This is why every heater/cooler substring
            // checked in SetToOwner can rely on a trailing space.
            typeString.Append(" ");
            typeString.Append(FlangeConfiguration.ToString());


            // The helper appends the design code to the same builder. An exterior unit then ends
            // with " IP55".
            Helper.AddUnitDesignCode(this, typeString);

            if (Is(Helper.ExteriorDesignProperty))
            {
                typeString.Append(" IP55");
            }
            

            return typeString.ToString();
        }

        /// <summary>
        /// Weight is the table entry for size, heater configuration and mixing, plus the DIGIREG
        /// weight, plus the roof pack weight if this unit's own roof is fitted. The result is
        /// stored on the owner.
        /// </summary>
        private void UpdateWeight()
        {
            var heaterConfig = _unitWeightProvider.GetHeaterConfig(this);

            var hasAirMixOrCirc = Helper.HasAirMixing(this) || Helper.HasCirculation(this);
            // Construction and construction design are the same for every entry in the table, so
            // only size, heater configuration and mixing choose the value. A size missing from the
            // table depends on how WeightProvider handles unknown keys.
            var wKey = new WeightKey(UnitSize, heaterConfig,
                Construction /*all the same*/,
                ConstructionDesign.FloorDesign/*all the same*/,
                hasAirMixOrCirc);
            // Example: size 1800 with heater and cooler and no mixing reads 310.0 from the table,
            // then the DIGIREG weight is added.
            var weight = _unitWeightProvider.GetWeight(wKey) + _unitWeightProvider.GetDigiregWeight(this);

            if (Roof?.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Roof.Specification roof)
            {
                // The roof key only asks whether both heater and cooler are present. Mixing or
                // circulation count together as the mixing flag. Continuing the example with roof
                // type A, key (1800, true, false) adds 58, giving 368 plus the DIGIREG weight.
                var key = new RoofWeightKey(UnitSize, heaterConfig == HeaterConfig.HeaterAndCooler, hasAirMixOrCirc);
                if (roof.RoofType == RoofType.A)
                {
                    // Type A reads the A table and any other roof type reads the B table. The
                    // dictionary indexer throws KeyNotFoundException for a size not in the roof
                    // tables.
                    weight += _roofpackAWeights[key];
                }
                else
                {
                    weight += _roofpackBWeights[key];
                }
            }

            Helper.SetWeight(Owner, weight);
        }

        #region Generator

        /// <summary>
        /// Produces variants of a unit by cloning its product and specification and swapping heater
        /// and cooler according to each option set.
        /// </summary>
        public class Generator : VariantGeneratorBase
        {
            public Generator(Product original, IDataSource dataSource) : base(original, dataSource)
            {
            }

            public override UnitType UnitType
            {
                get { return UnitType.Recuperation; }
            }

            /// <summary>
            /// Adds eight vertical combinations: water heater, no heater or electric heater, each
            /// with direct evaporator, water cooler or no cooler. Electric heater without a cooler
            /// is not among them.
            /// </summary>
            protected override void FillAllOptions(HashSet<Options> possibleVariants)
            {
                possibleVariants.Add(new Options()
                {
                    Construction = Construction.Vertical,
                    Heater = Options.HeaterType.WaterHeater,
                    Cooler = Options.CoolerType.DirectEvaporator
                });

                possibleVariants.Add(new Options()
                {
                    Construction = Construction.Vertical,
                    Heater = Options.HeaterType.WaterHeater,
                    Cooler = Options.CoolerType.WaterCooler
                });

                possibleVariants.Add(new Options()
                {
                    Construction = Construction.Vertical,
                    Heater = Options.HeaterType.WaterHeater,
                    Cooler = Options.CoolerType.NoCooler
                });

                possibleVariants.Add(new Options()
                {
                    Construction = Construction.Vertical,
                    Heater = Options.HeaterType.NoHeater,
                    Cooler = Options.CoolerType.DirectEvaporator
                });

                possibleVariants.Add(new Options()
                {
                    Construction = Construction.Vertical,
                    Heater = Options.HeaterType.NoHeater,
                    Cooler = Options.CoolerType.WaterCooler
                });

                possibleVariants.Add(new Options()
                {
                    Construction = Construction.Vertical,
                    Heater = Options.HeaterType.NoHeater,
                    Cooler = Options.CoolerType.NoCooler
                });

                possibleVariants.Add(new Options()
                {
                    Construction = Construction.Vertical,
                    Heater = Options.HeaterType.ElectricHeater,
                    Cooler = Options.CoolerType.DirectEvaporator
                });

                possibleVariants.Add(new Options()
                {
                    Construction = Construction.Vertical,
                    Heater = Options.HeaterType.ElectricHeater,
                    Cooler = Options.CoolerType.WaterCooler
                });
            }

            /// <summary>
            /// Builds one variant. The specification is cloned under suppression, bypass is forced
            /// on, and heater and cooler are replaced with the first data source products that
            /// match the source specification's conditions. First throws when none matches.
            /// </summary>
            protected override Product CreateVariant(Options options)
            {
                // The product is cloned without its specification, and the specification is cloned
                // separately with the shared CloningContext. This lets the clone's components be
                // changed before it is attached.
                var result = Original.CloneWithoutSpecification();

                var sourceSpec = Original.Specification as Specification;
                var spec = Original.Specification.CloneWithContext(CloningContext) as Specification;

                // Component changes run under suppression so they do not each start a
                // specification set. Bypass is switched on for every variant.
                using (spec.SuppressSpecificationSet())
                {
                    (spec.Data.Recuperator.Specification as Recuperator.Specification).HasBypass = true;

                    // For ElectricHeater no branch runs, so the heater cloned from the original
                    // stays as it was.
                    if (options.Heater == Options.HeaterType.NoHeater)
                    {
                        spec.Data.Heater = null;
                    }
                    else if (options.Heater == Options.HeaterType.WaterHeater)
                    {
                        // Conditions come from the source specification, so matching uses the
                        // original size and owner type.
                        var condition = sourceSpec.WaterHeaterCondition;

                        spec.Data.Heater = DataSource.Query<Product>()
                                .First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);
                    }

                    if (options.Cooler == Options.CoolerType.DirectEvaporator)
                    {
                        var condition = sourceSpec.DirectEvaporatorCondition;

                        spec.Data.Cooler = DataSource.Query<Product>()
                                .First(p => condition.IsSatisfied(p as Product)).CloneWithContext(CloningContext);
                    }
                    else if (options.Cooler == Options.CoolerType.WaterCooler)
                    {
                        var condition = sourceSpec.WaterCoolerCondition;
                        spec.Data.Cooler = DataSource.Query<Product>()
                                .First(p => condition.IsSatisfied(p as Product)).CloneWithContext(CloningContext);
                    }
                    else if (options.Cooler == Options.CoolerType.NoCooler)
                    {
                        spec.Data.Cooler = null;
                    }
                    }
                 // The specification is attached only after all component changes, once the
                 // suppression scope has ended.
                 result.Specification = spec;

                return result;
            }
        }
        #endregion

        #region Activator

        /// <summary>
        /// Restores a specification from the values Serialize writes.
        /// </summary>
        public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
        {
            /// <summary>
            /// The size must be read before construction because the constructor is the only place
            /// that sets it.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification(data.GetPropertyValue<int>(nameof(UnitSize)));
            }

            /// <summary>
            /// Writes the backing fields directly after the base properties, so neither setter
            /// runs. A missing "HasDamper" value reads as false.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                (item as Specification)._flangeConfiguration = (TypeOfFlangeConfiguration)data.GetPropertyValue(nameof(FlangeConfiguration));
                (item as Specification)._hasDamper = data.GetPropertyValue<bool>("HasDamper", false);
            }
        }

        #endregion

        #region digireg generator data

        /// <summary>
        /// DIGIREG variants for size 800, one per name. The names follow the same "Duovent Compact
        /// RV size heater cooler" layout as the regulator key. Electric-heater ("DI") entries
        /// differ in the second argument and a non-null fifth argument; "DC" entries set the
        /// fifteenth and eighteenth arguments, which are null elsewhere.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData800()
        {
            // Size 800 uses "TF24" and "CM24" in the sixteenth and seventeenth arguments. The
            // larger sizes use "LF24" and "LM24A".
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 800",
                "M1-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "TF24",
                "CM24",
                null,
                Helper.RevolutionControl.VAV);

            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 800 DI",
                "M1-E8-2",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "TF24",
                "CM24",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 800 DI DCC",
                "M1-E8-2",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "TF24",
                "CM24",
                null,
                Helper.RevolutionControl.VAV);   
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 800 DI DX",
                "M1-E8-2",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "TF24",
                "CM24",
                null,
                Helper.RevolutionControl.VAV);

            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 800 DC",
                "M1-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "TF24",
                "CM24",
                "ESU C40-V1.0 B",
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 800 DC DCC",
                "M1-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "TF24",
                "CM24",
                "ESU C40-V1.0 B",
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 800 DCC",
                "M1-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "TF24",
                "CM24",
                null,
                Helper.RevolutionControl.VAV);    
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 800 DX",
                "M1-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "TF24",
                "CM24",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 800 DC DX",
                "M1-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "TF24",
                "CM24",
                "ESU C40-V1.0 B",
                Helper.RevolutionControl.VAV);
        }

        /// <summary>
        /// DIGIREG variants for size 1800, with the same pattern of arguments as size 800 except
        /// the per-size values.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData1800()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 1800",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 1800 DI",
                "M3-E8-2",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 1800 DI DX",
                "M3-E8-2",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 1800 DI DCC",
                "M3-E8-2",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 1800 DC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V1.0 B",
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 1800 DC DCC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V1.0 B",
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 1800 DCC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 1800 DX",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            // This "DC DX" entry's eighteenth argument differs from the other "DC" entries of this
            // size.
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 1800 DC DX",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V1.6 B",
                Helper.RevolutionControl.VAV);
        }

        /// <summary>
        /// DIGIREG variants for size 3000. Electric-heater entries use "M3-E15" as the second
        /// argument.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData3000()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 3000",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 3000 DI",
                "M3-E15",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 3000 DI DCC",
                "M3-E15",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 3000 DI DX",
                "M3-E15",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 3000 DC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V1.0 B",
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 3000 DC DCC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V1.0 B",
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 3000 DCC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 3000 DX",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            // As for size 1800, the "DC DX" entry's eighteenth argument differs from the other
            // "DC" entries of this size.
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 3000 DC DX",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V1.6 B",
                Helper.RevolutionControl.VAV);
        }

        /// <summary>
        /// DIGIREG variants for size 4200. All three "DC" entries share the same eighteenth
        /// argument.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData4200()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 4200",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 4200 DI",
                "M3-E15",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 4200 DI DCC",
                "M3-E15",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 4200 DI DX",
                "M3-E15",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 4200 DC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V2.5 B",
                Helper.RevolutionControl.VAV);

            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 4200 DC DCC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V2.5 B",
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 4200 DCC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 4200 DX",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 4200 DC DX",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V2.5 B",
                Helper.RevolutionControl.VAV);
        }

        /// <summary>
        /// DIGIREG variants for size 6000. Electric-heater entries use "M3-E24" as the second
        /// argument.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData6000()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 6000",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 6000 DI",
                "M3-E24",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 6000 DI DCC",
                "M3-E24",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 6000 DI DX",
                "M3-E24",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 6000 DC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V6.3 B",
                Helper.RevolutionControl.VAV);

            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 6000 DC DCC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V6.3 B",
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 6000 DCC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 6000 DX",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);

            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 6000 DC DX",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V6.3 B",
                Helper.RevolutionControl.VAV);
        }

        /// <summary>
        /// DIGIREG variants for size 7800. Electric-heater entries use "M3-E36", and the "DC DCC"
        /// entry comes last.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData7800()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 7800",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 7800 DI",
                "M3-E36",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 7800 DI DCC",
                "M3-E36",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 7800 DI DX",
                "M3-E36",
                "EC Motor",
                "EC Motor",
                "DTS PSA 100/1500",
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 7800 DC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V6.3 B",
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 7800 DCC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 7800 DX",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                null,
                "LF24",
                "LM24A",
                null,
                Helper.RevolutionControl.VAV);
            
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 7800 DC DX",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V6.3 B",
                Helper.RevolutionControl.VAV);
                
            yield return G9.DIGIREG.Generator.CreateData<Specification>(
                "Duovent Compact RV 7800 DC DCC",
                "M3-Vx",
                "EC Motor",
                "EC Motor",
                null,
                "DTS PSA 100/1500",
                "DTS PSA 30/300",
                "DTS PSA 30/300",
                "TGCU 3",
                "LCD Panel",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU M3",
                "TGCU MP3",
                "LF24",
                "LM24A",
                "ESU C40-V6.3 B",
                Helper.RevolutionControl.VAV);
        }
        #endregion

        /// <summary>
        /// Fills the heater/cooler orders that SetToOwner keeps. Each entry is a pair of codes
        /// followed by a space and is matched as a substring of the owner's current type.
        /// </summary>
        private static void InitValidConfigurations()
        {
            _validVerticalConfiguration = new HashSet<string>();
            // Heater code before a non-reversible DX cooler.
            _validVerticalConfiguration.Add("DI DX ");
            _validVerticalConfiguration.Add("DCA DX ");
            _validVerticalConfiguration.Add("DCB DX ");

            // A reversible evaporator ("DXr") may come before the heater.
            _validVerticalConfiguration.Add("DXr DI ");
            _validVerticalConfiguration.Add("DXr DCA ");
            _validVerticalConfiguration.Add("DXr DCB ");

            // Heater code before a water cooler ("DCC").
            _validVerticalConfiguration.Add("DI DCC ");
            _validVerticalConfiguration.Add("DCA DCC ");
            _validVerticalConfiguration.Add("DCB DCC ");
        }

        /// <summary>
        /// Fills 36 weights: six sizes, three heater configurations, and mixing off or on. All use
        /// Vertical and FloorDesign, the only values UpdateWeight asks for.
        /// </summary>
        private static void InitUnitWeightProvider()
        {
            _unitWeightProvider = new WeightProvider();

            // For each size, entries are set in this order: none, heater or cooler, heater and
            // cooler, first without and then with mixing. For example, size 800 gives 139, 143,
            // 175, 156, 160, 182.
            _unitWeightProvider.SetWeight(
                new WeightKey(
                800,
                HeaterConfig.NoHeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 139.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                800,
                HeaterConfig.HeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 143.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                800,
                HeaterConfig.HeaterAndCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 175.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                800,
                HeaterConfig.NoHeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 156.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                800,
                HeaterConfig.HeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 160.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                800,
                HeaterConfig.HeaterAndCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 182.0);
            /////////////////////////////////////V1800
            _unitWeightProvider.SetWeight(
               new WeightKey(
                1800,
               HeaterConfig.NoHeaterOrCooler,
               Construction.Vertical,
               ConstructionDesign.FloorDesign,
               false), 267.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                1800,
                HeaterConfig.HeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 272.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                1800,
                HeaterConfig.HeaterAndCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 310.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                1800,
                HeaterConfig.NoHeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 291.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                1800,
                HeaterConfig.HeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 296.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                1800,
                HeaterConfig.HeaterAndCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 332.0);
            /////////////////////////////////////////////////////V3000
            _unitWeightProvider.SetWeight(
              new WeightKey(
              3000,
              HeaterConfig.NoHeaterOrCooler,
              Construction.Vertical,
              ConstructionDesign.FloorDesign,
              false), 328.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                3000,
                HeaterConfig.HeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 334.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                3000,
                HeaterConfig.HeaterAndCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 375.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                3000,
                HeaterConfig.NoHeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 356.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                3000,
                HeaterConfig.HeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 362.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                3000,
                HeaterConfig.HeaterAndCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 402.0);
            //////////////////////////////////V4200
            _unitWeightProvider.SetWeight(
              new WeightKey(
              4200,
              HeaterConfig.NoHeaterOrCooler,
              Construction.Vertical,
              ConstructionDesign.FloorDesign,
              false), 420.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                4200,
                HeaterConfig.HeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 430.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                4200,
                HeaterConfig.HeaterAndCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 470.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                4200,
                HeaterConfig.NoHeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 443.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                4200,
                HeaterConfig.HeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 453.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                4200,
                HeaterConfig.HeaterAndCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 505.0);
            /////////////////////////////////////V6000
            _unitWeightProvider.SetWeight(
                new WeightKey(
                6000,
                HeaterConfig.NoHeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 579.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                6000,
                HeaterConfig.HeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 592.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                6000,
                HeaterConfig.HeaterAndCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 650.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                6000,
                HeaterConfig.NoHeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 620.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                6000,
                HeaterConfig.HeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 633.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                6000,
                HeaterConfig.HeaterAndCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 685.0);

            /////////////////////////////////////V7800
            _unitWeightProvider.SetWeight(
                new WeightKey(
                7800,
                HeaterConfig.NoHeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 715.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                7800,
                HeaterConfig.HeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 732.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                7800,
                HeaterConfig.HeaterAndCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                false), 795.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                7800,
                HeaterConfig.NoHeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 760.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                7800,
                HeaterConfig.HeaterOrCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 777.0);

            _unitWeightProvider.SetWeight(
                new WeightKey(
                7800,
                HeaterConfig.HeaterAndCooler,
                Construction.Vertical,
                ConstructionDesign.FloorDesign,
                true), 849.0);
        }

        /// <summary>
        /// Fills the A and B roof tables for the six sizes. Each call stores four weights for one
        /// size.
        /// </summary>
        private static void InitRoofWeights()
        {
            _roofpackAWeights = new Dictionary<RoofWeightKey, double>();
            _roofpackBWeights = new Dictionary<RoofWeightKey, double>();

            // Example: for size 800 roof A, 34 is without cooling-and-heating and without mixing,
            // 41 with mixing only, 44 with cooling-and-heating only, and 50 with both.
            SetRoofpackAWeights(800, 34, 41, 44, 50);
            SetRoofpackAWeights(1800, 47, 55, 58, 66);
            SetRoofpackAWeights(3000, 56, 60, 69, 73);
            SetRoofpackAWeights(4200, 66, 81, 81, 95);
            SetRoofpackAWeights(6000, 76, 93, 93, 110);
            SetRoofpackAWeights(7800, 83, 101, 102, 120);

            // The B table uses the same key order with larger values. For size 800 these are 58,
            // 71, 74 and 86.
            SetRoofpackBWeights(800, 58, 71, 74, 86);
            SetRoofpackBWeights(1800, 84, 99, 102, 118);
            SetRoofpackBWeights(3000, 100, 113, 122, 134);
            SetRoofpackBWeights(4200, 127, 152, 152, 171);
            SetRoofpackBWeights(6000, 151, 179, 179, 208);
            SetRoofpackBWeights(7800, 167, 198, 199, 229);
        }

        /// <summary>
        /// Stores m1 to m4 under the four combinations of (cooling-and-heating, mixing): (false,
        /// false), (false, true), (true, false), (true, true). Writing an existing key replaces its
        /// value.
        /// </summary>
        private static void SetRoofpackAWeights(
            int size,
            double m1,
            double m2,
            double m3,
            double m4)
        {
            _roofpackAWeights[new RoofWeightKey(size, hasAirCoolingAndHeating: false, hasAirMixing: false)] = m1;
            _roofpackAWeights[new RoofWeightKey(size, hasAirCoolingAndHeating: false, hasAirMixing: true)] = m2;
            _roofpackAWeights[new RoofWeightKey(size, hasAirCoolingAndHeating: true, hasAirMixing: false)] = m3;
            _roofpackAWeights[new RoofWeightKey(size, hasAirCoolingAndHeating: true, hasAirMixing: true)] = m4;
        }

        /// <summary>
        /// Same layout as SetRoofpackAWeights, for the B table.
        /// </summary>
        private static void SetRoofpackBWeights(
            int size,
            double m1,
            double m2,
            double m3,
            double m4)
        {
            _roofpackBWeights[new RoofWeightKey(size, hasAirCoolingAndHeating: false, hasAirMixing: false)] = m1;
            _roofpackBWeights[new RoofWeightKey(size, hasAirCoolingAndHeating: false, hasAirMixing: true)] = m2;
            _roofpackBWeights[new RoofWeightKey(size, hasAirCoolingAndHeating: true, hasAirMixing: false)] = m3;
            _roofpackBWeights[new RoofWeightKey(size, hasAirCoolingAndHeating: true, hasAirMixing: true)] = m4;
        }

        /// <summary>
        /// Dictionary key for roof weights. As a struct without its own Equals, it compares by
        /// field values through ValueType equality, so a freshly built key finds an entry stored
        /// under equal values.
        /// </summary>
        public struct RoofWeightKey
        {
            public RoofWeightKey(
                int size,
                bool hasAirCoolingAndHeating,
                bool hasAirMixing)
            {
                Size = size;
                HasAirCoolingAndHeating = hasAirCoolingAndHeating;
                HasAirMixing = hasAirMixing;
            }

            public int Size { get; }

            /// <summary>
            /// Set from heaterConfig == HeaterConfig.HeaterAndCooler in UpdateWeight, so a unit
            /// with only a heater or only a cooler uses the false entries.
            /// </summary>
            public bool HasAirCoolingAndHeating { get; }

            /// <summary>
            /// UpdateWeight sets this flag when either air mixing or circulation is on.
            /// </summary>
            public bool HasAirMixing { get; set; }
        }
    }
}
