/*
 * Specifies a vertical recuperation unit in the sizes 8500, 10100, 12000 and 14500, built on the
 * generic recuperator specification. The static constructor registers property descriptors and
 * fills lookup tables keyed by unit size: accepted heater/cooler orderings, transport module sizes
 * and weights, and unit weights. Per-instance state is the fixed unit size, the flange
 * configuration and one damper flag; Serialize writes these and the nested Activator reads them
 * back. Selection conditions match heaters, coolers, filters, roofs and regulators to the unit
 * size. SetToOwner normalises settings, component order, filter depths, transport modules and
 * weight; UpdateComponentConnections rebuilds the type, price list and regulator keys through
 * CreateTypeOrPriceListKey.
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
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using DIGIREG = AlvoNor.Products.G9.DIGIREG;
using Universal = AlvoNor.Products.G9.Universal;
using AlvoNor.Products;
using AlvoNor.Products.G3.DuoventModularRV;
using AlvoNor.Products.G3.DuoventModularRV.Cooler.Water;
using AlvoNor.Products.G3.DuoventModularRV.DirectEvaporator;
using AlvoNor.Products.G3.DuoventModularRV.Filter;
using AlvoNor.Products.G3.DuoventModularRV.Heater.Electric;
using AlvoNor.Products.G3.DuoventModularRV.Heater.Water;
using AlvoNor.Products.G3.DuoventModularRV.Recuperator;
using AlvoNor.Products.G3.DuoventModularRV.Roof;
using AlvoNor.Products.G9.DIGIREG;
using LorsaRa.Products.HVAC.Components.Heater;
using System.Linq.Expressions;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using AlvoNor.Products.G9.Universal;
using static LorsaRa.Common.PropertyDefinitions.Helper;
using static AlvoNor.Products.Helper;


namespace AlvoNor.Products.G3.DuoventModularRV
{
  /// <summary>
  /// DuoventModularRV specification
  /// </summary>
  public partial class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, IVariantGeneratorSource, IProductGeneratorSource, ISpecificationWithConstruction, ISpecificationWithCameraViews, ISpecificationWithSiphon
  {
    #region Public fields

    /// <summary>
    /// The flange configuration property
    /// </summary>
    static public readonly IProperty FlangeConfigurationProperty;

    /// <summary>
    /// The heater property
    /// </summary>
    static public readonly IProperty HeaterProperty;

    /// <summary>
    /// The inlet filter property
    /// </summary>
    static public readonly IProperty InletFilterProperty;

    /// <summary>
    /// The exhaust filter property
    /// </summary>
    static public readonly IProperty ExhaustFilterProperty;

        /// <summary>
    /// The cooler property
    /// </summary>
    static public readonly IProperty CoolerProperty;


        /// <summary>
    /// The has inlet damper property
    /// </summary>
    static public readonly IProperty HasInletDamperProperty;

    /// <summary>
    /// The has outlet damper property
    /// </summary>
    static public readonly IProperty HasOutletDamperProperty;

    /// <summary>
    /// The use prefilter property
    /// </summary>
    public static readonly IProperty UsePrefilterProperty;



    #endregion Public fields

    #region Private static fields

    /// <summary>
    /// Transport module tables, keyed by unit size and filled once by InitTransportModules from the
    /// static constructor. The m2 module has two tables, and the choice between them depends on
    /// whether air mixing or circulation is on.
    /// </summary>
    private static Dictionary<int, TransportModuleData> _m2WithAirMixingModuleSizes = null;
    private static Dictionary<int, TransportModuleData> _m2WithoutAirMixingModuleSizes = null;
    private static Dictionary<int, TransportModuleData> _m3ModuleSizes = null;
    /// <summary>
    /// _m1ModuleSizes stores only the m1 dimensions. The m1 weight also depends on the
    /// heater/cooler combination, so _m1ModuleWeights maps each size to a dictionary keyed by codes
    /// such as "D", "DI" or "DCA DX".
    /// </summary>
    private static Dictionary<int, Size3> _m1ModuleSizes = null;
    private static Dictionary<int, Dictionary<string, double>> _m1ModuleWeights = null;
    /// <summary>
    /// Type-string fragments, each made of two component codes and a trailing space. SetToOwner
    /// swaps heater and cooler when the owner's type holds both components but contains none of
    /// these fragments.
    /// </summary>
    private static HashSet<string> _validVerticalConfiguration = null;
    /// <summary>
    /// Static, so one generator is shared by all instances. It is created on the first
    /// CreateGenerators call with that call's data source and reused afterwards, whatever data
    /// source later calls pass.
    /// </summary>
    private static DIGIREG.Generator _digiregGenerator = null;
    /// <summary>
    /// Filled with the unit weight table in the static constructor and read by UpdateWeight.
    /// </summary>
    private static WeightProvider _weightProvider = null;
    #endregion Private static fields

    #region Private fields

    /// <summary>
    /// Cached key built with usedForRegulatorSelection set to true, so it holds only the name, the
    /// size and the heater/cooler codes. IsValidRegulator compares DIGIREG regulator types against
    /// it.
    /// </summary>
    string _regulationConditionType;

    private TypeOfFlangeConfiguration _flangeConfiguration;
    /// <summary>
    /// One flag backs both HasInletDamper and HasOutletDamper. It is serialized under "HasDamper".
    /// </summary>
    private bool _hasDamper = false;
    /// <summary>
    /// Assigned only by the constructor and exposed through a getter alone. The activator restores
    /// it from "UnitSize" and uses 0 when the value is absent.
    /// </summary>
    private int _unitSize;
    #endregion Private fields

    #region Static Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="Specification"/> class.
    /// </summary>
    static Specification()
    {
      IProperty property;
      // Every descriptor here is a sub-property of Product.SpecificationProperty, so it is
      // addressed from the product rather than from the specification. The metadata writes set the
      // group and the read-only flags shown to the property framework.
      FlangeConfigurationProperty = property = SubProperty(Product.SpecificationProperty, PropertyOf((Specification s) => s.FlangeConfiguration, false), null);
      Metadata.Group[property.Metadata] = Properties.Resources.Group_Construction;
      Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
      Metadata.IsReadOnlyValue[property.Metadata] = true;
      Metadata.IsReadOnly[property.Metadata] = false;


      // Both filter descriptors go through the same path: specification, then Data, then the
      // filter. They share the display name "Filter" and differ only in their group, Inlet or
      // Outlet.
      InletFilterProperty = property = SubProperty(SubProperty(Product.SpecificationProperty, Specification.DataProperty, null), Data.InletFilterProperty, null);
      Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
      Metadata.IsReadOnlyValue[property.Metadata] = true;
      Metadata.IsReadOnly[property.Metadata] = false;
      Metadata.Group[property.Metadata] = Properties.Resources.Inlet;
      Metadata.Name[property.Metadata] = Properties.Resources.Filter;

      ExhaustFilterProperty = property = SubProperty(Product.SpecificationProperty, SubProperty(Specification.DataProperty, Data.ExhaustFilterProperty, null), null);
      Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
      Metadata.IsReadOnlyValue[property.Metadata] = true;
      Metadata.IsReadOnly[property.Metadata] = false;
      Metadata.Group[property.Metadata] = Properties.Resources.Outlet;
      Metadata.Name[property.Metadata] = Properties.Resources.Filter;

      // Both damper descriptors use the "Damper" resource name and sit in different groups. Their
      // getters both read _hasDamper, so the two always show the same value.
      HasOutletDamperProperty = property = SubProperty(Product.SpecificationProperty, PropertyOf(
        (Specification s) => s.HasInletDamper, false,
        new ResourceValue<string>("Damper")), null);
      Metadata.Group[property.Metadata] = Properties.Resources.Outlet;

      HasInletDamperProperty = property = SubProperty(Product.SpecificationProperty, PropertyOf(
        (Specification s) => s.HasOutletDamper, false,
        new ResourceValue<string>("Damper")), null);
      Metadata.Group[property.Metadata] = Properties.Resources.Inlet;

      HeaterProperty = SubProperty(Product.SpecificationProperty, SubProperty(Specification.DataProperty, Data.HeaterProperty, null), null);

      CoolerProperty = SubProperty(Product.SpecificationProperty, SubProperty(Specification.DataProperty, Data.CoolerProperty, null), null);

      Metadata.Group[HeaterProperty.Metadata] = Properties.Resources.Inlet;
      Metadata.Group[CoolerProperty.Metadata] = Properties.Resources.Inlet;

      // Marks the inherited bypass setting read-only, registered for this specification type
      // through the typeof argument.
      Metadata.IsReadOnly.SetValue(HasBypassProperty.Metadata, true, typeof(Specification));

      UsePrefilterProperty = property = SubProperty(Product.SpecificationProperty, PropertyOf((Specification s) => s.UsePreFilter, false, new ResourceValue<string>("UsePreFilterG4")), null);
      Metadata.Group[property.Metadata] = Properties.Resources.Inlet;

      // These tables must be filled before any instance is used. UpdateTransportModules,
      // SetToOwner and UpdateWeight index them without null checks.
      InitValidConfigurations();
      InitTransportModules();

      _weightProvider = new WeightProvider();
      // Weight key parts: size, heater/cooler class, vertical construction, floor design, and
      // whether air mixing or circulation is present. There are three classes per size with and
      // without that flag, so 24 entries. The flag adds 43 to 62 to the weight; for example, 8500
      // without heater or cooler weighs 859 plain and 903 with mixing.
      _weightProvider.SetWeight(new WeightKey(8500, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 859);
      _weightProvider.SetWeight(new WeightKey(8500, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 895);
      _weightProvider.SetWeight(new WeightKey(8500, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 978);
      _weightProvider.SetWeight(new WeightKey(8500, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, true), 903);
      _weightProvider.SetWeight(new WeightKey(8500, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, true), 938);
      _weightProvider.SetWeight(new WeightKey(8500, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, true), 1021);

      _weightProvider.SetWeight(new WeightKey(10100, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 930);
      _weightProvider.SetWeight(new WeightKey(10100, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 951);
      _weightProvider.SetWeight(new WeightKey(10100, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 1009);
      _weightProvider.SetWeight(new WeightKey(10100, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, true), 975);
      _weightProvider.SetWeight(new WeightKey(10100, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, true), 996);
      _weightProvider.SetWeight(new WeightKey(10100, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, true), 1054);

      _weightProvider.SetWeight(new WeightKey(12000, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 1080);
      _weightProvider.SetWeight(new WeightKey(12000, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 1107);
      _weightProvider.SetWeight(new WeightKey(12000, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 1176);
      _weightProvider.SetWeight(new WeightKey(12000, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, true), 1129);
      _weightProvider.SetWeight(new WeightKey(12000, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, true), 1157);
      _weightProvider.SetWeight(new WeightKey(12000, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, true), 1226);

      _weightProvider.SetWeight(new WeightKey(14500, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 1362);
      _weightProvider.SetWeight(new WeightKey(14500, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 1423);
      _weightProvider.SetWeight(new WeightKey(14500, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 1527);
      _weightProvider.SetWeight(new WeightKey(14500, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, true), 1424);
      _weightProvider.SetWeight(new WeightKey(14500, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, true), 1484);
      _weightProvider.SetWeight(new WeightKey(14500, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, true), 1588);
    }

    #endregion Static Constructor

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="Specification"/> class.
    /// </summary>
    public Specification(int unitSize)
    {
      // The value is not checked. The transport module tables, the weight table and GetRoofWeight
      // only know 8500, 10100, 12000 and 14500.
      _unitSize = unitSize;
    }

    #endregion Constructor

    #region Overrides

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public override string Name
    {
      get { return Properties.Resources.DuoventModularRV_SpecificationName; }
    }

    /// <summary>
    /// Gets the settings.
    /// </summary>
    /// <value>
    /// The settings.
    /// </value>
    public override IEnumerable<IProperty> SettingsProperties
    {
      get
      {

        // The order of the yields is the order in which settings are listed: heater, cooler,
        // optional pre-filter, filters, the inherited settings, then the unit-specific and
        // regulator settings.
        yield return HeaterProperty;
        yield return CoolerProperty;

        // All four tabled sizes exceed 800, so for them the pre-filter option is always listed.
        if (UnitSize > 800)
        {
          yield return UsePrefilterProperty;
        }

        yield return InletFilterProperty;
        yield return ExhaustFilterProperty;

        // Read once before the base properties are walked. The inherited roof setting is passed
        // through only when the exterior design is on.
        bool isExterior = Helper.ExteriorDesignProperty.Value(this);

        foreach (var prop in base.SettingsProperties)
        {
          if (isExterior || prop != Specification.RoofProperty)
            yield return prop;
        }

        yield return HasBypassProperty;

        yield return FlangeConfigurationProperty;
        yield return SubProperty(Product.SpecificationProperty, Helper.FilterAccessProperty.Property, null);
        
        // IsDismountable is offered only for standard design. DoOnPropertyChanged also forces it
        // to false when the design changes away from standard.
        if (Helper.UnitDesignProperty.Value(this) == UnitDesign.StandardDesign)
        {
          yield return SubProperty(Product.SpecificationProperty, Helper.IsDismountableProperty.Property, null);
        }

        yield return SubProperty(Product.SpecificationProperty, Helper.HasAirMixingProperty.Property, null);
        yield return SubProperty(Product.SpecificationProperty, Helper.HasCirculationProperty.Property, null);
        yield return SubProperty(Product.SpecificationProperty, Helper.UnitDesignProperty.Property, null);
        yield return SubProperty(Product.SpecificationProperty, Helper.ExteriorDesignProperty.Property, null);

        yield return HasInletDamperProperty;
        yield return HasOutletDamperProperty;
        // The reversible option appears only when Data holds a direct evaporator. The
        // null-conditional access keeps this from failing while Data is unset.
        if (Data?.DirectEvaporator != null)
        {
          yield return DirectEvaporatorIsReversibleProperty.Instance;
        }

        // Each regulator setting is wrapped under RegulatorProperty so it is addressed from this
        // specification. Nothing is added when there is no regulator or regulator specification.
        if (this.Regulator?.Specification != null)
        {
          var regulatorProp = Specification.RegulatorProperty;
          foreach (var p in Regulator.Specification.SettingsProperties)
          {
            yield return SubProperty(regulatorProp, p, null);
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    /// <value>
    /// The data.
    /// </value>
    new public Data Data
    {
      // Hides the base Data with this unit's own Data type. It returns null when the base holds
      // any other type.
      get { return base.Data as Data; }
      set { base.Data = value; }
    }

    /// <summary>
    /// Gets the heater condition.
    /// </summary>
    /// <value>
    /// The heater condition.
    /// </value>
    public IConditionGroup<Product> HeaterCondition
    {
      get
      {
        // An Or-group, so a product qualifies as a heater when it satisfies either the electric
        // heater condition or the water heater condition.
        var orCondition = new ConditionGroup<Product>(ElectricHeaterCondition, WaterHeaterCondition);
        orCondition.Operation = LogicalMultaryOperators.Or;
        return orCondition;
      }
    }

    /// <summary>
    /// Gets the electric heater condition.
    /// </summary>
    /// <value>
    /// The electric heater condition.
    /// </value>
    public IConditionGroup<Product> ElectricHeaterCondition
    {
      get
      {
        var andCondition = new ConditionGroup<Product>(LogicalMultaryOperators.And);
        andCondition.Operation = LogicalMultaryOperators.And;
        // The required input power by size is 8500 to 30000, 10100 and 12000 to 45000, and 14500
        // to 60000. Any other size leaves it at 0.
        double heaterSize = 0;
        switch (UnitSize)
        {
          case 8500:
            heaterSize = 30000;
            break;
          case 10100:
            heaterSize = 45000;
            break;
          case 12000:
            heaterSize = 45000;
            break;
          case 14500:
            heaterSize = 60000;
            break;
        }
        // An And-group. The product must carry this unit's electric heater specification, and its
        // InputPowerProperty value must equal heaterSize. The property condition is built with
        // Data.Heater and Owner, so Data must be set when this getter runs.
        andCondition.Children.Add(new ProductSpecificationCondition(typeof(AlvoNor.Products.G3.DuoventModularRV.Heater.Electric.Specification)));

        andCondition.Children.Add(new PropertyCondition<double>(LorsaRa.Products.Helper.InputPowerProperty.Property,
          Data.Heater, Owner,
          new ContainmentCondition<double>(new EnumerableContainment<double>(heaterSize))));
        return andCondition;
      }
    }

    /// <summary>
    /// Gets the water heater condition.
    /// </summary>
    /// <value>
    /// The water heater condition.
    /// </value>
    public ICondition<Product> WaterHeaterCondition
    {
      get
      {
        // Matches by exact text. UnitSize 10100 accepts only products whose unit type is exactly
        // "10100", and a null or empty unit type is rejected.
        return new PredicateCondition<Product>(p =>
        {
          if (!(p.Specification is AlvoNor.Products.G3.DuoventModularRV.Heater.Water.Specification))
          {
            return false;
          }

          var unitType = Helper.UnitType(p);

          if (string.IsNullOrEmpty(unitType))
          {
            return false;
          }

          return this.UnitSize.ToString().Equals(unitType);
        });
      }
    }

      /// <summary>
      /// Gets the direct evaporator condition.
      /// </summary>
      /// <value>
      /// The direct evaporator condition.
      /// </value>
      public ICondition<Product> DirectEvaporatorCondition
      {
          get
          {
              // Unlike the water heater, this uses a prefix match. With UnitSize 8500, a unit type
              // of "8500" or any text starting with "8500" passes.
              return new PredicateCondition<Product>(p =>
              {
                  if (!(p.Specification is AlvoNor.Products.G3.DuoventModularRV.DirectEvaporator.Specification))
                  {
                      return false;
                  }

                  var unitType = Helper.UnitType(p);

                  if (string.IsNullOrEmpty(unitType))
                  {
                      return false;
                  }

                  // Every candidate is rejected while this specification's owner has no current
                  // type. The predicate reads Owner.Type at evaluation time, so an owner must be
                  // present then.
                  if (string.IsNullOrEmpty(this.Owner.Type.CurrentOrDefault()))
                  {
                      return false;
                  }

                  if (!unitType.StartsWith(this.UnitSize.ToString()))
                  {
                      return false;
                  }

                  return true;
              });
          }
      }
      #endregion Overrides

      #region Public methods and attributes

      /// <summary>
      /// Gets the inlet filter condition.
      /// </summary>
      /// <value>
      /// The inlet filter condition.
      /// </value>
      public ICondition<Product> InletFilterCondition
      {
          get
          {
              // Rebuilt on each call from the owner's current type at that moment. Only the
              // component specification type and the unit type are checked.
              return new ComponentUnitTypeCondition(typeof(AlvoNor.Products.G3.DuoventModularRV.Filter.Specification), this.Owner.Type.Current);
          }
      }

        /// <summary>
        /// Gets the exhaust filter condition.
        /// </summary>
        /// <value>
        /// The exhaust filter condition.
        /// </value>
        public ICondition<Product> ExhaustFilterCondition
        {
            get
            {
                // And-group. It uses the same unit-type filter condition as the inlet, plus a
                // predicate that needs an exact size match and filtration class M5 or G4. Filters
                // of any other class are not accepted for the exhaust.
                var result = new ConditionGroup<Product>(LogicalMultaryOperators.And);
                result.Children.Add(new ComponentUnitTypeCondition(typeof(AlvoNor.Products.G3.DuoventModularRV.Filter.Specification), this.Owner.Type.Current));
                result.Children.Add(new PredicateCondition<Product>(delegate (Product p)
                {
                    var fSpec = p.Specification as AlvoNor.Products.G3.DuoventModularRV.Filter.Specification;
                    if (TypeHelper.IsNull(fSpec))
                    {
                        return false;
                    }

                    if (Helper.UnitType(p) != UnitSize.ToString())
                    {
                        return false;
                    }

                    return (fSpec.FiltrationClass == LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.M5 || fSpec.FiltrationClass == LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.G4);
                }));
                return result;
            }
        }

        /// <summary>
        /// Gets the water cooler condition.
        /// </summary>
        /// <value>
        /// The water cooler condition.
        /// </value>
        public ICondition<Product> WaterCoolerCondition
        {
            get
            {
                return new PredicateCondition<Product>(c =>
                {
                    // Uses the same exact-text size match as WaterHeaterCondition, applied to
                    // water cooler specifications.
                    var spec = c.Specification as AlvoNor.Products.G3.DuoventModularRV.Cooler.Water.Specification;
                    if (spec == null)
                    {
                        return false;
                    }
                    var waterCoolerKey = Helper.UnitType(c);

                    if (string.IsNullOrEmpty(waterCoolerKey))
                    {
                        return false;
                    }

                    if (this.UnitSize.ToString().Equals(waterCoolerKey))
                    {
                        return true;
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// Gets the cooler condition.
        /// </summary>
        /// <value>
        /// The cooler condition.
        /// </value>
        public IConditionGroup<Product> CoolerCondition
        {
            get
            {
                // Built with And and then switched to Or. A product therefore matches as a cooler
                // if it satisfies either the water cooler condition or the direct evaporator
                // condition for this size.
                var condition = new ConditionGroup<Product>(LogicalMultaryOperators.And);
                condition.Operation = LogicalMultaryOperators.Or;
                condition.Children.Add(WaterCoolerCondition);
                condition.Children.Add(DirectEvaporatorCondition);

                return condition;
            }
        }

        /// <summary>
        /// Gets or sets the flange configuration.
        /// </summary>
        /// <value>The flange configuration.</value>
        public TypeOfFlangeConfiguration FlangeConfiguration
        {
            get { return _flangeConfiguration; }
            set
            {
                // An unchanged value returns early, so SetValue and its change notification are
                // skipped.
                if (_flangeConfiguration == value)
                {
                    return;
                }

                SetValue("FlangeConfiguration", value, ref _flangeConfiguration);
            }
        }

        /// <summary>
        /// Gets the valid flange configuration.
        /// </summary>
        /// <value>The valid flange configuration.</value>
        public IEnumerable<TypeOfFlangeConfiguration> ValidFlangeConfigurations
        {
            get
            {
                // Every member of the enum is listed. SetToOwner's fallback therefore replaces
                // only values outside the enum, such as a raw number cast during deserialization.
                return Enum.GetValues(typeof(TypeOfFlangeConfiguration)).OfType<TypeOfFlangeConfiguration>();
            }
        }

        /// <summary>
        /// Gets the size of the unit.
        /// </summary>
        /// <value>The size of the unit.</value>
        public int UnitSize
        {
            get { return _unitSize; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has damper.
        /// </summary>
        /// <value><c>true</c> if this instance has damper; otherwise, <c>false</c>.</value>
        public bool HasInletDamper
        {
            get
            {
                // Reads the same _hasDamper field as HasOutletDamper, so setting either property
                // changes both.
                return _hasDamper;
            }
            set
            {
                if (value == _hasDamper)
                {
                    return;
                }

                // The flag is written inside a suppression scope. The damper components are added
                // or removed in DoOnPropertyChanged when a change for this property name is
                // reported.
                using (this.SuppressSpecificationSet(true))
                {
                    SetValue("HasInletDamper", value, ref _hasDamper, false);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has damper.
        /// </summary>
        /// <value><c>true</c> if this instance has damper; otherwise, <c>false</c>.</value>
        public bool HasOutletDamper
        {
            get
            {
                // Same field as HasInletDamper; DoOnPropertyChanged treats both property names
                // alike.
                return _hasDamper;
            }
            set
            {
                if (value == _hasDamper)
                {
                    return;
                }


                using (this.SuppressSpecificationSet(true))
                {
                    SetValue("HasOutletDamper", value, ref _hasDamper, false);
                }
            }
        }

        /// <summary>
        /// Gets the construction.
        /// </summary>
        public Construction Construction
        {
            // Fixed at Vertical, and ValidConstructions offers only Vertical. UpdateWeight passes
            // this value into the weight key, whose table holds only vertical entries.
            get { return Construction.Vertical; }
        }

        /// <summary>
        /// Gets the valid constructions.
        /// </summary>
        /// <value>The valid constructions.</value>
        public IEnumerable<Construction> ValidConstructions
        {
            get
            {
                yield return Construction.Vertical;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the inlet pre-filter is used.
        /// </summary>
        public bool UsePreFilter
        {
            get
            {
                // Has no backing field. The value is derived from whether Data holds an inlet
                // pre-filter, and it is false while Data is null.
                return Data?.InletPreFilter != null;
            }
            set
            {
                // The old value is derived, not stored, so it is captured before SetValue can
                // change Data.
                bool oldValue = UsePreFilter;
                if (oldValue == value)
                {
                    return;
                }

                // The delegate applies the new value. True queries a G4 pre-filter for the owner's
                // current type; false clears it. DoOnPropertyChanged for "UsePreFilter" performs
                // the same assignment again.
                SetValue("UsePreFilter", value, oldValue, delegate (bool usePreFilter)
                {
                    if (usePreFilter)
                    {
                        Data.InletPreFilter = Helper.QueryPrefilterG4(new ComponentUnitTypeCondition(typeof(AlvoNor.Products.G3.DuoventModularRV.Filter.Specification), this.Owner.Type.Current));
                    }
                    else
                    {
                        Data.InletPreFilter = null;
                    }
                }, true);
            }
        }

        /// <summary>
        /// Available unit design possibilities.
        /// </summary>
        public IEnumerable<UnitDesign> AvailableUnitDesigns
        {
            get
            {
                // Only two designs are offered. AddUnitDesignCode appends the design part of the
                // type key.
                yield return UnitDesign.StandardDesign;
                yield return UnitDesign.LacqueredDesign;
            }
        }
        /// <summary>
        /// Gets the delineation view.
        /// </summary>
        /// <value>The delineation view.</value>
        public CameraView DelineationView
        {
            // Fixed camera directions that select the drawing views for this unit.
            get { return CameraView.FrontView; }
        }

        /// <summary>
        /// Gets the elevation view.
        /// </summary>
        /// <value>The elevation view.</value>
        public CameraView ElevationView
        {
            get { return CameraView.LeftView; }
        }

        /// <summary>
        /// Gets the floor plan view.
        /// </summary>
        /// <value>The floor plan view.</value>
        public CameraView FloorPlanView
        {
            get { return CameraView.TopView; }
        }

        /// <summary>
        /// Gets the manipulation space view.
        /// </summary>
        /// <value>The manipulation space view.</value>
        public CameraView ManipulationSpaceView
        {
            get { return CameraView.LeftView; }
        }

        /// <summary>
        /// Gets the delineation view dimension tags.
        /// </summary>
        /// <value>The delineation view dimension tags.</value>
        public string[] DelineationViewDimensionTags
        {
            get
            {
                // Dimension tag groups drawn per view. The elevation view carries no bounding box
                // or transport modules, and the floor plan carries no air port groups.
                return new[]
                {
          Helper.BoundingBoxGroup,
          Helper.WaterExhaustPortsGroup,
          Helper.WaterPortsGroup,
          Helper.TransportModulesGroup,
          Helper.AirPortsDescriptionGroup
                };
            }
        }

        /// <summary>
    /// Gets the elevation view dimension tags.
    /// </summary>
    /// <value>The elevation view dimension tags.</value>
    public string[] ElevationViewDimensionTags
        {
            get
            {
                return new[]
                {
          Helper.AirPortsGroup,
          Helper.WaterExhaustPortsGroup,
      		Helper.AirPortsDescriptionGroup
                };
            }
        }

        /// <summary>
        /// Gets the floor plan view dimension tags.
        /// </summary>
        /// <value>The floor plan view dimension tags.</value>
        public string[] FloorPlanViewDimensionTags
        {
            get
            {
                return new[]
                {
          Helper.BoundingBoxGroup,
          Helper.WaterPortsGroup,
          Helper.TransportModulesGroup

                };
            }
        }

        /// <summary>
        /// Gets the required siphons.
        /// </summary>
        /// <value>The required siphons.</value>
        public Tuple<string, int>[] RequiredSiphons
        {
            get
            {
                // Needs one siphon without a cooler and two with one. Data must be set when this
                // is read.
                if (Data.Cooler == null)
                {
                    return new[] { Tuple.Create<string, int>("SF-P 300", 1) };
                }
                else
                {
                    return new[] { Tuple.Create<string, int>("SF-P 300", 2) };
                }
            }
        }

    /// <summary>
    /// Determines whether [is valid regulator] [the specified specification].
    /// </summary>
    /// <param name="specification">The specification.</param>
    /// <returns><c>true</c> if [is valid regulator] [the specified specification]; otherwise, <c>false</c>.</returns>
    public override bool IsValidRegulator(ISpecificationBase specification)
    {
            // Any Universal regulator is accepted without further checks. A DIGIREG regulator must
            // match this unit's key, and every other type is rejected.
            if (specification is Universal.Specification)
            {
                return true;
            }
            if (!(specification is DIGIREG.Specification))
      {
        return false;
      }

      // With no owner or no owner type, a DIGIREG regulator is accepted outright, before any key
      // comparison.
      Product product = base.Owner;
      if (product == null || product.Type == null)
      {
        return true;
      }
      // The type is read from the regulator's owner. A null or empty type means the regulator
      // cannot be matched and is refused.
      string type = Helper.DigiregUnitType(((IOwnerWritable<Product>)specification).Owner);
      if (string.IsNullOrEmpty(type))
      {
        return false;
      }

      // Built on first use and reused. UpdateTypeAndPriceListKey overwrites it whenever component
      // connections are updated. Example: for 12000 with an electric heater and a water cooler,
      // the key ends in " 12000 DI DCC" regardless of component order.
      if (_regulationConditionType == null)
      {
        _regulationConditionType = CreateTypeOrPriceListKey(false, true);
      }

      if (_regulationConditionType == null)
      {
        return false;
      }

      return string.Equals(_regulationConditionType, type);
    }

    /// <summary>
    /// Updates the type and price list key.
    /// </summary>
    public void UpdateTypeAndPriceListKey()
        {
            // With no owner, nothing is updated and the previously cached regulator key stays.
            Product owner = base.Owner;

            if (owner == null)
            {
                return;
            }

            // The three keys differ only in their flags. The regulator key (false, true) stops
            // after the heater/cooler codes. The type (true, false) and the price list key (false,
            // false) are full keys, and they differ only in the type flag passed to the water
            // heater suffix helper.
            _regulationConditionType = CreateTypeOrPriceListKey(false, true);
            owner.Type = CreateTypeOrPriceListKey(true, false).Invariant();
            Helper.SetPriceListKey(owner, CreateTypeOrPriceListKey(false, false));
        }

        #endregion Public methods

        #region Public static methods

        /// <summary>
        /// Creates the generator.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <returns>
        /// The created generator.
        /// </returns>
        public IVariantGenerator CreateGenerator(IDataSource dataSource)
        {
            // The generator is built around the current owner product, so the owner must be set
            // before variants are generated.
            return new Generator(Owner, dataSource);
        }

        void IProductGeneratorSource.CreateGenerators(IDataSource dataSource, List<IProductGenerator> generators)
        {
            // Built once. Size 8500 has its own data list, whose entries name different actuators
            // (NF24A, NM24A) and use M3-E36 for the DI variants. The other sizes share one
            // template with the size substituted.
            if (_digiregGenerator == null)
            {
                _digiregGenerator = new DIGIREG.Generator(dataSource);
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData8500());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData(10100));
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData(12000));
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData(14500));
            }

            // The shared generator is added on every call, so calling twice with the same list
            // adds it twice.
            generators.Add(_digiregGenerator);
        }
        #endregion Public static methods

        #region Protected methods and attributes

        /// <summary>
        /// Called when specification is activated.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void OnActivated(IReader reader)
        {
            base.OnActivated(reader);
            // Port regions are recomputed after the base restores the specification, so they
            // reflect the activated data.
            Data.UpdatePortRegions();
        }



        /// <summary>
        /// Determines whether [is valid air mixing actuator] [the specified specification].
        /// </summary>
        /// <param name="specification">The specification.</param>
        /// <returns>
        ///   <c>true</c> if [is valid air mixing actuator] [the specified specification]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValidAirMixingActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            // Accepts an air mixing actuator only when the regulator is DIGIREG and the actuator's
            // current type is "NM24A-SR". Without a regulator, nothing is accepted.
            if (TypeHelper.IsNull(Regulator))
            {
                return false;
            }

            return Regulator.Specification is DIGIREG.Specification && string.Equals(specification.Owner.Type.CurrentOrDefault(), "NM24A-SR");
        }

        /// <summary>
        /// Determines whether [is valid bypass actuator] [the specified specification].
        /// </summary>
        /// <param name="specification">The specification.</param>
        /// <returns>
        ///   <c>true</c> if [is valid bypass actuator] [the specified specification]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            // Every actuator is rejected by this check.
            return false;
        }

        /// <summary>
        /// Serializes the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        public override void Serialize(ISerializationData data)
        {
            // These keys must stay in step with Activator: "FlangeConfiguration" and "HasDamper"
            // are read in FillProperties, and "UnitSize" is read in CreateObject. Renaming any of
            // them stops saved data from loading.
            base.Serialize(data);
            data.AddValueType(_flangeConfiguration, "FlangeConfiguration");
            data.AddValueType(_hasDamper, "HasDamper");
            data.AddValueType(UnitSize, "UnitSize");
        }

        /// <summary>
        /// Determines whether specified specification is valid roof specification for this unit.
        /// </summary>
        /// <param name="specification">The specification.</param>
        /// <returns>
        ///     <c>true</c> if [is valid roof] [the specified specification]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
        {
            // Needs an owner, this unit's roof specification type, and an owner unit type that
            // parses as an integer equal to UnitSize. For example, "12000" matches size 12000,
            // while a non-numeric key fails TryParse and is refused.
            Product owner = ((LorsaRa.Products.Specifications.Specification)specification)?.Owner;
            if (owner == null)
            {
                return false;
            }

            if (!(specification is AlvoNor.Products.G3.DuoventModularRV.Roof.Specification))
            {
                return false;
            }

            string key = Helper.UnitType(owner);
            if (key == null)
            {
                return false;
            }
            if (!int.TryParse(key, out int unitSizeIntoKey))
            {
                return false;
            }
            return unitSizeIntoKey == UnitSize;
        }

        /// <summary>
        /// Swaps the heater and cooler.
        /// </summary>
        public void SwapHeaterAndCooler()
        {
            var list = Data.EnsureEditableComponents(true, false);
            // Finds the first heater of either of this unit's heater types and the first cooler of
            // either cooler type. They are swapped in the editable list only when both are
            // present.
            var heaterIndex = list.IndexOf(delegate (Product p) { return p.Specification is AlvoNor.Products.G3.DuoventModularRV.Heater.Water.Specification || p.Specification is AlvoNor.Products.G3.DuoventModularRV.Heater.Electric.Specification; }, true);
            var coolerIndex = list.IndexOf(delegate (Product p) { return p.Specification is AlvoNor.Products.G3.DuoventModularRV.Cooler.Water.Specification || p.Specification is AlvoNor.Products.G3.DuoventModularRV.DirectEvaporator.Specification; }, true);
            if (heaterIndex >= 0 && coolerIndex >= 0)
            {
                using (SuppressSpecificationSet(true))
                {
                    LorsaRa.Common.Collections.Helper.Swap(list, heaterIndex, coolerIndex);
                }
            }
        }

        #endregion Protected methods and attributes

        #region private methods

        /// <summary>
        /// Creates the flange configuration info key.
        /// </summary>
        /// <param name="construction">The construction.</param>
        /// <param name="flangeConfiguration">The flange configuration.</param>
        /// <returns>The created flange configuration info key.</returns>
        public static string CreateFlangeConfigurationInfoKey(Construction construction, TypeOfFlangeConfiguration flangeConfiguration)
        {
            // For Horizontal the file name ends in H, otherwise in V. A member named X with this
            // unit's Vertical construction gives "Flange_XV.PNG".
            if (construction == Construction.Horizontal)
            {
                return string.Format("Flange_{0}H.PNG", flangeConfiguration);
            }
            else
            {
                return string.Format("Flange_{0}V.PNG", flangeConfiguration);
            }
        }

        #endregion private methods

        #region Protected overrides

        /// <summary>
        /// Creates the model3 D factory.
        /// </summary>
        /// <returns>The created model3 D factory.</returns>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        /// <summary>
        /// Updates the component connections.
        /// </summary>
        protected override void UpdateComponentConnections()
        {
            base.UpdateComponentConnections();
            // Runs after the base has reconnected the components, so the type, price list key and
            // regulator key are built from the new component set.
            UpdateTypeAndPriceListKey();
        }

        /// <summary>
        /// Determines whether [is set required] [the specified property name].
        /// </summary>
        /// <param name="args">Event arguments</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns><c>true</c> if [is set required] [the specified property name]; otherwise, <c>false</c>.</returns>
        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // Changes to these property names, including the nested regulator sensor and
            // recuperator sealing paths, require the specification to be set again. All other
            // names fall through to the base rule.
            return propertyName == "Construction"
              || propertyName == "ConstructionDesign"
              || propertyName == "UnitDesign"
              || propertyName == "FlangeConfiguration"
              || propertyName == "FilterAccess"
              || propertyName == "IsDismountable"
              || propertyName == "Regulator.AirQualitySensor"
              || propertyName == "Regulator.AirHumiditySensor"
              || propertyName == "Regulator.HygieneMinimum"
              || propertyName == "ExteriorDesign"
              || propertyName == "RecuperatorCharacteristic.Sealing"
              || base.IsSetRequired(args, propertyName);
        }

        /// <summary>
        /// Sets to owner.
        /// </summary>
        /// <param name="updateAppearances">if set to <c>true</c> [update appearances].</param>
        /// <returns>
        ///   <c>true</c> if set to owner}; otherwise, <c>false</c>.
        /// </returns>
        protected override bool SetToOwner(bool updateAppearances)
        {
            // The order is fixed: bypass actuator, then normalisation under
            // SuppressSpecificationSet(false), then base.SetToOwner, then post-processing of the
            // owner's content, modules, weight and sub-change registration.
            Helper.EnsureBypassActuator(this);

            using (SuppressSpecificationSet(false))
            {
                var validFlangeConfigurations = ValidFlangeConfigurations;
                // A flange value outside the enum is replaced with the first enum member.
                if (!validFlangeConfigurations.Contains(FlangeConfiguration))
                {
                    FlangeConfiguration = validFlangeConfigurations.First();
                }

                var availableFilterAccessProperty = Owner.Value(Helper.AvailableFilterAccessProperty);
                // With a roof, a missing or multi-entry list becomes a one-element array and
                // FilterAccess is set to DoorsWithHinges. Without a roof, a missing or
                // single-entry list becomes the two choices DoorsWithHinges and RemovablePanel.
                if (Roof != null)
                {
                    if (availableFilterAccessProperty == null || availableFilterAccessProperty.Length > 1)
                    {
                        availableFilterAccessProperty = new FilterAccess[1];
                    }

                    SetValue(Helper.FilterAccessProperty, FilterAccess.DoorsWithHinges);
                }
                else
                {
                    if (availableFilterAccessProperty == null || availableFilterAccessProperty.Length == 1)
                    {
                        availableFilterAccessProperty = new[] { FilterAccess.DoorsWithHinges, FilterAccess.RemovablePanel };
                    }
                }



                SetValue(Helper.AvailableFilterAccessProperty, availableFilterAccessProperty);
            }


            // The base result is ignored, and this method ends by returning true.
            base.SetToOwner(updateAppearances);
            // Every fan component in the owner's content gets quantity 2, replacing whatever
            // quantity it had.
            for (int i = 0; i < Owner.Content.Count; i++)
            {
                var item = Owner.Content[i];
                if (item.Item.Specification is AlvoNor.Products.G3.DuoventModularRV.Fan.Specification)
                {
                    Owner.Content[i] = new ItemQuantity<Product, double>(item.Item, 2);
                }
            }
            var type = Owner?.Type?.Current;
            if (!string.IsNullOrEmpty(type))
            {
                // Swaps only when both components exist and the type contains no accepted
                // fragment. A type with "... DX DI ..." contains none of them ("DXr DI " differs),
                // so the two are swapped. The key always has text after the component codes, at
                // least " " plus the flange value, so fragments with a trailing space can match.
                if (Data.Heater != null && Data.Cooler != null && !_validVerticalConfiguration.Any(conf => type.Contains(conf)))
                {
                    SwapHeaterAndCooler();
                }
            }

            if (Data != null)
            {
                // With a pre-filter, inlet filters have "96" replaced by "48" and exhaust filters
                // have "48" replaced by "96". Without one, every filter in the content has "48"
                // replaced by "96".
                if (UsePreFilter)
                {
                    foreach (Product inletCom in Data.AirInletComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventModularRV.Filter.Specification))
                    {
                        SetFilterDepth(inletCom, "96", "48");
                    }
                    foreach (Product inletCom in Data.AirExhaustComponents.Where(c => c.Specification is AlvoNor.Products.G3.DuoventModularRV.Filter.Specification))
                    {
                        SetFilterDepth(inletCom, "48", "96");
                    }
                }
                else
                {
                    foreach (Product inletCom in Data.ProductContent.Where(c => c.Specification is AlvoNor.Products.G3.DuoventModularRV.Filter.Specification))
                    {
                        SetFilterDepth(inletCom, "48", "96");
                    }
                }
            }

            // These run after the content is final, so modules and weight use the current
            // heater/cooler, size and mixing or circulation state.
            UpdateTransportModules();
            UpdateWeight();

            var recSpec = this.Data?.Recuperator?.Specification?.Data as AlvoNor.Products.G3.DuoventModularRV.Recuperator.Data;
            if (recSpec != null)
            {
                // The name "RecuperatorCharacteristic" matches the
                // "RecuperatorCharacteristic.Sealing" entry in IsSetRequired.
                this.RegisterSubChange(false, recSpec.RecuperationCharacteristic, "RecuperatorCharacteristic");
                this.RegisterSubChange(true, recSpec.RecuperationCharacteristic, "RecuperatorCharacteristic");
            }
            return true;
        }

        /// <summary>
        /// Does the on property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            // Both damper names lead to the same action because they share one flag: dampers are
            // added when it is set and removed when it is cleared.
            if (propertyName == nameof(Specification.HasInletDamper) || propertyName == nameof(Specification.HasOutletDamper))
            {
                if (Data != null)
                {
                    if (this.HasInletDamper)
                    {
                        Data.AddDampers();
                    }
                    else
                    {
                        Data.RemoveDampers();
                    }
                }
            }
            else if (propertyName == nameof(Specification.UsePreFilter))
            {
                // Applies the same pre-filter query or removal as the UsePreFilter setter's
                // delegate.
                if (UsePreFilter)
                {
                    Data.InletPreFilter = Helper.QueryPrefilterG4(new ComponentUnitTypeCondition(typeof(AlvoNor.Products.G3.DuoventModularRV.Filter.Specification), this.Owner.Type.Current));
                }
                else
                {
                    Data.InletPreFilter = null;
                }
            }
            else if (propertyName == nameof(Specification.Roof))
            {
                var digireg = this.Regulator?.Specification as DIGIREG.Specification;
                if (digireg != null)
                {
                    // Without a roof, placements A, C and D are allowed. With a roof, the allowed
                    // list becomes a one-element array and placement is set to A. A non-DIGIREG
                    // regulator is left alone.
                    if (this.Roof == null)
                    {
                        digireg.AllowedRegulatorPlacements = new[] { RegulatorPlacement.A, RegulatorPlacement.C, RegulatorPlacement.D };
                    }
                    else
                    {
                        digireg.AllowedRegulatorPlacements = new RegulatorPlacement[1];
                        digireg.SetValue(Helper.RegulatorPlacementProperty, RegulatorPlacement.A);
                    }
                }
            }
        }

        protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);
            // Records that air mixing or circulation was touched, so the recuperator is updated
            // after the branches below.
            var airMixingOrCirculationChanged = false;
            if (property == Helper.HasAirMixingProperty)
            {
                airMixingOrCirculationChanged = true;
                // Air mixing and circulation exclude each other: turning one on turns the other
                // off. Turning either off leaves the other unchanged.
                if (Helper.HasAirMixing(this))
                {
                    Helper.SetHasCirculation(this, false);
                }
            }
            else if (property == Helper.HasCirculationProperty)
            {
                airMixingOrCirculationChanged = true;
                if (Helper.HasCirculation(this))
                {
                    Helper.SetHasAirMixing(this, false);
                }
          // When circulation changes and dampers are present, they are removed and added again so
          // the damper components are rebuilt for the new state.
          if (this.Data != null)
          {
            if (this.HasInletDamper)
            {
              this.Data.RemoveDampers();
              this.Data.AddDampers();
            }
          }
            }
            else if (property == Helper.ExteriorDesignProperty)
            {

                // Turning the exterior design off clears the roof. Turning it on clones the first
                // data source product that IsValidRoof accepts, and First throws if there is none.
                if (!Helper.ExteriorDesignProperty.Value(this))
                {
                    this.Roof = null;
                }
                else
                {
                    this.Roof = Helper.DataSource.Query<Product>().First(p => this.IsValidRoof(p.Specification as LorsaRa.Products.HVAC.Components.Roof.Specification)).CloneOrDefault();
                }


            }
            else if (property == Helper.UnitDesignProperty)
            {
                // Any design other than standard forces IsDismountable to false, and
                // SettingsProperties then stops offering it.
                if (Helper.UnitDesignProperty.Value(this) != UnitDesign.StandardDesign)
                {
                    this.SetValue(Helper.IsDismountableProperty, false);
                }
            }

            if (airMixingOrCirculationChanged)
            {
                // The recuperator is told whether the unit has mixing or circulation and is set
                // into its product again so the change takes effect.
                if (this.Data != null && this.Data.Recuperator != null && this.Data.Recuperator.Specification != null)
                {
                    (this.Data?.Recuperator?.Specification as LorsaRa.Products.HVAC.Components.Recuperator.Specification).UnitHasMixingOrCirculation = Helper.HasAirMixing(this) || Helper.HasCirculation(this);
                    this.Data.Recuperator.Specification.Set(this.Data.Recuperator);
                }
            }
        }
  #endregion Protected overrides

  #region Methods


  /// <summary>
  /// Creates the type or price list key.
  /// </summary>
  /// <param name="type">if set to <c>true</c> [type].</param>
  /// <returns>
  /// The created type or price list key.
  /// </returns>
  private string CreateTypeOrPriceListKey(bool type, bool usedForRegulatorSelection)
    {
      // Returns string.Empty when Data or the owner is missing. IsValidRegulator and
      // UpdateTypeAndPriceListKey both rely on this.
      Data data = this.Data;
      Product owner = Owner;
      if (TypeHelper.IsNull(data) || TypeHelper.IsNull(owner))
      {
        return string.Empty;
      }

      StringBuilder resultBulder = new StringBuilder();
      // Layout: name, size, recuperator letter, heater/cooler codes, then MX, C, KL, filters,
      // regulator part, flange, design code and IP55. Regulator selection stops after the codes.
      // Example: 10100, thermal, electric heater then non-reversible DX, mixing, damper, no
      // filters or regulator string, flange X gives "<name> 10100 T DI DX MX KL X" plus the design
      // code.
      resultBulder.Append("Duovent Modular RV");
      resultBulder.Append(" " + UnitSize.ToString());

      var recSpec = data?.Recuperator?.Specification as AlvoNor.Products.G3.DuoventModularRV.Recuperator.Specification;
      
      // The recuperator letter (T, E or S) is left out of the regulator key. Any other
      // configuration adds no letter.
      if (recSpec != null && !usedForRegulatorSelection)
      {
        switch (recSpec.Configuration)
        {
          case AlvoNor.Products.G3.DuoventModularRV.Recuperator.Configuration.Thermal:
            resultBulder.Append(" T");  
            break;
          case AlvoNor.Products.G3.DuoventModularRV.Recuperator.Configuration.Enthalpic:
            resultBulder.Append(" E"); 
            break;
          case AlvoNor.Products.G3.DuoventModularRV.Recuperator.Configuration.Sorption: 
            resultBulder.Append(" S");
            break;
        }
      }

      AddHeaterTypePart(type, usedForRegulatorSelection, data, resultBulder);
      if (usedForRegulatorSelection)
      {
        return resultBulder.ToString();
      }
      if (Helper.HasAirMixing(this))
      {
        resultBulder.Append(" MX");
      }
      if (Helper.HasCirculation(this))
      {
        resultBulder.Append(" C");
      }
      if (HasInletDamper)
      {
        resultBulder.Append(" KL");
      }

      // The filter part is added only when both filters exist. Without a pre-filter it reads "
      // inlet/exhaust"; with one it reads " pre+inlet/exhaust", so G4, M5 and M5 give " G4+M5/M5".
      if (TypeHelper.IsNull(data.InletFilter) == false && TypeHelper.IsNull(data.ExhaustFilter) == false)
      {
        var inletFilter = data.InletFilter.Specification as AlvoNor.Products.G3.DuoventModularRV.Filter.Specification;
        var exhaustFilter = data.ExhaustFilter.Specification as AlvoNor.Products.G3.DuoventModularRV.Filter.Specification;
        if (TypeHelper.IsNull(data.InletPreFilter))
        {
          resultBulder.Append(string.Format(" {0}/{1}", inletFilter.FiltrationClass, exhaustFilter.FiltrationClass));
        }
        else
        {
          var preFilter = data.InletPreFilter.Specification as AlvoNor.Products.G3.DuoventModularRV.Filter.Specification;
          resultBulder.Append(string.Format(" {2}+{0}/{1}", inletFilter.FiltrationClass, exhaustFilter.FiltrationClass, preFilter.FiltrationClass));
        }
      }
 


      // A null regulator string adds nothing. Whatever the helper returns is appended as is, so it
      // must bring its own leading space.
      string subStringRegulator = Helper.GetRegulationString(this.Regulator);
      if (subStringRegulator != null)
      {
        resultBulder.Append(subStringRegulator);
      }
      resultBulder.Append(" ");
      resultBulder.Append(FlangeConfiguration.ToString());

      Helper.AddUnitDesignCode(this, resultBulder);

      if (Helper.ExteriorDesignProperty.Value(this))
      {
        resultBulder.Append(" IP55");
      }

      return resultBulder.ToString();
    }

    /// <summary>
    /// Appends the component codes in the unit's order. The cooler comes first only when
    /// Helper.IsCoolerBeforeHeater holds and the key is not for regulator selection. Codes are "
    /// DX", or " DXr" when reversible, and " DCC" for a water cooler, " DI" for an electric heater,
    /// and a helper-built suffix for a water heater. An unknown non-null heater specification
    /// throws NotSupportedException, while an unknown cooler adds nothing.
    /// </summary>
    private static void AddHeaterTypePart(bool type, bool usedForRegulatorSelection, Data data, StringBuilder resultBulder)
    {
      if (data == null)
      {
        return;
      }

      if (Helper.IsCoolerBeforeHeater(data) && !usedForRegulatorSelection)
      {
        if (data.Cooler != null)
        {
          if (data.Cooler.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)
          {
            if (!usedForRegulatorSelection && (data.Cooler.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification).IsReversible)
            {
              resultBulder.Append(" DXr");
            }
            else
            {
              resultBulder.Append(" DX");
            }
          }
          else if (data.Cooler.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
          {
            resultBulder.Append(" DCC");
          }
        }
        if (data.Heater != null)
        {
          if (data.Heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
          {
            resultBulder.Append(" DI");
          }
          else if (data.Heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
          {
            Helper.AddWaterHeaterTypeSufix(resultBulder, data.Heater, type, false);
          }
          else if (data.Heater.Specification != null)
          {
            throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
          }
        }
      }
      else
      {
        if (data.Heater != null)
        {
          if (data.Heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
          {
            resultBulder.Append(" DI");
          }
          else if (data.Heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
          {
            Helper.AddWaterHeaterTypeSufix(resultBulder, data.Heater, type, false);
          }
          else if (data.Heater.Specification != null)
          {
            throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
          }
        }
        if (data.Cooler != null)
        {
          if (data.Cooler.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)
          {
            if (!usedForRegulatorSelection && (data.Cooler.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification).IsReversible)
            {
              resultBulder.Append(" DXr");
            }
            else
            {
              resultBulder.Append(" DX");
            }
          }
          else if (data.Cooler.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
          {
            resultBulder.Append(" DCC");
          }
        }
      }
    }

    private void UpdateTransportModules()
    {
      // Throws KeyNotFoundException for any size outside the four tabled ones.
      Size3 m0Size = _m1ModuleSizes[this.UnitSize];
      StringBuilder sb = new StringBuilder();
      // The component codes are built with type=true and trimmed to form the key into the m1
      // weights. An empty result, meaning no heater or cooler, becomes "D". For example, 8500 with
      // only an electric heater gives "DI", which weighs 408.
      AddHeaterTypePart(true, false, this.Data, sb);
      string moduleHeaterTypeKey = sb.ToString().Trim();

      if (String.IsNullOrEmpty(moduleHeaterTypeKey))
      {
        moduleHeaterTypeKey = "D";
      }
      // The key must be one of the sixteen codes stored by AddM1Modules. Any other code, including
      // a cooler-first order not listed there, throws KeyNotFoundException.
      double moduleWeight = _m1ModuleWeights[this.UnitSize][moduleHeaterTypeKey];

      TransportModuleData m1 = new TransportModuleData(m0Size, moduleWeight);
      // The m2 module depends on mixing or circulation. For 12000 it is 2084x1934x1149 weighing
      // 446 with them, and 2084x1934x757 weighing 387 without.
      TransportModuleData m2 = (this.HasAirMixing() || this.HasCirculation()) ? _m2WithAirMixingModuleSizes[this.UnitSize] : _m2WithoutAirMixingModuleSizes[this.UnitSize];
      TransportModuleData m3 = _m3ModuleSizes[this.UnitSize];
      // Three modules are always written to the owner, in the order m1, m2, m3.
      this.Owner.SetValue(Helper.TransportModulesProperty, new[] { m1, m2, m3 });
    }

    private void UpdateWeight()
    {
      var hasMXorC = this.HasAirMixing() || this.HasCirculation();
      // Total weight is the table weight, plus the DIGIREG weight, plus the roof weight when this
      // unit's own roof type is fitted. For 12000 with heater and cooler, mixing and a roof, that
      // is 1226 + DIGIREG weight + 64.
      var wk = new WeightKey(this.UnitSize, _weightProvider.GetHeaterConfig(this), this.Construction, ConstructionDesign.FloorDesign, hasMXorC);
      double weight = _weightProvider.GetWeight(wk) + _weightProvider.GetDigiregWeight(this);
      if (this.Roof?.Specification is AlvoNor.Products.G3.DuoventModularRV.Roof.Specification)
      {
        weight += GetRoofWeight(this.UnitSize, hasMXorC);
      }
      this.Owner.SetWeight(weight);
    }

    private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData8500()
    {
      // The configuration names follow the pattern of the key from CreateTypeOrPriceListKey with
      // usedForRegulatorSelection true, such as "<name> 8500 DI DX". Entries with a DI code list a
      // heater sensor and use M3-E36, and entries with a DC code add the extra TGCU MP3 and ESU
      // C40-V6.3 B parts.
      yield return DIGIREG.Generator.CreateData<Specification>("Duovent Modular RV 8500", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "NF24A", "NM24A", null, Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>("Duovent Modular RV 8500 DI", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "NF24A", "NM24A", null, Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>("Duovent Modular RV 8500 DI DCC", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "NF24A", "NM24A", null, Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>("Duovent Modular RV 8500 DI DX", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "NF24A", "NM24A", null, Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>("Duovent Modular RV 8500 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "NF24A", "NM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>("Duovent Modular RV 8500 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "NF24A", "NM24A", null, Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>("Duovent Modular RV 8500 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "NF24A", "NM24A", null, Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>("Duovent Modular RV 8500 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "NF24A", "NM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>("Duovent Modular RV 8500 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "NF24A", "NM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV);
    }

    private static IEnumerable<DIGIREG.Generator.Data> CreateDigiregGeneratorData(int unitSize)
    {
      // The same nine combinations as for 8500, with the size substituted. These entries list
      // SF24A and SM24A actuators and use M3-E72 for the DI variants.
      yield return DIGIREG.Generator.CreateData<Specification>(string.Format("Duovent Modular RV {0}", unitSize), "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "SF24A", "SM24A", null, Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>(string.Format("Duovent Modular RV {0} DI", unitSize), "M3-E72", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "SF24A", "SM24A", null, Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>(string.Format("Duovent Modular RV {0} DI DCC", unitSize), "M3-E72", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "SF24A", "SM24A", null, Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>(string.Format("Duovent Modular RV {0} DI DX", unitSize), "M3-E72", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "SF24A", "SM24A", null, Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>(string.Format("Duovent Modular RV {0} DC", unitSize), "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "SF24A", "SM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>(string.Format("Duovent Modular RV {0} DCC", unitSize), "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "SF24A", "SM24A", null, Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>(string.Format("Duovent Modular RV {0} DX", unitSize), "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "SF24A", "SM24A", null, Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>(string.Format("Duovent Modular RV {0} DC DX", unitSize), "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "SF24A", "SM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV);
      yield return DIGIREG.Generator.CreateData<Specification>(string.Format("Duovent Modular RV {0} DC DCC", unitSize), "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "SF24A", "SM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV);
    }

    private static double GetRoofWeight(int unitSize, bool hasMX)
    {
      // Roof weight by size, with or without mixing or circulation: 8500 is 50 or 46, 10100 is 55
      // or 50, 12000 is 64 or 56, and 14500 is 70 or 62. Any other size throws ArgumentException.
      if (hasMX)
      {
        switch (unitSize)
        {
          case 8500: return 50;
          case 10100: return 55;
          case 12000: return 64;
          case 14500: return 70;
        }
      }
      else
      {
        switch (unitSize)
        {
          case 8500: return 46;
          case 10100: return 50;
          case 12000: return 56;
          case 14500: return 62;
        }
      }
      throw new ArgumentException($"Unknown unit size: {unitSize}");
    }
    #endregion Methods

    #region Private static methods

    private static void InitValidConfigurations()
        {
            // Each fragment is two component codes followed by a space, in the order they appear
            // in the type key. Reversible DX fragments list DXr before the heater, and all others
            // list the heater first.
            _validVerticalConfiguration = new HashSet<string>();

            _validVerticalConfiguration.Add("DI DX ");
            _validVerticalConfiguration.Add("DCA DX ");
            _validVerticalConfiguration.Add("DCB DX ");
            _validVerticalConfiguration.Add("DXr DI ");
            _validVerticalConfiguration.Add("DXr DCA ");
            _validVerticalConfiguration.Add("DXr DCB ");
            _validVerticalConfiguration.Add("DI DCC ");
            _validVerticalConfiguration.Add("DCA DCC ");
            _validVerticalConfiguration.Add("DCB DCC ");

        }

        private static void AddM1Modules(int unitSize, string values)
        {
            // Tabs become spaces so that either separator splits the line. Two separators in a row
            // would produce an empty token, which makes double.Parse throw.
            values = values.Replace("\t", " ");
            string[] split = values.Split(' ');
            int index = 0;
            // The first token is the m1 dimension string. The sixteen weights that follow are read
            // in fixed order, so the assignments below must match the column order of the input
            // strings.
            _m1ModuleSizes[unitSize] = Helper.ParseTransportModuleSize(split[index++]);
            Dictionary<string, double> dimensions = new Dictionary<string, double>();
            dimensions["D"] = double.Parse(split[index++]);
            dimensions["DI"] = double.Parse(split[index++]);
            dimensions["DCA"] = double.Parse(split[index++]);
            dimensions["DCB"] = double.Parse(split[index++]);
            dimensions["DX"] = double.Parse(split[index++]);
            dimensions["DXr"] = double.Parse(split[index++]);
            dimensions["DCC"] = double.Parse(split[index++]);
            dimensions["DCA DX"] = double.Parse(split[index++]);
            dimensions["DCB DX"] = double.Parse(split[index++]);
            dimensions["DXr DCA"] = double.Parse(split[index++]);
            dimensions["DXr DCB"] = double.Parse(split[index++]);
            dimensions["DCA DCC"] = double.Parse(split[index++]);
            dimensions["DCB DCC"] = double.Parse(split[index++]);
            dimensions["DI DX"] = double.Parse(split[index++]);
            dimensions["DXr DI"] = double.Parse(split[index++]);
            dimensions["DI DCC"] = double.Parse(split[index++]);

            _m1ModuleWeights[unitSize] = dimensions;
        }

        private static void InitTransportModules()
    {
      // Every table is created fresh here. The static constructor calls this once, before any
      // lookup.
      _m2WithAirMixingModuleSizes = new Dictionary<int, TransportModuleData>();
      _m2WithoutAirMixingModuleSizes = new Dictionary<int, TransportModuleData>();
      _m3ModuleSizes = new Dictionary<int, TransportModuleData>();
      _m1ModuleSizes = new Dictionary<int, Size3>();
      _m1ModuleWeights = new Dictionary<int, Dictionary<string, double>>();

            // Each entry takes a dimension string and a weight. With mixing, the m2 module is
            // taller (1071 or 1149 against 757) and heavier; m3 has the same 442 height for every
            // size.
            _m2WithAirMixingModuleSizes[8500] = Helper.CreateModuleData("1770x1620x1071", 382);
            _m2WithAirMixingModuleSizes[10100] = Helper.CreateModuleData("1927x1777x1071", 395);
            _m2WithAirMixingModuleSizes[12000] = Helper.CreateModuleData("2084x1934x1149", 446);
            _m2WithAirMixingModuleSizes[14500] = Helper.CreateModuleData("2241x2091x1149", 594);

            _m2WithoutAirMixingModuleSizes[8500] = Helper.CreateModuleData("1770x1620x757", 339);
            _m2WithoutAirMixingModuleSizes[10100] = Helper.CreateModuleData("1927x1777x757", 350);
            _m2WithoutAirMixingModuleSizes[12000] = Helper.CreateModuleData("2084x1934x757", 387);
            _m2WithoutAirMixingModuleSizes[14500] = Helper.CreateModuleData("2241x2091x757", 532);

            _m3ModuleSizes[8500] = Helper.CreateModuleData("1770x1620x442", 174);
            _m3ModuleSizes[10100] = Helper.CreateModuleData("1927x1777x442", 194);
            _m3ModuleSizes[12000] = Helper.CreateModuleData("2084x1934x442", 217);
            _m3ModuleSizes[14500] = Helper.CreateModuleData("2241x2091x442", 238);

            // Each line gives the m1 dimensions followed by sixteen weights. For 8500, "D" is 394,
            // "DI" is 408 and "DI DCC" is 454.
            AddM1Modules(8500, "1770x1620x1149 394 408\t412\t419\t441\t441\t439\t459\t466\t459\t466\t457\t464\t455\t455\t454");
            AddM1Modules(10100, "1927x1777x1149 396 413\t417\t427\t457\t457\t455\t478\t488\t478\t488\t476\t486\t473\t473\t471");
            AddM1Modules(12000, "2084x1934x1228 490 512\t517\t528\t561\t561\t559\t589\t599\t589\t599\t586\t597\t583\t583\t581");
            AddM1Modules(14500, "2241x2091x1306 630 656\t662\t674\t713\t713\t710\t744\t757\t744\t757\t742\t754\t738\t738\t735");
        }

        private static void SetFilterDepth(Product item, string oldDepth, string newDepth)
        {
            // Only the first content line is checked for oldDepth, but a match rewrites every
            // line. For example, ["...48..."] with old "48" and new "96" becomes ["...96..."].
            // Null content or no match leaves everything unchanged.
            var filterContent = item.Value(Helper.FilterContentProperty);
            var content = filterContent?.FirstOrDefault();
            if (content == null)
            {
                content = string.Empty;
            }
            if (content.Contains(oldDepth))
            {
                for (int i = 0; i < filterContent.Count; i++)
                {
                    filterContent[i] = filterContent[i].Replace(oldDepth, newDepth);
                }
            }
        }

        #endregion
    }
}
