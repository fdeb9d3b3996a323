/*
 * Describes the EHR280 recuperation unit. It keeps a flange configuration and an orientation,
 * which FillProperties reads on load and Serialize writes back under the same names. It publishes
 * these with the inlet filter and remote controller flag as settings, and supplies conditions for
 * choosing inlet filter and preheater products. Each time component connections are updated, it
 * rebuilds the owner's type and price-list key from the flange and remote-controller values. Its
 * generator produces a product variant with the remote controller switched on, and before the
 * specification is set to its owner a bypass and air-mixing actuator is ensured.
 */
namespace AlvoNor.Products.G3.EHR280;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Service.Common;
using System.Collections.Generic;
using Resources = Properties.Resources;
using Helper = AlvoNor.Products.Helper;

/// <summary>
/// The specification for the EHR280 recuperation unit
/// </summary>
/// <remarks>
/// <para>History</para>
/// <list type="table">
/// <listheader>
/// <term>Version</term>
/// <description>Description</description>
/// </listheader>
/// <item>
/// <term>2.0.0.0</term>
/// <description> Initial implementation. </description>
/// </item>
/// </list>
/// </remarks>
public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, IVariantGeneratorSource, ISpecificationWithConstruction
{
    [Activator]
    public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new Specification();
        }

        /// <summary>
        /// The base runs first. The two values then go straight into the backing fields, bypassing
        /// the setters and their SetValue calls. Missing values default to H and Upwards.
        /// </summary>
        public override void FillProperties(IDeserializationData data, object item)
        {
            base.FillProperties(data, item);

            var spec = (Specification)item;

            spec._flangeConfiguration = data.GetPropertyValue<TypeOfFlangeConfiguration>(nameof(FlangeConfiguration), TypeOfFlangeConfiguration.H);
            spec._orientation = data.GetPropertyValue<Orientation>(nameof(Orientation), Orientation.Upwards);
        }
    }

    public class Generator : VariantGeneratorBase
    {
        public Generator(Product original, IDataSource dataSource) : base(original, dataSource)
        {
        }

        public override UnitType UnitType => Products.UnitType.Recuperation;

        /// <summary>
        /// The product is cloned without its specification and the specification is cloned with the
        /// generator's context. Only the RemoteConroler option is applied, inside the
        /// SuppressSpecificationSet scope, which ends before the clone is attached to the product.
        /// </summary>
        protected override LorsaRa.Products.Product CreateVariant(Options options)
        {
            var product = Original.CloneWithoutSpecification();

            var spec = ((Specification)Original.Specification).CloneWithContext(CloningContext);
            using (spec.SuppressSpecificationSet())
            {
                spec.Data.UseRemoteControler = options.RemoteConroler;
            }
            product.Specification = spec;
            return product;
        }

        protected override void FillAllOptions(HashSet<Options> possibleVariants)
        {
            // Adds a single combination: vertical construction with the remote controller.
            possibleVariants.Add(new Options() { Construction = Products.Construction.Vertical, RemoteConroler = true });
        }


        /// <summary>
        /// Two options match only when both construction and the remote controller flag agree.
        /// </summary>
        protected override bool OptionsEquals(Options a, Options b)
        {
            return a.Construction == b.Construction && a.RemoteConroler == b.RemoteConroler;
        }
    }

    /// <summary>
    /// Path from the product's specification through the data to the remote controller flag. The
    /// inlet filter path below chains the same steps one call at a time.
    /// </summary>
    public static readonly IProperty RemoteControlerProperty = Product.SpecificationProperty.SubProperty(DataProperty.SubProperty(Data.UseRemoteControlerProperty));
    public static readonly IProperty FlangeConfigurationProperty = Product.SpecificationProperty.SubProperty(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>(nameof(FlangeConfiguration), true, false));
    public static readonly IProperty OrientationProperty = Product.SpecificationProperty.SubProperty(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>(nameof(Orientation), true, false));
    public static readonly IProperty InletFilterProperty = Product.SpecificationProperty.SubProperty(DataProperty).SubProperty(Data.InletFilterProperty);

    /// <summary>
    /// Places flange configuration and orientation in the shared settings group with names from the
    /// resources. It sets the same three read-only flags on them and on the inlet filter property.
    /// </summary>
    static Specification()
    {
        LorsaRa.Common.Metadata.Group[FlangeConfigurationProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
        LorsaRa.Common.Metadata.Name[FlangeConfigurationProperty.Metadata] = Resources.FlangeConfiguration;
        LorsaRa.Common.Metadata.IsReadOnlyValueAccess[FlangeConfigurationProperty.Metadata] = false;
        LorsaRa.Common.Metadata.IsReadOnlyValue[FlangeConfigurationProperty.Metadata] = true;
        LorsaRa.Common.Metadata.IsReadOnly[FlangeConfigurationProperty.Metadata] = false;

        LorsaRa.Common.Metadata.Group[OrientationProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
        LorsaRa.Common.Metadata.Name[OrientationProperty.Metadata] = Resources.Orientation;
        LorsaRa.Common.Metadata.IsReadOnlyValueAccess[OrientationProperty.Metadata] = false;
        LorsaRa.Common.Metadata.IsReadOnlyValue[OrientationProperty.Metadata] = true;
        LorsaRa.Common.Metadata.IsReadOnly[OrientationProperty.Metadata] = false;

        LorsaRa.Common.Metadata.IsReadOnlyValueAccess[InletFilterProperty.Metadata] = false;
        LorsaRa.Common.Metadata.IsReadOnlyValue[InletFilterProperty.Metadata] = true;
        LorsaRa.Common.Metadata.IsReadOnly[InletFilterProperty.Metadata] = false;
    }

    public override string Name => Resources.G3_EHR_SpecificationName;

    /// <summary>
    /// Replaces the inherited settings entirely with these four, in this order.
    /// </summary>
    public override IEnumerable<IProperty> SettingsProperties
    {
        get
        {
            yield return InletFilterProperty;
            yield return FlangeConfigurationProperty;
            yield return OrientationProperty;
            yield return RemoteControlerProperty;
        }
    }

    public new Data Data
    {
        get => base.Data as Data;
        set => base.Data = value;
    }

    /// <summary>
    /// A new condition is built on each get, and Data.InletFilter is read when the predicate runs,
    /// so it reflects the current filter. Non-filter products fail. A product of the current
    /// filter's class passes only if ProductsComparer finds it equal to the current filter. Any
    /// other class passes when its unit type is non-empty and the owner's current type starts with
    /// it.
    /// </summary>
    public ICondition<Product> InletFilterCondition
    {
        get => new PredicateCondition<Product>(p =>
        {
            if (p.Specification is not Filter.Specification s)
            {
                return false;
            }
            // The cast assumes the current inlet filter's specification is a filter specification.
            var cl = ((Filter.Specification)Data.InletFilter.Specification).FiltrationClass;

            if (s.FiltrationClass == cl)
            {
                return Helper.ProductsComparer.Equals(p, Data.InletFilter);
            }


            var unitType = p.UnitType();
            if (string.IsNullOrEmpty(unitType))
            {
                return false;
            }

            if (Owner.Type.Current.StartsWith(unitType))
            {
                return true;
            }

            return false;
        });
    }

    private TypeOfFlangeConfiguration _flangeConfiguration;
    public TypeOfFlangeConfiguration FlangeConfiguration
    {
        get => _flangeConfiguration;
        // SetValue is told whether the value actually changed.
        set => SetValue(nameof(FlangeConfiguration), _flangeConfiguration != value, value, ref _flangeConfiguration, true);
    }

    /// <summary>
    /// Lists D and H as the flange configurations offered.
    /// </summary>
    public IEnumerable<TypeOfFlangeConfiguration> ValidFlangeConfigurations
    {
        get
        {
            yield return TypeOfFlangeConfiguration.D;
            yield return TypeOfFlangeConfiguration.H;
        }
    }

    private Orientation _orientation;
    public Orientation Orientation
    {
        get => _orientation;
        set => SetValue(nameof(Orientation), _orientation != value, value, ref _orientation, true);
    }

    /// <summary>
    /// Construction is fixed as vertical, matching ValidConstructions and the option used by the
    /// generator.
    /// </summary>
    public Products.Construction Construction => Products.Construction.Vertical;

    public IEnumerable<Products.Construction> ValidConstructions
    {
        get
        {
            yield return Products.Construction.Vertical;
        }
    }

    /// <summary>
    /// Only MBE_AFP products qualify, and only with an input power strictly above 400; exactly 400
    /// fails.
    /// </summary>
    public ICondition<Product> PreheaterCondition
    {
        get => new PredicateCondition<Product>(p =>
        {
            if (p.Specification is not Products.G7.G1.MBE_AFP.Specification)
            {
                return false;
            }
            var power = p.InputPower();

            return power > 400;
        });
    }

    /// <summary>
    /// These names require a set. The remote controller flag is matched by its path string, so that
    /// text must stay in step with the property name.
    /// </summary>
    protected override bool IsSetRequired(System.EventArgs args, string propertyName)
    {
        return propertyName == nameof(Orientation)
            || propertyName == nameof(FlangeConfiguration)
            || propertyName == "Data.UseRemoteControler"

            || base.IsSetRequired(args, propertyName);
    }

    /// <summary>
    /// No regulator is accepted for the unit itself.
    /// </summary>
    public override bool IsValidRegulator(ISpecificationBase specification)
    {
        return false;
    }

    /// <summary>
    /// Does nothing without an owner. Example: flange H with the remote controller gives type "EHR
    /// 280 H AKOR RF" and price-list key "EHR 280 D AKOR RF".
    /// </summary>
    public void UpdateTypeAndPriceListKey()
    {

        var owner = Owner;

        if (owner == null)
        {
            return;
        }


        owner.Type = CreateTypeOrPriceListKey(true).Invariant();
        owner.SetPriceListKey(CreateTypeOrPriceListKey(false));
    }

    /// <summary>
    /// Accepts only an actuator whose owner's current or default type equals "LM24A" exactly,
    /// compared ordinally and case-sensitively.
    /// </summary>
    public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
    {
        return string.Equals(specification.Owner.Type.CurrentOrDefault(), "LM24A");
    }

    /// <summary>
    /// The names written here are the ones FillProperties reads, so both values survive a save and
    /// load.
    /// </summary>
    public override void Serialize(ISerializationData data)
    {
        base.Serialize(data);

        data.AddValueType(FlangeConfiguration, nameof(FlangeConfiguration));
        data.AddValueType(Orientation, nameof(Orientation));
    }

    /// <summary>
    /// No roof is accepted for this unit.
    /// </summary>
    public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
    {
        return false;
    }

    public IVariantGenerator CreateGenerator(IDataSource dataSource)
    {
        return new Generator(Owner, dataSource);
    }

    /// <summary>
    /// The type uses the stored flange configuration. The price-list key uses "D" in every case.
    /// The suffix is "RF" with the remote controller and "Standard" without.
    /// </summary>
    private string CreateTypeOrPriceListKey(bool type)
    {
        var flang = type ? _flangeConfiguration.ToString() : "D";

        if (Data.UseRemoteControler)
        {
            return $"EHR 280 {flang} AKOR RF";
        }

        return $"EHR 280 {flang} AKOR Standard";
    }

    /// <summary>
    /// For flange H this yields "EHR280H".
    /// </summary>
    public static string CreateFlangeConfigurationInfoKey(TypeOfFlangeConfiguration flangeConfiguration)
    {
        return $"{nameof(EHR280)}{flangeConfiguration.ToString()}";
    }

    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
        return new Model3DFactory(this);
    }

    /// <summary>
    /// Runs after the base connection update, so the type and price-list key match the current
    /// flange and remote controller values.
    /// </summary>
    protected override void UpdateComponentConnections()
    {
        base.UpdateComponentConnections();

        UpdateTypeAndPriceListKey();
    }

    /// <summary>
    /// EnsureBypassAndAirMixingActuator is called with this unit's actuator specification type and
    /// the string "Servopohon EHR 280". It runs before the base SetToOwner.
    /// </summary>
    protected override bool SetToOwner(bool updateAppearances)
    {

        this.EnsureBypassAndAirMixingActuator<Actuator.Specification>("Servopohon EHR 280");
        return base.SetToOwner(updateAppearances);
    }
}
