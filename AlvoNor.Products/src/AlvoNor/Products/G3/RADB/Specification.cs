/*
 * Builds the RADB recuperator unit: its editable settings, the rules that pick a matching heater,
 * filter, regulator and roof, and the unit's type string and price-list key. The size of the unit
 * comes from its inlet flow, rounded down to whole thousands, and several rules depend on that
 * size. After each connection update, the type and key are rebuilt from the first fan's rated
 * voltage, the heater, the size, the construction, the bypass and the regulator. A nested
 * generator creates unit variants by cloning the owner and changing only the construction, the
 * bypass and the heater. When a RADB regulator is fitted, the alternative fans from Data replace
 * the unit's fans in the output products.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.Physics.Flows.Intervals;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

#endregion

namespace AlvoNor.Products.G3.RADB
{
  public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, ISpecificationWithConstruction, IVariantGeneratorSource
  {
    #region Fields

    public static readonly IProperty InletFilterProperty;
    public static readonly IProperty ExhaustFilterProperty;
    public static readonly IProperty HeaterProperty;
    public static readonly IProperty RegulatorProperty;
    public static readonly IProperty HasBypassProperty;

    private Construction _construction;

    #endregion

    #region Constructors

    /// <summary>
    /// Heater and the two filters are exposed as paths from the product through its specification
    /// and its Data. The regulator and bypass properties are clones of the base definitions, and
    /// the bypass clone is marked read-only so that users cannot edit it here.
    /// </summary>
    static Specification()
    {
      RegulatorProperty = LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(LorsaRa.Products.HVAC.Units.Specification.RegulatorProperty);

      HeaterProperty = Product.SpecificationProperty.SubProperty(
        DataProperty.SubProperty(Data.HeaterProperty));

      InletFilterProperty = Product.SpecificationProperty.SubProperty(
        DataProperty.SubProperty(Data.InletFilterProperty));

      ExhaustFilterProperty = Product.SpecificationProperty.SubProperty(
        DataProperty.SubProperty(Data.ExhaustFilterProperty));

      HasBypassProperty = LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(LorsaRa.Products.HVAC.Units.Recuperator.Specification.HasBypassProperty);
      LorsaRa.Common.Metadata.IsReadOnly[HasBypassProperty.Metadata] = true;
    }

    #endregion

    #region Public properties

    public override string Name
    {
      get { return AlvoNor.Products.Properties.Resources.RADB_SpecificationName; }
    }

    /// <summary>
    /// Settings are listed in this order: heater, inlet filter, exhaust filter, the base settings,
    /// bypass and construction.
    /// </summary>
    public override IEnumerable<IProperty> SettingsProperties
    {
      get
      {
        yield return HeaterProperty;
        yield return InletFilterProperty;
        yield return ExhaustFilterProperty;

        foreach (var b in base.SettingsProperties)
        {
          yield return b;
        }

        yield return HasBypassProperty;
        yield return Helper.ConstructionProperty;
      }
    }

    #region Heater


    /// <summary>
    /// A product matches if it satisfies either the electric heater rule or the water heater rule.
    /// </summary>
    public ICondition<Product> HeaterCondition
    {
      get
      {
        var cond = new ConditionGroup<Product>(ElectricHeaterCondition, WaterHeaterCondition);
        cond.Operation = LogicalMultaryOperators.Or;
        return cond;
      }
    }

    /// <summary>
    /// The electric heater must have the input power that fits the unit size. For example, a size
    /// of 3000 requires 8000, and both 4000 and 5000 require 12000.
    /// </summary>
    public ICondition<Product> ElectricHeaterCondition
    {
      get
      {
        var conditionGroup = new ConditionGroup<Product>(LogicalMultaryOperators.And) { Operation = LogicalMultaryOperators.And };
        conditionGroup.Children.Add(new ProductSpecificationCondition(typeof(AlvoNor.Products.G3.RADB.Heater.Electric.Specification)));

        double inputPower = 0;
        switch (GetUnitSizeRange())
        {
          case 1000:
            inputPower = 4000;
            break;
          case 2000:
            inputPower = 6000;
            break;
          case 3000:
            inputPower = 8000;
            break;
          case 4000:
          case 5000:
            inputPower = 12000;
            break;
        }
        conditionGroup.Children.Add(new PropertyCondition<double>(LorsaRa.Products.Helper.InputPowerProperty.Property, Data.Heater, Owner,
            new ContainmentCondition<double>(new EnumerableContainment<double>(inputPower))));

        return conditionGroup;
      }
    }

    public ICondition<Product> WaterHeaterCondition
    {
      get
      {
        // A water heater matches only if Helper.UnitType gives it a non-empty string and the
        // owner's current type text contains that string.
        return new PredicateCondition<Product>(p =>
        {
          if (!(p.Specification is Heater.Water.Specification))
          {
            return false;
          }

          var str = Helper.UnitType(p);
          if (string.IsNullOrEmpty(str))
          {
            return false;
          }

          return Owner.Type.CurrentOrDefault().Contains(str);
        });
      }

    }

    #endregion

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

    /// <summary>
    /// The filter must be a Filter product whose filtration class, read through Data.InletFilter,
    /// is G4.
    /// </summary>
    public ICondition<Product> FilterCondition
    {
      get
      {
        var cond = new ConditionGroup<Product>(LogicalMultaryOperators.And) { Operation = LogicalMultaryOperators.And };
        cond.Children.Add(new ProductSpecificationCondition(typeof(Filter.Specification)));
        cond.Children.Add(new PropertyCondition<FiltrationClasses>(LorsaRa.Products.HVAC.Components.Filter.Specification.FiltrationClassProperty.Property, Data.InletFilter, base.Owner,
           new ContainmentCondition<FiltrationClasses>(new EnumerableContainment<FiltrationClasses>(FiltrationClasses.G4))));
        return cond;
      }
    }

    public Construction Construction
    {
      get
      {
        return _construction;
      }
      set
      {
        // An equal value returns early, so SetValue is not called and no change is raised.
        if (_construction == value)
        {
          return;
        }

        SetValue<Construction>("Construction", value != _construction, value, ref _construction);
      }
    }

    public IEnumerable<Construction> ValidConstructions
    {
      get
      {
        yield return AlvoNor.Products.Construction.Horizontal;
        yield return AlvoNor.Products.Construction.Vertical;
      }
    }

    public override IEnumerable<Product> InletOutputProducts
    {
      get
      {
        // With a RADB regulator, every fan is removed from the inlet outputs and
        // Data.AlternativeInletFan is added in its place. Otherwise the base list is returned as
        // it is.
        var original = base.InletOutputProducts;
        if (UseAlternativeFans)
        {
          // we will switch the unit's fans with alternative fan

          return
              original
              .Where((p) => !(p.Specification is Fan.Specification)) // remove all fans
              .Concat(Data.AlternativeInletFan) // and add alternative fan
              .NonNull();
        }
        else
        {
          return original;
        }
      }
    }

    public override IEnumerable<Product> ExhaustOutputProducts
    {
      get
      {
        // This works the same as the inlet side but uses Data.AlternativeExhaustFan.
        var original = base.ExhaustOutputProducts;
        if (UseAlternativeFans)
        {
          // we will switch the unit's fans with alternative fan

          return
              original
              .Where((p) => !(p.Specification is Fan.Specification)) // remove all fans
              .Concat(Data.AlternativeExhaustFan) // and add alternative fan
              .NonNull();
        }
        else
        {
          return original;
        }
      }
    }

    #endregion

    #region Internal properties

    internal bool UseAlternativeFans
    {
      get
      {
        return Regulator != null && Regulator.Specification is G3.RADB.Regulator.Specification;
      }
    }

    #endregion

    #region Overridden methods

    /// <summary>
    /// Only the RADB regulator is accepted, and only for sizes up to 3000. Because GetUnitSizeRange
    /// returns -1 when Data is null, that case also passes the size check.
    /// </summary>
    public override bool IsValidRegulator(ISpecificationBase specification)
    {
      if ((GetUnitSizeRange() <= 3000) && (specification is G3.RADB.Regulator.Specification))
        return true;

      return false;
    }

    /// <summary>
    /// The type uses createType: true, so it includes " BP" when the recuperator has a bypass. The
    /// price-list key is built with false and leaves that part out.
    /// </summary>
    public void UpdateTypeAndPriceListKey()
    {
      Product owner = Owner;
      if (owner.IsNull())
      {
        return;
      }

      owner.Type = CreateTypeOrPriceListKey(createType: true).Invariant();
      Helper.SetPriceListKey(owner, CreateTypeOrPriceListKey(createType: false));
    }

    #endregion

    #region Public methods

    public IVariantGenerator CreateGenerator(IDataSource dataSource)
    {
      return new Generator(Owner, dataSource);
    }

    /// <summary>
    /// The roof must be a RADB roof, the construction must not be vertical, and the roof's size
    /// list must contain the unit size as text, such as "2000".
    /// </summary>
    public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
    {
      var roof = specification as AlvoNor.Products.G3.RADB.Roof.Specification;

      if (roof == null)
      {
        return false;
      }

      if (Construction == AlvoNor.Products.Construction.Vertical)
        return false;

      return Helper.UnitRoofSize(roof.Owner).Contains(this.GetUnitSizeRange().ToString());
    }

    public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
    {
      return false;
    }

    #endregion

    #region Protected methods

    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
      return new Model3DFactory(this);
    }

    /// <summary>
    /// The type and key are rebuilt after the base has updated the connections, because the type
    /// reads the fans, heater and regulator from the current data.
    /// </summary>
    protected override void UpdateComponentConnections()
    {
      base.UpdateComponentConnections();
      UpdateTypeAndPriceListKey();
    }

    /// <summary>
    /// Setting Construction also counts as a change that must be applied to the specification.
    /// </summary>
    protected override bool IsSetRequired(EventArgs args, string propertyName)
    {
      return propertyName == "Construction" || base.IsSetRequired(args, propertyName);
    }

    #endregion

    #region Methods

    /// <summary>
    /// The flow's upper bound is multiplied by 3600, cast to int and then rounded down to whole
    /// thousands. For example, 0.6 × 3600 = 2160, which becomes 2160 / 1000 × 1000 = 2000.
    /// </summary>
    public int GetUnitSizeRange()
    {
      var data = Data;

      if (data == null)
      {
        return -1;
      }

      return (int)(data.AirInletInputPortData.ValidFlow.Interval(LorsaRa.Physics.Flows.Helper.VolumeFlowProperty).ToValue * 3600) / 1000 * 1000; // we need KILO!
    }

    /// <summary>
    /// Parts are joined in this order: the voltage prefix, the heater code, the size, " S" with H
    /// or V, an optional " BP", and the regulator part. For example, a 230 V fan, an electric
    /// heater, size 2000, horizontal construction, a bypass and a RADB regulator give "RADB-DI 2000
    /// SH BP VAV (3T)".
    /// </summary>
    private string CreateTypeOrPriceListKey(bool createType)
    {
      var data = Data;
      var owner = Owner;
      if (data.IsNull() || owner.IsNull())
        return string.Empty;

      string type = string.Empty;

      var fans = Data.ProductContent;
      if (fans.IsNullOrEmpty())
      {
        throw new NotSupportedException("The unit must contain at least one fan in each branch");
      }

      // take first fan.. we need only one to detect voltage
      Product mainFan = null;
      // The first product with a Fan specification is used. Only its voltage is read, and no other
      // fans are checked.
      foreach (var prod in fans)
      {
        if (prod.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification)
        {
          mainFan = prod;
          break;
        }
      }

      if (mainFan.IsNull())
      {
        throw new NotSupportedException("The unit must contain at least one fan in each branch");
      }

      // A voltage of 230 gives "RADB-" and 400 gives "RADT-". Any other value throws, and so does
      // an empty content list or one with no fan.
      var unitVoltage = (double)mainFan[LorsaRa.Products.Helper.RatedVoltageProperty];
      if (unitVoltage == 230)
      {
        type = "RADB-";
      }
      else if (unitVoltage == 400)
      {
        type = "RADT-";
      }
      else
      {
        throw new NotSupportedException(string.Format("Unit type can not be recognized. {0} property of {1} is not set correctly", LorsaRa.Products.Helper.RatedVoltageProperty.Name, mainFan.Name.Current));
      }


      // heater
      var heater = data.Heater;
      // A null heater adds "D ", an electric heater adds "DI " and a water heater adds "DC ". A
      // heater whose Specification is null matches no branch and adds nothing.
      if (heater == null)
      {
        type += "D ";
      }
      else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
      {
        type += "DI ";
      }
      else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
      {
        type += "DC ";
      }
      else if (heater.Specification != null)
      {
        throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
      }

      // unit size
      type += GetUnitSizeRange().ToString();

      // construction
      type += " S";
      // Every value other than Horizontal, Vertical included, adds "V".
      if (Construction == AlvoNor.Products.Construction.Horizontal)
      {
      type += "H";
      }
      else
        type += "V";

      // bypass
      if (createType && this.RecuperatorHasBypass)
      {
        type += " BP";
      }

      // regulation type
      type += GetRegulationTypePart(owner);

      return type;
    }

    private static string GetRegulationTypePart(Product product)
    {
      // The product's specification is cast to the HVAC unit specification. A DIGIREG regulator
      // adds its revolution control type after a space, a RADB regulator adds " VAV (3T)", and no
      // regulator or any other kind adds nothing.
      var regulator = (product.Specification as LorsaRa.Products.HVAC.Units.Specification).Regulator;

      if (regulator == null)
      {
        return string.Empty;
      }

      if(regulator.Specification is G9.DIGIREG.Specification)
      {
        //G9.DIGIREG
        var reg9 = regulator.Specification as G9.DIGIREG.Specification;
        return " " + reg9.RevolutionControlType.ToString();
      }
      else if (regulator.Specification is G3.RADB.Regulator.Specification)
      {
        return " VAV (3T)";
      }

      return string.Empty;
    }

    #endregion

    #region Nested

    public class Generator : VariantGeneratorBase
    {
      public Generator(Product original, IDataSource dataSource)
        : base(original, dataSource)
      {
      }

      public override UnitType UnitType
      {
        get { return UnitType.Recuperation; }
      }

      /// <summary>
      /// Five combinations are offered. Horizontal construction with an electric heater is not
      /// among them.
      /// </summary>
      protected override void FillAllOptions(HashSet<Options> possibleVariants)
      {
        possibleVariants.Add(new Options()
        {
          Construction = AlvoNor.Products.Construction.Vertical,
          Heater = Options.HeaterType.ElectricHeater,
        });

        possibleVariants.Add(new Options()
        {
          Construction = AlvoNor.Products.Construction.Horizontal,
          Heater = Options.HeaterType.NoHeater,
        });

        possibleVariants.Add(new Options()
        {
          Construction = AlvoNor.Products.Construction.Vertical,
          Heater = Options.HeaterType.NoHeater,
        });

        possibleVariants.Add(new Options()
        {
          Construction = AlvoNor.Products.Construction.Vertical,
          Heater = Options.HeaterType.WaterHeater,
        });

        possibleVariants.Add(new Options()
        {
          Construction = AlvoNor.Products.Construction.Horizontal,
          Heater = Options.HeaterType.WaterHeater,
        });
      }

      /// <summary>
      /// The variant is built inside SuppressSpecificationSet, and each variant has its bypass
      /// turned off. A variant with no heater clears it. An electric variant keeps the heater
      /// cloned from the original. A water variant takes a clone of the first product in the data
      /// source that meets WaterHeaterCondition, and First throws if no product does.
      /// </summary>
      protected override Product CreateVariant(Options options)
      {
        var variant = Original.CloneWithoutSpecification();
        var specification = Original.Specification.CloneOrDefault() as Specification;

        using (specification.SuppressSpecificationSet())
        {
          variant.Specification = specification;
          specification.Construction = options.Construction;

          ((specification.Data.Recuperator.Specification as G3.RADB.Recuperator.Specification)).HasBypass = false;

          switch (options.Heater)
          {
            case Options.HeaterType.NoHeater:
              specification.Data.Heater = null;
              break;
            case Options.HeaterType.ElectricHeater:
              break;
            case Options.HeaterType.WaterHeater:
              {
                var condition = specification.WaterHeaterCondition;
                specification.Data.Heater = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).Clone();
                break;
              }
          }

        }
        return variant;
      }
    }

    #endregion
  }
}
