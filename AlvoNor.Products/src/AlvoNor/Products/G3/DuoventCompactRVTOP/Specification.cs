/*
 * Defines the specification for a family of vertical recuperation units that come in fixed sizes.
 * It shows their settings in the property grid and builds product conditions that pick matching
 * heaters, coolers, direct evaporators and filters. It also builds the unit type, price-list key
 * and regulator key strings, and keeps weights, filter contents, dampers and the heater/cooler
 * order in step whenever the specification is set to its owner. The static constructor fills
 * shared lookup tables used by every instance: valid heater/cooler orders and a weight table keyed
 * by size and equipment. The nested Generator produces heater/cooler variants of a product, and
 * the nested Activator restores an instance from the keys that Serialize writes.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G3.DuoventCompactRVTOP.Filter;
using AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.Universal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DIGIREG = AlvoNor.Products.G9.DIGIREG;
using Universal = AlvoNor.Products.G9.Universal;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP
{
    /// <summary>
    /// Each instance is tied to one unit size fixed at construction. Most conditions, keys and
    /// tables below branch on that size, so a size change means creating a new specification rather
    /// than mutating this one.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, IVariantGeneratorSource, IProductGeneratorSource, ISpecificationWithConstruction,
        ISpecificationWithCameraViews, ISpecificationWithSiphon, ISpecificationWithValidDirectEvaporatorCircuitCounts
    {
        #region Public constants

        /// <summary>
        /// Exposes FlangeConfiguration as a sub-property of the product's specification in the
        /// Construction group; the value may be changed from the grid, since IsReadOnly is false.
        /// </summary>
        public static readonly IProperty FlangeConfigurationProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>
            (nameof(FlangeConfiguration), true, false, new ResourceValue<string>(nameof(AlvoNor.Products.Properties.Resources.FlangeConfiguration))))
        .Set(Metadata.Group, AlvoNor.Products.Properties.Resources.Group_Construction)
        .Set(Metadata.IsReadOnlyValueAccess, false).Set(Metadata.IsReadOnlyValue, true).Set(Metadata.IsReadOnly, false);

        /// <summary>
        /// Reaches the inlet filter through the path specification → Data → InletFilter, so the
        /// grid edits the filter product held in Data rather than a field of this class.
        /// </summary>
        public static readonly IProperty InletFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, LorsaRa.Products.Specifications.Specification.DataProperty), Data.InletFilterProperty)
                .Set(Metadata.IsReadOnlyValueAccess, false).Set(Metadata.IsReadOnlyValue, true).Set(Metadata.IsReadOnly, false)
                .Set(Metadata.Group, AlvoNor.Products.Properties.Resources.Inlet).Set(Metadata.Name, AlvoNor.Products.Properties.Resources.Filter);

        /// <summary>
        /// Same kind of path as the inlet filter, but ending at the exhaust filter and shown in the
        /// Outlet group.
        /// </summary>
        public static readonly IProperty ExhaustFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty,
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Specifications.Specification.DataProperty, Data.ExhaustFilterProperty))
                .Set(Metadata.IsReadOnlyValueAccess, false).Set(Metadata.IsReadOnlyValue, true).Set(Metadata.IsReadOnly, false)
                .Set(Metadata.Group, AlvoNor.Products.Properties.Resources.Outlet).Set(Metadata.Name, AlvoNor.Products.Properties.Resources.Filter);

        public static readonly IProperty HasOutletDamperProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>
            (nameof(HasInletDamper), true, false, new ResourceValue<string>(nameof(AlvoNor.Products.Properties.Resources.Damper))))
        .Set(Metadata.Group, AlvoNor.Products.Properties.Resources.Outlet);

        public static readonly IProperty HasInletDamperProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>
            (nameof(HasOutletDamper), true, false, new ResourceValue<string>(nameof(AlvoNor.Products.Properties.Resources.Damper))))
        .Set(Metadata.Group, AlvoNor.Products.Properties.Resources.Inlet);

        /// <summary>
        /// Heater product held in Data, shown in the Inlet group and listed first in
        /// SettingsProperties.
        /// </summary>
        public static readonly IProperty HeaterProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty,
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Specifications.Specification.DataProperty, Data.HeaterProperty))
                .Set(Metadata.Group, AlvoNor.Products.Properties.Resources.Inlet);

        /// <summary>
        /// Cooler product held in Data; it can be a water cooler or a direct evaporator (see
        /// CoolerCondition).
        /// </summary>
        public static readonly IProperty CoolerProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty,
            LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Specifications.Specification.DataProperty, Data.CoolerProperty))
                .Set(Metadata.Group, AlvoNor.Products.Properties.Resources.Inlet);

        /// <summary>
        /// Backed by UsePreFilter, which has no field of its own and is derived from whether Data
        /// holds an inlet pre-filter. SettingsProperties offers it only when UnitSize is above 800.
        /// </summary>
        public static readonly IProperty UsePrefilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>
            (nameof(UsePreFilter), true, false, new ResourceValue<string>("UsePreFilterG4")))
        .Set(Metadata.Group, AlvoNor.Products.Properties.Resources.Inlet);

        #endregion //Public constants

        #region Private members

        /// <summary>
        /// Cached regulator key from CreateTypeOrPriceListKey(false, true). IsValidRegulator fills
        /// it lazily and UpdateTypeAndPriceListKey refreshes it, so it follows component changes
        /// only after that refresh.
        /// </summary>
        private string _regulationConditionType;
        /// <summary>
        /// Backing field for FlangeConfiguration; the Activator writes it directly during load,
        /// bypassing the setter.
        /// </summary>
        private TypeOfFlangeConfiguration _flangeConfiguration;
        /// <summary>
        /// Single flag read and written by both HasInletDamper and HasOutletDamper, so setting
        /// either one changes both; it is serialized under the key "HasDamper".
        /// </summary>
        private bool _hasDamper;
        /// <summary>
        /// Readonly, set once in the constructor; it drives conditions, keys, filter contents,
        /// weights and the direct evaporator circuit counts.
        /// </summary>
        private readonly int _unitSize;

        /// <summary>
        /// Heater/cooler code sequences that SetToOwner accepts as already in the right order; it
        /// is shared by all instances and filled once by InitValidConfigurations.
        /// </summary>
        private static HashSet<string> _validVerticalConfiguration;
        /// <summary>
        /// Regulator generator shared across all instances. It is built on the first
        /// CreateGenerators call with that call's data source and reused on every later call.
        /// </summary>
        private static DIGIREG.Generator _digiregGenerator;
        /// <summary>
        /// Weight table shared by all instances; the static constructor fills it and UpdateWeight
        /// reads it.
        /// </summary>
        private static WeightProvider _weightProvider;

        #endregion //Private members

        #region Construction

        /// <summary>
        /// Runs once per type before any instance exists. The order matters: _weightProvider must
        /// be assigned before the SetWeights calls, because each of them writes into it.
        /// </summary>
        static Specification()
        {
            // Marks the inherited bypass property as read-only, but only when the metadata is read
            // for this specification type.
            Metadata.IsReadOnly.SetValue(HasBypassProperty.Metadata, true, typeof(Specification), null);

            // Fills the valid-order set before any SetToOwner call can consult it.
            InitValidConfigurations();

            _weightProvider = new WeightProvider();
            // Each call registers three weights for one size and one mixing/circulation state: no
            // heater or cooler, one of them, and both. For example, size 1800 without mixing or
            // circulation maps HeaterOrCooler to 335.
            SetWeights(800, false, 169d, 172d, 177d);
            SetWeights(800, true, 178d, 181d, 186d);
            SetWeights(1800, false, 330d, 335d, 342d);
            SetWeights(1800, true, 343d, 348d, 358d);
            SetWeights(3000, false, 391d, 397d, 405d);
            SetWeights(3000, true, 421d, 427d, 435d);
            SetWeights(4200, false, 499d, 511d, 527d);
            SetWeights(4200, true, 536d, 548d, 563d);
            SetWeights(6000, false, 639d, 652d, 672d);
            SetWeights(6000, true, 728d, 740d, 760d);
        }

        /// <summary>
        /// Only the size is stored here; everything else comes from the base class or, when
        /// loading, from the Activator, which passes the serialized "UnitSize" (0 when the key is
        /// missing).
        /// </summary>
        public Specification(int unitSize)
        {
            _unitSize = unitSize;
        }

        #endregion //Construction

        #region Public properties

        /// <inheritdoc />
        public override string Name
            => AlvoNor.Products.Properties.Resources.DuoventCompactRVTOP_SpecificationName;

        /// <inheritdoc />
        public override IEnumerable<IProperty> SettingsProperties
        {
            // Yields the settings in display order, built lazily on each enumeration. Several
            // entries depend on the current state, so the list can change after edits: the
            // pre-filter (size above 800), IsDismountable (standard design only), the reversible
            // flag (only with a direct evaporator) and the regulator's own settings (only when a
            // regulator specification exists).
            get
            {
                yield return HeaterProperty;
                yield return CoolerProperty;

                // With UnitSize 800 the pre-filter option is left out; any size above 800 shows
                // it.
                if (UnitSize > 800)
                    yield return UsePrefilterProperty;

                yield return InletFilterProperty;
                yield return ExhaustFilterProperty;

                // Passes the base settings through unchanged, except the roof property, which is
                // dropped because IsValidRoof accepts no roof for this unit.
                foreach (var property in base.SettingsProperties)
                {
                    if (property == RoofProperty)
                        continue;

                    yield return property;
                }

                yield return HasBypassProperty;
                yield return FlangeConfigurationProperty;
                yield return LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.FilterAccessProperty.Property);

                // Matches the UnitDesign handler in DoOnPropertyChanged, which resets
                // IsDismountable to false for any non-standard design, so the setting is hidden
                // whenever it cannot be true.
                if (this.Value<UnitDesign>(Helper.UnitDesignProperty) == UnitDesign.StandardDesign)
                    yield return LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.IsDismountableProperty.Property);

                yield return LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.HasAirMixingProperty.Property);
                yield return LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.HasCirculationProperty.Property);
                yield return LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, Helper.UnitDesignProperty.Property);

                yield return HasInletDamperProperty;
                yield return HasOutletDamperProperty;

                // The reversible flag is offered only once a direct evaporator is present in Data.
                if (Data?.DirectEvaporator != null)
                    yield return DirectEvaporatorIsReversibleProperty.Instance;

                // Re-roots each of the regulator's own settings under RegulatorProperty so that
                // they appear as nested properties of this unit.
                if (Regulator?.Specification is not null)
                {
                    var regulatorProperty = LorsaRa.Products.HVAC.Units.Specification.RegulatorProperty;
                    foreach (var regulatorSetting in Regulator.Specification.SettingsProperties)
                        yield return LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(regulatorProperty, regulatorSetting);
                }
            }
        }

        /// <summary>
        /// Hides the base Data with this unit's Data type. The `as` cast returns null if the base
        /// holds any other data type, which is why many callers use Data?.
        /// </summary>
        public new Data Data
        {
            get => base.Data as Data;
            set => base.Data = value;
        }

        /// <summary>
        /// Get heater condition depending on properties of this unit.
        /// </summary>
        public IConditionGroup<Product> HeaterCondition
            => new ConditionGroup<Product>(ElectricHeaterCondition, WaterHeaterCondition) { Operation = LogicalMultaryOperators.Or };

        /// <summary>
        /// Get electric heater condition depending on properties of this unit.
        /// </summary>
        public ICondition<Product> ElectricHeaterCondition
        {
            get
            {
                // The dashes on both sides keep sizes from matching inside other numbers: for
                // UnitSize 800 the text is "-800-", which a type containing "-1800-" does not
                // contain.
                string sizeText = $"-{UnitSize}-";
                // A product matches only if it is this family's electric heater and its current
                // type contains the size text; a null type is treated as an empty string and never
                // matches.
                return new PredicateCondition<Product>(p => p.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Electric.Specification && (p.Type?.Current ?? string.Empty).Contains(sizeText));
            }
        }

        /// <summary>
        /// Get water heater condition depending on properties of this unit.
        /// </summary>
        public ICondition<Product> WaterHeaterCondition
        {
            get
            {
                return new PredicateCondition<Product>(p =>
                {
                    if (!(p.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Water.Specification))
                        return false;

                    // Water heaters are matched on the unit type that Helper.UnitType extracts,
                    // and it must equal the size exactly: "1800" matches UnitSize 1800 and nothing
                    // else.
                    var unitType = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(unitType))
                        return false;

                    return UnitSize.ToString().Equals(unitType);
                });
            }
        }

        /// <summary>
        /// Get direct evaporator condition depending on properties of this unit.
        /// </summary>
        public ICondition<Product> DirectEvaporatorCondition
        {
            get
            {
                return new PredicateCondition<Product>(p =>
                {
                    if (!(p.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.DirectEvaporator.Specification))
                        return false;

                    // The direct evaporator must be this family's type, have a non-empty unit
                    // type, and that unit type must start with the size string. The unit's own
                    // owner must already have a type; before one is assigned, no evaporator
                    // matches.
                    var unitType = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(unitType))
                        return false;

                    if (string.IsNullOrEmpty(Owner.Type.CurrentOrDefault()))
                        return false;

                    // Verify sizes to match
                    if (!unitType.StartsWith(UnitSize.ToString()))
                        return false;

                    return true;
                });
            }
        }

        /// <summary>
        /// Get inlet filter condition depending on properties of this unit.
        /// </summary>
        public ICondition<Product> InletFilterCondition
            => new ComponentUnitTypeCondition(typeof(AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification), Owner.Type.Current);

        /// <summary>
        /// Get filter condition depending on properties of this unit.
        /// </summary>
        public ICondition<Product> ExhaustFilterCondition
        {
            get
            {
                // Combines, with a logical AND, the same unit-type match used for the inlet filter
                // and a predicate that narrows the choice further.
                var condition = new ConditionGroup<Product>(LogicalMultaryOperators.And);
                condition.Children.Add(new ComponentUnitTypeCondition(typeof(AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification), Owner.Type.Current));
                condition.Children.Add(new PredicateCondition<Product>(p =>
                {
                    // A product whose specification is not this family's filter becomes null here
                    // and is rejected.
                    var edtos = p.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;
                    if (edtos.IsNull())
                        return false;

                    // Unlike the inlet filter condition, this also requires the filter's unit type
                    // to equal the size string exactly.
                    if (Helper.UnitType(p) != UnitSize.ToString())
                        return false;

                    // Only the M5 and G4 filtration classes qualify for the exhaust side.
                    return edtos.FiltrationClass == FiltrationClasses.M5 || edtos.FiltrationClass == FiltrationClasses.G4;
                }));
                return condition;
            }
        }

        /// <summary>
        /// Get water cooler condition depending on properties of this unit.
        /// </summary>
        public ICondition<Product> WaterCoolerCondition
        {
            get
            {
                return new PredicateCondition<Product>(p =>
                {
                    if (!(p.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Cooler.Water.Specification))
                        return false;

                    var unitType = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(unitType))
                        return false;

                    return UnitSize.ToString().Equals(unitType);
                });
            }
        }

        /// <summary>
        /// Get cooler condition depending on properties of this unit.
        /// </summary>
        public IConditionGroup<Product> CoolerCondition
        {
            get
            {
                // The initializer sets Operation to Or after the constructor's And, so the group
                // is satisfied by either a water cooler or a direct evaporator that matches this
                // size.
                return new ConditionGroup<Product>(LogicalMultaryOperators.And)
                {
                    Operation = LogicalMultaryOperators.Or,
                    Children = { WaterCoolerCondition, DirectEvaporatorCondition },
                };
            }
        }

        /// <summary>
        /// Gets or sets the TypeOfFlangeConfiguration for configuration.
        /// </summary>
        public TypeOfFlangeConfiguration FlangeConfiguration
        {
            get => _flangeConfiguration;
            set
            {
                // The early return skips SetValue when nothing changed, so no change notification
                // is raised.
                if (_flangeConfiguration == value)
                    return;

                // Goes through SetValue rather than assigning the field directly, so the change is
                // reported under the name "FlangeConfiguration"; IsSetRequired lists that name.
                SetValue(nameof(FlangeConfiguration), value, ref _flangeConfiguration, true);
            }
        }

        /// <summary>
        /// Get valid flange configurations for this unit.
        /// </summary>
        public IEnumerable<TypeOfFlangeConfiguration> ValidFlangeConfigurations
        {
            // Returns every member of the enum, so SetToOwner falls back to the first member only
            // when the stored value is not a defined member, for example an out-of-range number
            // cast during load.
            get => Enum.GetValues(typeof(TypeOfFlangeConfiguration)).OfType<TypeOfFlangeConfiguration>();
        }

        /// <summary>
        /// Gets the size of the unit.
        /// </summary>
        public int UnitSize => _unitSize;

        /// <summary>
        /// Gets or sets a value indicating whether the inlet or outlet damper should be used.
        /// </summary>
        public bool HasInletDamper
        {
            // Returns the shared flag, so it always equals HasOutletDamper.
            get => _hasDamper;
            set
            {
                if (value == _hasDamper)
                    return;
                // The change is reported through SetValue while specification sets are suppressed.
                // DoOnPropertyChanged then adds or removes the dampers in Data.
                using (SuppressSpecificationSet(true))
                {
                    SetValue(nameof(HasInletDamper), value, ref _hasDamper, false);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the inlet or outlet damper should be used.
        /// </summary>
        public bool HasOutletDamper
        {
            // Same flag as HasInletDamper; only the property name in the change notification
            // differs.
            get => _hasDamper;
            set
            {
                if (value == _hasDamper)
                    return;
                using (SuppressSpecificationSet(true))
                {
                    SetValue(nameof(HasOutletDamper), value, ref _hasDamper, false);
                }
            }
        }

        /// <summary>
        /// This unit is built only vertically; the generator and the weight keys also use
        /// Construction.Vertical.
        /// </summary>
        public Construction Construction => Construction.Vertical;

        /// <summary>
        /// A single option, so no other construction can be chosen.
        /// </summary>
        public IEnumerable<Construction> ValidConstructions
        {
            get
            {
                yield return Construction.Vertical;
            }
        }

        public bool UsePreFilter
        {
            // No backing field: the value is true exactly when Data holds an inlet pre-filter, and
            // false when Data is null.
            get => Data?.InletPreFilter is not null;
            set
            {
                // Read once before the change so it can be compared and then passed to SetValue as
                // the old value.
                var usePreFilter = UsePreFilter;
                if (usePreFilter == value)
                    return;

                // The callback applies the new state. True queries a G4 pre-filter product for
                // this unit's type and stores it in Data; false removes the pre-filter, which in
                // turn flips the getter's result.
                SetValue(nameof(UsePreFilter), value, usePreFilter, usePreFilter =>
                {
                    if (usePreFilter)
                        Data.InletPreFilter = Helper.QueryPrefilterG4(new ComponentUnitTypeCondition(typeof(AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification), Owner.Type.Current));
                    else
                        Data.InletPreFilter = null;
                }, true);
            }
        }

        /// <summary>
        /// Only these two designs are offered. Any design other than standard makes the
        /// IsDismountable setting disappear and resets it to false.
        /// </summary>
        public IEnumerable<UnitDesign> AvailableUnitDesigns
        {
            get
            {
                yield return UnitDesign.StandardDesign;
                yield return UnitDesign.LacqueredDesign;
            }
        }

        #endregion //Public properties

        #region ISpecificationWithCameraViews

        /// <summary>
        /// Each drawing view maps to a fixed camera: front for the delineation view, left for
        /// elevation, and top for both the floor plan and the manipulation space.
        /// </summary>
        public CameraView DelineationView => CameraView.FrontView;

        public CameraView ElevationView => CameraView.LeftView;

        public CameraView FloorPlanView => CameraView.TopView;

        public CameraView ManipulationSpaceView => CameraView.TopView;

        /// <summary>
        /// Dimension tag groups drawn in the delineation view; the elevation and floor plan views
        /// below use smaller sets.
        /// </summary>
        public string[] DelineationViewDimensionTags
            => new[] { Helper.BoundingBoxGroup, Helper.WaterExhaustPortsGroup, Helper.WaterPortsGroup, Helper.AirPortsDescriptionGroup };

        public string[] ElevationViewDimensionTags
            => new[] { Helper.BoundingBoxGroup, Helper.WaterPortsGroup };

        public string[] FloorPlanViewDimensionTags
            => new[] { Helper.AirPortsGroup, Helper.AirPortsDescriptionGroup };

        #endregion //ISpecificationWithCameraViews

        #region ISpecificationWithSiphon

        public Tuple<string, int>[] RequiredSiphons
        {
            get
            {
                // One siphon entry without a cooler and a second one when a cooler is present,
                // each with a count of 1.
                if (Data.Cooler == null)
                    return new[] { new Tuple<string, int>("SF-P 300", 1) };
                return new[] { new Tuple<string, int>("SF-P 300", 1), new Tuple<string, int>("SF-P 400 PR", 1) };
            }
        }

        #endregion //ISpecificationWithSiphon

        #region ISpecificationWithValidDirectEvaporatorCircuitCounts

        public int[] ValidDirectEvaporatorCircuitCounts
        {
            get
            {
                // Size 800 allows only a single circuit; every larger size allows 1 to 4.
                if (UnitSize <= 800)
                    return new[] { 1 };
                return new[] { 1, 2, 3, 4 };
            }
        }

        #endregion //ISpecificationWithValidDirectEvaporatorCircuitCounts

        #region Public methods

        /// <summary>
        /// Try to determine whether an regulator specification is a valid choice for this unit type.
        /// </summary>
        /// <param name="specification">specification to check.</param>
        /// <returns>Returns <c>true</c> if specification regulator is a valid choice for this unit, <c>false</c> otherwise</returns>
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // the Universal regulator always fits.
            if (specification is Universal.Specification)
                return true;

            // Any regulator that is neither the universal kind nor this kind is rejected.
            var digireg = specification as DIGIREG.Specification;
            if (digireg is null)
                return false;

            // Without an owner or an owner type no key can be built yet, so every regulator of
            // this kind is accepted for now.
            var owner = Owner;
            if (owner == null || owner.Type is null)
                return true;

            // The regulator's unit type comes from its own owner product; an empty value can never
            // match a key, so the regulator is rejected.
            var digiregUnitType = Helper.DigiregUnitType(digireg.Owner);
            if (string.IsNullOrEmpty(digiregUnitType))
                return false;

            // Built lazily on the first check and reused afterwards; UpdateTypeAndPriceListKey
            // rebuilds it whenever the component connections change.
            _regulationConditionType ??= CreateTypeOrPriceListKey(false, true);

            if (_regulationConditionType is null)
                return false;

            // Both must agree: the regulator key (size plus heater and cooler codes) and the
            // specification type name that the regulator was generated for, so a regulator built
            // for another unit class with the same key text is rejected.
            return _regulationConditionType.Equals(digiregUnitType) && digireg.UnitSpecificationType == GetType().FullName;
        }

        /// <summary>
        /// Rebuilds all three strings from the current components: the cached regulator key, the
        /// owner's type (with type-specific details) and the price-list key. It does nothing until
        /// an owner exists.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            var owner = Owner;
            if (owner == null)
                return;

            // also update the string used to index the digiregs
            _regulationConditionType = CreateTypeOrPriceListKey(false, true);

            // Only this call passes type = true, which is forwarded to
            // Helper.AddWaterHeaterTypeSufix and so can change the water heater part of the
            // string.
            owner.Type = CreateTypeOrPriceListKey(true, false).Invariant();
            Helper.SetPriceListKey(owner, CreateTypeOrPriceListKey(false, false));
        }

        /// <summary>
        /// Hides the base CreateGenerator and returns this class's nested Generator, which varies
        /// the heater and the cooler.
        /// </summary>
        public new IVariantGenerator CreateGenerator(IDataSource dataSource)
            => new Generator(Owner, dataSource);

        void IProductGeneratorSource.CreateGenerators(IDataSource dataSource, List<IProductGenerator> generators)
        {
            // Built only once per process. Its variants cover sizes 800 to 7800, and each one is
            // enumerated lazily from its data method.
            if (_digiregGenerator is null)
            {
                _digiregGenerator = new DIGIREG.Generator(dataSource);
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData800());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData1800());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData3000());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData4200());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData6000());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData7800());
            }

            // The shared generator is appended on every call, so callers that pass the same list
            // twice get it twice.
            generators.Add(_digiregGenerator);
        }

        public override void OnActivated(IReader reader)
        {
            base.OnActivated(reader);

            // Runs after the base activation, so the port regions are rebuilt from the loaded
            // Data; it assumes Data is not null.
            this.Data.UpdatePortRegions();
        }

        /// <summary>
        /// Try to determine whether a specification is a valid choice for a mixing actuator.
        /// </summary>
        /// <param name="specification">specification to check.</param>
        /// <returns>Returns <c>true</c> if specification is a valid choice for a mixing actuator, <c>false</c> otherwise</returns>
        public override bool IsValidAirMixingActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            // Without a regulator no mixing actuator is valid.
            if (Regulator.IsNull())
                return false;

            if (Regulator.Specification is DIGIREG.Specification)
            {
                // Only this regulator kind has an actuator rule, and the actuator type string
                // depends on the size band: for example, 800 uses the first case, 1800 to 6000 the
                // second, and anything larger (such as 7800) the default. Every other regulator
                // returns false.
                switch (UnitSize)
                {
                    case <= 800:
                        return string.Equals(specification.Owner.Type.CurrentOrDefault(), "CM24-SR");
                    case <= 6000:
                        return string.Equals(specification.Owner.Type.CurrentOrDefault(), "LM24A-SR");
                    default:
                        return string.Equals(specification.Owner.Type.CurrentOrDefault(), "NM24A-SR");
                };
            }

            return false;
        }

        /// <summary>
        /// Try to determine whether a specification is a valid choice for a bypass actuator.
        /// </summary>
        /// <param name="specification">specification to check.</param>
        /// <returns>Returns <c>true</c> if specification is a valid choice for a bypass actuator, <c>false</c> otherwise</returns>
        public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            // No actuator is ever accepted for the bypass.
            return false;
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            // These key names must match the ones the Activator reads ("FlangeConfiguration",
            // "HasDamper", "UnitSize"); renaming one without the other breaks loading of saved
            // data.
            data.AddValueType(_flangeConfiguration, nameof(FlangeConfiguration));
            data.AddValueType(_hasDamper, "HasDamper");
            data.AddValueType(UnitSize, "UnitSize");
        }

        /// <summary>
        /// Try to determine whether a roof specification is a valid choice for this unit type.
        /// </summary>
        /// <param name="specification">specification to check.</param>
        /// <returns>
        /// Returns <c>true</c> if specification roof is a valid choice for this unit, <c>false</c> otherwise
        /// </returns>
        public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
        {
            // No roof specification is ever accepted for this unit.
            return false;
        }

        public void SwapHeaterAndCooler()
        {
            // Works on the editable component list, so the swap changes the real component order
            // in Data.
            IList<Product> list = Data.EnsureEditableComponents(true, false);
            int firstIndex = list.IndexOf(p => p.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Water.Specification
                                                                || p.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Electric.Specification, true);
            int secondIndex = list.IndexOf(p => p.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Cooler.Water.Specification
                                                                || p.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.DirectEvaporator.Specification, true);

            // The swap happens only when both a heater (water or electric) and a cooler (water or
            // direct evaporator) are found; otherwise the order stays as it is.
            if (firstIndex >= 0 && secondIndex >= 0)
            {
                // Suppressing specification sets keeps the reorder from starting a nested set
                // while SetToOwner is still running.
                using (SuppressSpecificationSet(true))
                    list.Swap(firstIndex, secondIndex);
            }

        }

        /// <summary>
        /// Builds an image key from the flange configuration name and a construction letter: H for
        /// horizontal, V otherwise. For a member named A with a vertical construction the key is
        /// "Flange_AV.PNG".
        /// </summary>
        public static string CreateFlangeConfigurationInfoKey(Construction construction, TypeOfFlangeConfiguration flangeConfiguration)
            => construction == Construction.Horizontal
            ? $"Flange_{flangeConfiguration}H.PNG"
            : $"Flange_{flangeConfiguration}V.PNG";

        #endregion //Public methods

        #region Protected methods

        /// <summary>
        /// Supplies the 3D appearance factory for this unit type.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory()
            => new Model3DFactory(this);

        protected override void UpdateComponentConnections()
        {
            base.UpdateComponentConnections();
            // The base first updates the component connections; the strings are then rebuilt, so
            // type, price key and regulator key reflect the new components.
            UpdateTypeAndPriceListKey();
        }

        /// <summary>
        /// Reports true for these property names (and for whatever the base reports), including the
        /// nested regulator and recuperator paths written as dotted strings.
        /// </summary>
        protected override bool IsSetRequired(EventArgs args, string propertyName)
            => propertyName == nameof(Construction) || propertyName == nameof(ConstructionDesign) || propertyName == nameof(UnitDesign)
                || propertyName == nameof(FlangeConfiguration) || propertyName == nameof(FilterAccess) || propertyName == "IsDismountable"
                || propertyName == "Regulator.AirQualitySensor" || propertyName == "Regulator.AirHumiditySensor" || propertyName == "Regulator.HygieneMinimum"
                || propertyName == "ExteriorDesign" || propertyName == "RecuperatorCharacteristic.Sealing" || base.IsSetRequired(args, propertyName);

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The preparations inside this block run with specification sets suppressed, so their
            // property changes do not each start a nested set before the base SetToOwner call.
            using (SuppressSpecificationSet(false))
            {
                // Makes sure a bypass actuator is present before anything else reads the component
                // set.
                Helper.EnsureBypassActuator(this);

                var validFlangeConfigurations = ValidFlangeConfigurations;

                // A flange value that is not a defined member of the enum falls back to the first
                // member.
                if (!validFlangeConfigurations.Contains(FlangeConfiguration))
                    this.FlangeConfiguration = validFlangeConfigurations.First();

                // The filter access options currently stored on the owner; this may be null before
                // the first set.
                var available = Owner.Value<FilterAccess[]>(Helper.AvailableFilterAccessProperty);

                // With a roof, the options are narrowed to a one-element array and the filter
                // access is forced to doors with hinges; without a roof, both options are offered
                // again when none or only one is stored.
                if (Roof != null)
                {
                    if (available == null || available.Length > 1)
                        available = new FilterAccess[1];
                    SetValue(Helper.FilterAccessProperty, FilterAccess.DoorsWithHinges);
                }
                else if (available == null || available.Length == 1)
                    available = new FilterAccess[] { FilterAccess.DoorsWithHinges, FilterAccess.RemovablePanel };

                SetValue(Helper.AvailableFilterAccessProperty, available);

            }

            // The base set runs after the preparations, outside the suppression block.
            base.SetToOwner(updateAppearances);

            string unitType = Owner?.Type?.Current;

            // Checks the owner type after the base call. The heater and cooler are swapped only
            // when both exist and the type contains none of the accepted sequences. For example, a
            // type containing "DI DX " stays as it is, while one with the electric heater code
            // following the cooler code is swapped.
            if (!string.IsNullOrEmpty(unitType) &&
                this.Data.Heater != null && this.Data.Cooler != null &&
                !_validVerticalConfiguration.Any(conf => unitType.Contains(conf)))
                SwapHeaterAndCooler();

            // Weight and filter contents are computed after the possible swap and after the base
            // set, so they see the final components.
            UpdateWeight();
            EnsureFilterContent();

            var recuStdData = Data?.Recuperator?.Specification?.Data as AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator.Data;
            if (recuStdData is not null)
            {
                // Registers the recuperation characteristic of this family's recuperator under the
                // name "RecuperatorCharacteristic" with both flag values; IsSetRequired matches
                // the nested name "RecuperatorCharacteristic.Sealing".
                RegisterSubChange(false, recuStdData.RecuperationCharacteristic, "RecuperatorCharacteristic");
                RegisterSubChange(true, recuStdData.RecuperationCharacteristic, "RecuperatorCharacteristic");
            }

            return true;
        }

        /// <summary>
        /// Handles the named properties after the base class has processed them; each handled case
        /// returns early, so at most one of them runs per change.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
            // Both damper names share one flag, so one handler adds or removes the dampers in Data
            // according to the new value.
            if (propertyName == nameof(HasInletDamper) || propertyName == nameof(HasOutletDamper))
            {
                if (Data is not null)
                {
                    if (HasInletDamper)
                        Data.AddDampers();
                    else
                        Data.RemoveDampers();
                }
                return;

            }
            // Same effect as the UsePreFilter setter's callback: it queries a G4 pre-filter for
            // this unit type, or clears it.
            if (propertyName == nameof(UsePreFilter))
            {
                if (UsePreFilter)
                    Data.InletPreFilter = Helper.QueryPrefilterG4(new ComponentUnitTypeCondition(typeof(AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification), Owner.Type.Current));
                else
                    Data.InletPreFilter = null;
                return;
            }

            // When a regulator of the DIGIREG kind is assigned, its allowed placements depend on
            // whether the unit has a roof.
            if (propertyName == nameof(Regulator))
            {
                if (Regulator?.Specification is DIGIREG.Specification digireg)
                {
                    // Without a roof, three placements are allowed and the current placement is
                    // left unchanged.
                    if (this.Roof == null)
                    {
                        digireg.AllowedRegulatorPlacements = new[] { RegulatorPlacement.A, RegulatorPlacement.C, RegulatorPlacement.D };
                        return;
                    }

                    // With a roof, only a one-element placement array is left and the placement is
                    // set to A.
                    digireg.AllowedRegulatorPlacements = new RegulatorPlacement[1];
                    digireg.SetValue(Helper.RegulatorPlacementProperty, RegulatorPlacement.A);
                }
            }
        }

        /// <summary>
        /// Handles dynamic properties. It keeps air mixing and circulation mutually exclusive,
        /// resets the dismountable option for non-standard designs, and passes the
        /// mixing/circulation state on to the recuperator.
        /// </summary>
        protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            // Set only by the mixing and circulation branches; it decides whether the recuperator
            // needs updating at the end.
            bool mixingOrCirculationStateChanged = false;

            if (property == Helper.HasAirMixingProperty)
            {
                mixingOrCirculationStateChanged = true;
                // Turning mixing on turns circulation off. Turning mixing off leaves circulation
                // as it is.
                if (Helper.HasAirMixing(this))
                    Helper.SetHasCirculation(this, false);
            }
            else if (property == Helper.HasCirculationProperty)
            {
                mixingOrCirculationStateChanged = true;
                // Turning circulation on turns mixing off.
                if (Helper.HasCirculation(this))
                    Helper.SetHasAirMixing(this, false);
                // When dampers are present, they are removed and added again, so that the damper
                // components are rebuilt after a circulation change.
                if (Data is not null && HasInletDamper)
                {
                    Data.RemoveDampers();
                    Data.AddDampers();
                }
            }
            else if (property == Helper.UnitDesignProperty)
            {
                // Any design other than standard cannot be dismountable, which matches
                // SettingsProperties hiding that option.
                if (this.Value<UnitDesign>(Helper.UnitDesignProperty) != UnitDesign.StandardDesign)
                    SetValue(Helper.IsDismountableProperty, false);
            }

            // The recuperator is told whether either mixing or circulation is active, and is then
            // set again to its product so that the change takes effect.
            if (mixingOrCirculationStateChanged && Data is not null && Data.Recuperator != null && Data.Recuperator.Specification is not null)
            {
                (Data?.Recuperator?.Specification as LorsaRa.Products.HVAC.Components.Recuperator.Specification).UnitHasMixingOrCirculation
                    = Helper.HasAirMixing(this) || Helper.HasCirculation(this);
                Data.Recuperator.Specification.Set(Data.Recuperator, true);
            }
        }

        #endregion //Protected methods

        #region Private methods

        /// <summary>
        /// Creates the unit type, the price list key or the key used for the regulator selection.
        /// </summary>
        /// <param name="type">if set to <c>true</c> the unit type is created.</param>
        /// <param name="usedForRegulatorSelection">if set to <c>true</c> only the part relevant for the regulator selection is created.</param>
        /// <returns></returns>
        private string CreateTypeOrPriceListKey(bool type, bool usedForRegulatorSelection)
        {
            // Builds one of three strings from the same parts. With type = true it builds the unit
            // type, with both flags false the price-list key, and with usedForRegulatorSelection =
            // true a short key of size plus heater and cooler codes only.
            Data data = Data;
            Product owner = Owner;

            // Without data or owner the result is an empty string. IsValidRegulator then caches
            // that empty string until the next UpdateTypeAndPriceListKey call.
            if (data.IsNull() || owner.IsNull())
                return string.Empty;

            StringBuilder builder = new StringBuilder();

            builder.Append("Duovent Compact RV");

            // The size follows the fixed name prefix, for example " 1800".
            builder.Append(" " + UnitSize.ToString());

            if (!usedForRegulatorSelection)
            {
                // Full strings add one recuperator letter: T for thermal, E for enthalpic, S for
                // sorption. Other configurations or recuperator types add nothing.
                if (data?.Recuperator?.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator.Specification duotosRecuperator)
                {
                    switch (duotosRecuperator.Configuration)
                    {
                        case AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator.Configuration.Thermal:
                            {
                                builder.Append(" T");
                                break;
                            }
                        case AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator.Configuration.Enthalpic:
                            {
                                builder.Append(" E");
                                break;
                            }
                        case AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator.Configuration.Sorption:
                            {
                                builder.Append(" S");
                                break;
                            }
                    }
                }
            }

            // The cooler-first order applies only to full strings. The regulator key always takes
            // the else branch, so it always lists the heater before the cooler and never uses the
            // reversible DX code.
            if (Helper.IsCoolerBeforeHeater(data) && !usedForRegulatorSelection)
            {
                //cooler...
                var coolerProduct = data.Cooler;
                if (coolerProduct != null)
                {
                    switch (coolerProduct.Specification)
                    {
                        case LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification directEvaporatorSpec2:
                            {
                                if (!usedForRegulatorSelection)
                                {
                                    builder.Append(directEvaporatorSpec2.IsReversible ? " DXr" : " DX");
                                }
                                else
                                {
                                    builder.Append(" DX");
                                }
                                break;
                            }
                        case LorsaRa.Products.HVAC.Components.Cooler.Water.Specification waterCoolerSpec:
                            {
                                builder.Append(" DCC");
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }

                //heater...
                var heaterProduct = data.Heater;
                if (heaterProduct != null)
                {
                    switch (heaterProduct.Specification)
                    {
                        case LorsaRa.Products.HVAC.Components.Heater.Electric.Specification electricHeaterSpec:
                            builder.Append(" DI");
                            break;
                        case LorsaRa.Products.HVAC.Components.Heater.Water.Specification waterHeaterSpec:
                            // The water heater code comes from a helper that receives the type
                            // flag, so the unit type and the price key can differ at this point.
                            Helper.AddWaterHeaterTypeSufix(builder, heaterProduct, type, false);
                            break;
                        case null:
                            break;
                        default:
                            // Any heater specification other than electric or water stops the
                            // build with NotSupportedException; a null specification adds nothing.
                            throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
                    }
                }
            }
            else
            {
                //heater...
                var heaterProduct = data.Heater;
                if (heaterProduct != null)
                {
                    switch (heaterProduct.Specification)
                    {
                        case LorsaRa.Products.HVAC.Components.Heater.Electric.Specification electricHeaterSpec:
                            builder.Append(" DI");
                            break;
                        case LorsaRa.Products.HVAC.Components.Heater.Water.Specification waterHeaterSpec:
                            Helper.AddWaterHeaterTypeSufix(builder, heaterProduct, type, false);
                            break;
                        case null:
                            break;
                        default:
                            throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
                    }
                }

                //cooler...
                var coolerProduct = data.Cooler;
                // In heater-first order the cooler code follows the heater code. For example, an
                // electric heater with a non-reversible direct evaporator gives " DI DX", which is
                // the ending of the matching regulator data key for that size.
                if (coolerProduct != null)
                {
                    switch (coolerProduct.Specification)
                    {
                        //build the string to be either "DXr" or "DX", depending on the "IsReversible" property
                        case LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification directEvaporatorSpec:
                            // Reversible evaporators add "DXr" only in full strings; the regulator
                            // key uses "DX" for both.
                            if (!usedForRegulatorSelection && directEvaporatorSpec.IsReversible)
                            {
                                builder.Append(" DXr");
                            }
                            else
                            {
                                builder.Append(" DX");
                            }
                            break;
                        case LorsaRa.Products.HVAC.Components.Cooler.Water.Specification waterCoolerSpec:
                            builder.Append(" DCC");
                            break;
                        default:
                            break;
                    }
                }
            }
            // The regulator key stops here. Mixing, dampers, filters, regulation, flange and
            // design never affect regulator matching.
            if (usedForRegulatorSelection)
                return builder.ToString();

            // Mixing adds " MX", circulation " C" and the damper flag " KL", in that order.
            if (Helper.HasAirMixing(this))
                builder.Append(" MX");

            if (Helper.HasCirculation(this))
                builder.Append(" C");

            if (this.HasInletDamper)
                builder.Append(" KL");

            // Filter classes are added only when both the inlet and exhaust filters exist, as
            // "inlet/exhaust", or as "pre+inlet/exhaust" when a pre-filter is present.
            if (!data.InletFilter.IsNull() && !data.ExhaustFilter.IsNull())
            {
                var inletFilterSpec = data.InletFilter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;
                var exhaustFilterSpec = data.ExhaustFilter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;

                if (data.InletPreFilter.IsNull())
                    builder.Append($" {inletFilterSpec.FiltrationClass}/{exhaustFilterSpec.FiltrationClass}");
                else
                {
                    var preFilterSpec = data.InletPreFilter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;
                    builder.Append($" {preFilterSpec.FiltrationClass}+{inletFilterSpec.FiltrationClass}/{exhaustFilterSpec.FiltrationClass}");
                }
            }

            // A null result from the helper adds nothing; any other string is appended as
            // returned.
            var regulationChangeString = Helper.GetRegulationString(this.Regulator);

            if (regulationChangeString is not null)
                builder.Append(regulationChangeString);

            builder.Append(" ");
            // The flange part is the enum member name, added after a single space.
            builder.Append(FlangeConfiguration.ToString());

            // Design code, optional " IP55" for the exterior design, and the fixed " TOP" ending
            // always come last.
            Helper.AddUnitDesignCode(this, builder);

            if (this.Value<bool>(Helper.ExteriorDesignProperty))
                builder.Append(" IP55");

            builder.Append(" TOP");

            return builder.ToString();
        }

        /// <summary>
        /// Weights not contained in the component specifications.
        /// This function is called by SetToOwner after setting the child specifications.
        /// </summary>
        private void UpdateWeight()
        {
            // The key uses the fixed vertical construction and floor design, and combines mixing
            // and circulation into one flag, matching how SetWeights registered the table. For
            // example, size 3000 with circulation and both a heater and a cooler maps to 435.
            var weightKey = new WeightKey(UnitSize, _weightProvider.GetHeaterConfig(this), Construction, ConstructionDesign.FloorDesign, Helper.HasAirMixing(this) || Helper.HasCirculation(this));
            // Writes the table weight plus the separately computed regulator weight onto the owner
            // product.
            LorsaRa.Products.Helper.SetWeight(Owner, _weightProvider.GetWeight(weightKey) + _weightProvider.GetDigiregWeight(this));
        }

        /// <summary>
        /// Adds predefined information on the package configuration of each filter.
        /// </summary>
        private void EnsureFilterContent()
        {
            // Without Data there are no components to label.
            if (this.Data is null)
                return;

            // Each size has fixed package strings for the inlet and exhaust filters. They differ
            // only in the dimensions and take the filtration class from each filter; sizes other
            // than the five listed here (7800 for example) get no content.
            if (this.UnitSize == 800)
            {
                //add filter inside inlet air ductwork..
                foreach (var filter in this.Data.AirInletComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification))
                {
                    var specification = filter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;

                    // Every filter in the inlet path gets a one-item list that names its
                    // filtration class and the inlet package dimensions for size 800.
                    filter.SetValueFast(Helper.FilterContentProperty, new List<string>(1)
                    {
                        $"AFR 48 {specification.FiltrationClass} - 578x260x96"
                    });
                }
                //add filter inside exhaust air ductwork..
                foreach (var filter in this.Data.AirExhaustComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification))
                {
                    var specification = filter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;

                    filter.SetValueFast(Helper.FilterContentProperty, new List<string>(1)
                    {
                        $"AFR 48 {specification.FiltrationClass} - 578x245x96"
                    });
                }
            }
            else if (this.UnitSize == 1800)
            {
                //add filter inside inlet air ductwork..
                foreach (var filter in this.Data.AirInletComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification))
                {
                    var specification = filter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;

                    filter.SetValueFast(Helper.FilterContentProperty, new List<string>(2)
                    {
                        $"2 x AFR 48 {specification.FiltrationClass} - 446x360x96"
                    });
                }
                //add filter inside extraust air ductwork..
                foreach (var filter in this.Data.AirExhaustComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification))
                {
                    var specification = filter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;

                    filter.SetValueFast(Helper.FilterContentProperty, new List<string>(1)
                    {
                        $"2 x AFR 48 {specification.FiltrationClass} - 446x340x96"
                    });
                }
            }
            else if (this.UnitSize == 3000)
            {
                //add filter inside inlet air ductwork..
                foreach (var filter in this.Data.AirInletComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification))
                {
                    var specification = filter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;

                    filter.SetValueFast(Helper.FilterContentProperty, new List<string>(2)
                    {
                        $"2 x AFR 48 {specification.FiltrationClass} - 525x450x96"
                    });
                }
                //add filter inside extraust air ductwork..
                foreach (var filter in this.Data.AirExhaustComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification))
                {
                    var specification = filter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;

                    filter.SetValueFast(Helper.FilterContentProperty, new List<string>(1)
                    {
                        $"2 x AFR 48 {specification.FiltrationClass} - 525x350x96"
                    });
                }
            }
            else if (this.UnitSize == 4200)
            {
                //add filter inside inlet air ductwork..
                foreach (var filter in this.Data.AirInletComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification))
                {
                    var specification = filter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;

                    filter.SetValueFast(Helper.FilterContentProperty, new List<string>(2)
                    {
                        $"2 x AFR 48 {specification.FiltrationClass} - 603x520x96"
                    });
                }
                //add filter inside extraust air ductwork..
                foreach (var filter in this.Data.AirExhaustComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification))
                {
                    var specification = filter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;

                    filter.SetValueFast(Helper.FilterContentProperty, new List<string>(1)
                    {
                        $"2 x AFR 48 {specification.FiltrationClass} - 603x410x96"
                    });
                }
            }
            else if (this.UnitSize == 6000)
            {
                //add filter inside inlet air ductwork..
                foreach (var filter in this.Data.AirInletComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification))
                {
                    var specification = filter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;

                    filter.SetValueFast(Helper.FilterContentProperty, new List<string>(2)
                    {
                        $"2 x AFR 48 {specification.FiltrationClass} - 682x600x96"
                    });
                }
                //add filter inside extraust air ductwork..
                foreach (var filter in this.Data.AirExhaustComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification))
                {
                    var specification = filter.Specification as AlvoNor.Products.G3.DuoventCompactRVTOP.Filter.Specification;

                    filter.SetValueFast(Helper.FilterContentProperty, new List<string>(1)
                    {
                        $"2 x AFR 48 {specification.FiltrationClass} - 682x440x96"
                    });
                }
            }
        }

        /// <summary>
        /// Registers the weights of one unit size with or without mixing or circulation.
        /// </summary>
        private static void SetWeights(int unitSize, bool hasMixingOrCirculation, double noHeaterOrCooler, double heaterOrCooler, double heaterAndCooler)
        {
            // Builds three keys that differ only in the heater configuration; all use the vertical
            // construction and floor design, which UpdateWeight also uses.
            _weightProvider.SetWeight(new WeightKey(unitSize, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, hasMixingOrCirculation), noHeaterOrCooler);
            _weightProvider.SetWeight(new WeightKey(unitSize, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, hasMixingOrCirculation), heaterOrCooler);
            _weightProvider.SetWeight(new WeightKey(unitSize, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, hasMixingOrCirculation), heaterAndCooler);
        }

        /// <summary>
        /// Fills the heater and cooler orders that are valid without swapping.
        /// </summary>
        private static void InitValidConfigurations()
        {
            // Each entry ends with a space, so "DI DX " does not match a type that continues with
            // "DXr". Entries list a heater code before a cooler code, except the reversible
            // evaporator entries, which put the evaporator code first.
            _validVerticalConfiguration = new HashSet<string>
            {
                "DI DX ",
                "DCA DX ",
                "DCB DX ",
                "DXr DI ",
                "DXr DCA ",
                "DXr DCB ",
                "DI DCC ",
                "DCA DCC ",
                "DCB DCC ",
            };
        }

        #endregion //Private methods

        #region Digireg data

        /// <summary>
        /// Regulator data for size 800. The first argument of each entry is a regulator key in the
        /// format CreateTypeOrPriceListKey(false, true) produces, and the type argument names this
        /// class, which IsValidRegulator compares with the regulator's UnitSpecificationType.
        /// </summary>
        private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData800()
        {
            // The remaining arguments are positional component choices taken by
            // DIGIREG.Generator.CreateData; their order must follow that method's parameter list.
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 800", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 800 DI", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 800 DI DCC", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 800 DI DX", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 800 DC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 800 DC DCC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 800 DCC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 800 DX", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 800 DC DX", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV);
        }

        private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData1800()
        {
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 1800", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 1800 DI", "M3-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 1800 DI DX", "M3-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 1800 DI DCC", "M3-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 1800 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "LM24A", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 1800 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "LM24A", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 1800 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 1800 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 1800 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "LM24A", "ESU C40-V1.6 B", Helper.RevolutionControl.VAV);
        }

        private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData3000()
        {
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 3000", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 3000 DI", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 3000 DI DCC", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 3000 DI DX", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 3000 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 3000 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 3000 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 3000 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 3000 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V1.6 B", Helper.RevolutionControl.VAV);
        }

        private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData4200()
        {
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 4200", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 4200 DI", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 4200 DI DCC", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 4200 DI DX", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 4200 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V2.5 B", Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 4200 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V2.5 B", Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 4200 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 4200 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 4200 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V2.5 B", Helper.RevolutionControl.VAV);
        }

        private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData6000()
        {
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 6000", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 6000 DI", "M3-E24", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 6000 DI DCC", "M3-E24", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 6000 DI DX", "M3-E24", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 6000 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 6000 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 6000 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 6000 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 6000 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV);
        }

        /// <summary>
        /// Regulator data for size 7800, which has no entry in the weight table and no filter
        /// content entry in this class.
        /// </summary>
        private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData7800()
        {
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 7800", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 7800 DI", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 7800 DI DCC", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 7800 DI DX", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 7800 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 7800 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 7800 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 7800 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV);
            yield return DIGIREG.Generator.CreateData<Specification>("Duovent Compact RV 7800 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV);
        }

        #endregion //Digireg data

        #region Generator

        /// <summary>
        /// Produces variants of an existing unit product that differ only in heater and cooler,
        /// each one a cloned specification with components picked from the data source.
        /// </summary>
        public class Generator : VariantGeneratorBase
        {
            public Generator(Product original, IDataSource dataSource)
                : base(original, dataSource)
            { }

            /// <summary>
            /// Marks the generated variants as recuperation units.
            /// </summary>
            public override UnitType UnitType => UnitType.Recuperation;

            /// <summary>
            /// Eight combinations, all vertical. The electric heater appears only together with a
            /// direct evaporator or a water cooler, while the water heater and no heater appear
            /// with each cooler option, including none.
            /// </summary>
            protected override void FillAllOptions(HashSet<VariantGeneratorBase.Options> possibleVariants)
            {
                possibleVariants.Add(new Options { Construction = Construction.Vertical, Heater = VariantGeneratorBase.Options.HeaterType.WaterHeater, Cooler = Options.CoolerType.DirectEvaporator });
                possibleVariants.Add(new Options { Construction = Construction.Vertical, Heater = VariantGeneratorBase.Options.HeaterType.WaterHeater, Cooler = Options.CoolerType.WaterCooler });
                possibleVariants.Add(new Options { Construction = Construction.Vertical, Heater = VariantGeneratorBase.Options.HeaterType.WaterHeater, Cooler = Options.CoolerType.NoCooler });
                possibleVariants.Add(new Options { Construction = Construction.Vertical, Heater = VariantGeneratorBase.Options.HeaterType.NoHeater, Cooler = Options.CoolerType.DirectEvaporator });
                possibleVariants.Add(new Options { Construction = Construction.Vertical, Heater = VariantGeneratorBase.Options.HeaterType.NoHeater, Cooler = Options.CoolerType.WaterCooler });
                possibleVariants.Add(new Options { Construction = Construction.Vertical, Heater = VariantGeneratorBase.Options.HeaterType.NoHeater, Cooler = Options.CoolerType.NoCooler });
                possibleVariants.Add(new Options { Construction = Construction.Vertical, Heater = VariantGeneratorBase.Options.HeaterType.ElectricHeater, Cooler = Options.CoolerType.DirectEvaporator });
                possibleVariants.Add(new Options { Construction = Construction.Vertical, Heater = VariantGeneratorBase.Options.HeaterType.ElectricHeater, Cooler = Options.CoolerType.WaterCooler });
            }

            protected override Product CreateVariant(Options options)
            {
                // The product is cloned without its specification, so the clone can take the
                // modified specification copy at the end.
                var p = Original.CloneWithoutSpecification();
                var specOriginal = Original.Specification as Specification;
                // Conditions are read from the original specification, because they depend on its
                // size and its owner's type, while changes go only to the clone.
                var spec = Original.Specification.CloneWithContext(CloningContext) as Specification;

                // All component changes are made with specification sets suppressed; the clone is
                // attached to the product only after the block.
                using (spec.SuppressSpecificationSet(true))
                {
                    (spec.Data.Recuperator.Specification as Recuperator.Specification).HasBypass = true;

                    // The bypass is always switched on for variants; it assumes the recuperator
                    // and its specification exist in the cloned data.
                    if (options.Heater == Options.HeaterType.NoHeater)
                    {
                        spec.Data.Heater = null;
                    }
                    else if (options.Heater == Options.HeaterType.WaterHeater)
                    {
                        ICondition<Product> condition = specOriginal.WaterHeaterCondition;
                        // Takes the first product in the data source that satisfies the condition,
                        // and clones it in the same cloning context. If no product matches, LINQ
                        // First throws InvalidOperationException.
                        spec.Data.Heater = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);
                    }
                    else if (options.Heater == Options.HeaterType.ElectricHeater)
                    {
                        ICondition<Product> condition = specOriginal.ElectricHeaterCondition;
                        spec.Data.Heater = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);
                    }
                    else
                        throw new EnumOutOfRangeException<VariantGeneratorBase.Options.HeaterType>(nameof(options.Heater), options.Heater);

                    // The cooler is chosen the same way as the heater: a direct evaporator or
                    // water cooler matching the size, or none. Any other enum value throws.
                    if (options.Cooler == Options.CoolerType.DirectEvaporator)
                    {
                        ICondition<Product> condition = specOriginal.DirectEvaporatorCondition;
                        spec.Data.Cooler = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);
                    }
                    else if (options.Cooler == Options.CoolerType.WaterCooler)
                    {
                        ICondition<Product> condition = specOriginal.WaterCoolerCondition;
                        spec.Data.Cooler = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);
                    }
                    else if (options.Cooler != Options.CoolerType.NoCooler)
                        throw new EnumOutOfRangeException<VariantGeneratorBase.Options.CoolerType>(nameof(options.Cooler), options.Cooler);
                }
                // The modified specification is attached only at the end, after all heater and
                // cooler changes.
                p.Specification = spec;
                return p;
            }
        }

        #endregion //Generator

        #region Activator

        /// <summary>
        /// This factory creates new instances of Specification and initializes them with the internally stored data.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
        {
            #region Public methods

            /// <inheritdoc />
            public override object CreateObject(IDeserializationData data)
                => new Specification(data.GetPropertyValue<int>("UnitSize", 0));

            /// <inheritdoc />
            public override void FillProperties(IDeserializationData data, object item)
            {
                // Writes the fields directly after the base fill, so no setter, change
                // notification or damper handling runs while loading. The keys must match the ones
                // Serialize writes; a missing "HasDamper" defaults to false.
                base.FillProperties(data, item);
                var result = item as Specification;
                result._flangeConfiguration = (TypeOfFlangeConfiguration)data.GetPropertyValue(nameof(FlangeConfiguration));
                result._hasDamper = data.GetPropertyValue<bool>("HasDamper", false);
            }

            #endregion //Public methods
        }
        #endregion //Activator
    }
}
