/*
 * Specifies the EHR140 recuperation unit. It exposes the inlet filter, construction, construction
 * design (vertical only) and remote controller as settings, and persists construction and design
 * through Serialize and the Activator's FillProperties. Every SetToOwner stamps a fixed type and
 * price-list key on the owner. Changes named ConstructionDesign, Orientation or
 * Data.UseRemoteControler force a specification set, and the nested Generator produces three
 * construction and remote-controller variants.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Math.LinearAlgebra.Geometry.D2;

using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Common.Conditions;
using Properties = LorsaRa.Common.Properties;
using AlvoNor.Products.Properties;
using LorsaRa.Common.Collections;



namespace AlvoNor.Products.G3.EHR140
{
  /// <summary>
  /// Represents the specification (configuration of all element components) of a G3 residential unit recuperation EHR140.
  /// </summary>
  public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, ISpecificationWithConstruction, IVariantGeneratorSource
  {
    #region - Property Definitions -

    /// <summary>
    /// The <see cref="IProperty"/> used to access the <see cref="Data.UseRemoteControler"/> property.
    /// </summary>
    public readonly static IProperty RemoteControlerProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Specifications.Specification.DataProperty, Data.UseRemoteControlerProperty));

    /// <summary>
    /// The <see cref="IProperty"/> used to access the FlangeConfiguration property.
    /// </summary>
    public readonly static IProperty FlangeConfigurationProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>(p => p.FlangeConfiguration));

    /// <summary>
    /// The <see cref="IProperty"/> used to access the Orientation property.
    /// </summary>
    public readonly static IProperty OrientationProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>(p => p.Orientation));

    /// <summary>
    /// The <see cref="IProperty"/> used to access the <see cref="Data.InletFilter"/> property.
    /// </summary>
    public readonly static IProperty InletFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Product.SpecificationProperty, LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(LorsaRa.Products.Specifications.Specification.DataProperty, Data.InletFilterProperty));

    /// <summary>
    /// Places FlangeConfiguration and Orientation in the Settings group with resource names, and
    /// marks their values read-only while leaving access and the property itself writable. The
    /// inlet-filter path gets only the three read-only flags here.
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

    #endregion

    #region - Public Properties -

    /// <summary>
    /// Gets the name of the type represented by this specification.
    /// </summary>
    public override string Name
    {
      get { return Resources.G3_EHR_SpecificationName; }
    }

    /// <summary>
    /// An enumeration of all properties which are user changable and define the configuration of the product.
    /// </summary>
    public override IEnumerable<IProperty> SettingsProperties
    {
      get
      {
        // The settings order is fixed: inlet filter, construction, design only when Construction
        // is Vertical, then the remote controller. Choosing Horizontal hides the design entry.
        yield return InletFilterProperty;
        yield return Helper.ConstructionProperty;
        if(Construction == Construction.Vertical)
          yield return Helper.ConstructionDesignProperty;   
        yield return RemoteControlerProperty;
      }
    }

    /// <summary>
    /// Gets the specific <see cref="Data"/> object assigned to this specification.
    /// </summary>
    public new G3.EHR140.Data Data
    {
      // Gives null when the base data is not an EHR140 Data.
      get { return base.Data as G3.EHR140.Data; }
      set { base.Data = value; }
    }

    public ICondition<LorsaRa.Products.Product> InletFilterCondition
    {
      // Accepts a product only when its specification is a Filter.Specification and either its
      // filtration class differs from the current inlet filter's or it is the current inlet filter
      // itself, so other filters of the same class are excluded. It reads the current inlet
      // filter's specification, so an inlet filter with a Filter.Specification must already be
      // set.
      get { return new PredicateCondition<LorsaRa.Products.Product>(p => {
        Filter.Specification fs = p.Specification as Filter.Specification;
        if(fs == null)
          return false;
        var fc = (Data.InletFilter.Specification as Filter.Specification).FiltrationClass;
        return fs.FiltrationClass != fc || Helper.ProductsComparer.Equals(p, Data.InletFilter);
      }); }
    }
    
    /// <summary>
    /// The construction (wall/roof) where this unit can be mounted.
    /// </summary>
    public Construction Construction
    {
      get { return _construction; }
      set 
      { 
        // Changes are raised under the name "Orientation", which matches the Orientation alias and
        // the entry in IsSetRequired. The second argument tells SetValue whether the value really
        // differs.
        SetValue("Orientation", _construction != value, value, ref _construction);
      } 
    }
    private Construction _construction = default(Construction);

    /// <summary>
    /// The construction under the name its changes are raised with (see <see cref="Construction"/>).
    /// </summary>
    public Construction Orientation
    {
      // This alias lets OrientationProperty, defined on this name, read and write the same backing
      // field as Construction.
      get { return Construction; }
      set { Construction = value; }
    }

    /// <summary>
    /// The flange configuration that <see cref="FlangeConfigurationProperty"/> names, of the same
    /// type as the EHR280's.
    /// </summary>
    public EHR280.TypeOfFlangeConfiguration FlangeConfiguration
    {
      get { return _flangeConfiguration; }
      // The change is flagged only when the new value differs from the stored one.
      set { SetValue(nameof(FlangeConfiguration), _flangeConfiguration != value, value, ref _flangeConfiguration); }
    }
    /// <summary>
    /// This field is not written by Serialize or read by FillProperties.
    /// </summary>
    private EHR280.TypeOfFlangeConfiguration _flangeConfiguration;

    /// <summary>
    /// An enumeration of all construction which can be applied on this unit.
    /// </summary>
    public IEnumerable<Construction> ValidConstructions
    {
      get 
      {
        // Both constructions are always offered, horizontal first.
        yield return Construction.Horizontal;
        yield return Construction.Vertical;
      }
    }

    public ConstructionDesign ConstructionDesign
    {
      get { return _constructionDesign; }
      set 
      { 
        // Changes are raised as "ConstructionDesign", a name IsSetRequired treats as needing a
        // specification set.
        SetValue(nameof(ConstructionDesign), _constructionDesign != value, value, ref _constructionDesign);
      } 
    }
    private ConstructionDesign _constructionDesign = default(ConstructionDesign);

    public IEnumerable<ConstructionDesign> ValidConstructionDesigns
    {
      get 
      {
        // Floor design is always valid; ceiling design is added only for a vertical construction.
        yield return ConstructionDesign.FloorDesign;
        if(Construction == Construction.Vertical)
          yield return ConstructionDesign.CeilingDesign;
      }
    }

    public ICondition<LorsaRa.Products.Product> PreheaterCondition
    {
      // Accepts only products with a G7 G1 MBE_AFP specification whose computed input power equals
      // exactly 400.
      get { return new PredicateCondition<LorsaRa.Products.Product>(p => 
        p.Specification is G7.G1.MBE_AFP.Specification && LorsaRa.Products.Helper.InputPower(p) == 400); }
    }

    #endregion

    #region - Methods -

    public override bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification)
    {
      // No regulator is accepted for this unit.
      return false;
    }

    public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
    {
      // A bypass actuator is accepted only when its owner's current-or-default type equals "LM24A"
      // exactly, using an ordinal, case-sensitive comparison.
      return string.Equals(specification.Owner.Type.CurrentOrDefault(), "LM24A");
    }

    public override void Serialize(ISerializationData data)
    {
      base.Serialize(data);
      // Both values are written after the base data under their property names, and FillProperties
      // reads them back under the same names, so the two must stay in step.
      data.AddValueType(Construction, nameof(Construction));
      data.AddValueType(ConstructionDesign, nameof(ConstructionDesign));
    }

    public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
    {
      // No roof specification is accepted.
      return false;
    }

    public void UpdateTypeAndPriceListKey()
    {
      // Type and price-list key are fixed strings, whatever the construction or options.
      Owner.Type = "EHR 140 Akor".Invariant();
      Helper.SetPriceListKey(Owner, "EHR 140 AKOR");
    }

    public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Specification();
      }

      public override void FillProperties(IDeserializationData data, object item)
      {
        // The backing fields are assigned directly, so loading raises no change notification and
        // triggers no set. A missing value falls back to its type's default.
        base.FillProperties(data, item);
        (item as Specification)._construction = data.GetPropertyValue(nameof(Construction), default(Construction));
        (item as Specification)._constructionDesign = data.GetPropertyValue(nameof(ConstructionDesign), default(ConstructionDesign));
      }

    }

    public IVariantGenerator CreateGenerator(LorsaRa.Common.IDataSource dataSource)
    {
      // The owning product becomes the original that each variant is cloned from.
      return new Generator(Owner, dataSource);
    }
    #endregion

    #region - Overrides -
    protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
    {
      // Unlike the EHR140 component specifications, the unit builds a 3D appearance factory bound
      // to this specification.
      return new Model3DFactory(this);
    }

    protected override bool IsSetRequired(EventArgs args, string propertyName)
    {
      // These three names force a set on top of the base rules, and "Orientation" is the name
      // under which Construction changes arrive.
      return propertyName == "ConstructionDesign" || propertyName == "Orientation" || propertyName == "Data.UseRemoteControler" || 
        base.IsSetRequired(args, propertyName);
    }

    protected override bool SetToOwner(bool updateAppearances)
    {
      // Type and price-list key are refreshed before the base set runs, so the owner carries them
      // by the time base.SetToOwner executes.
      UpdateTypeAndPriceListKey();
      return base.SetToOwner(updateAppearances);
    }

    #endregion
    public class Generator : VariantGeneratorBase
    {
      public Generator(LorsaRa.Products.Product original, LorsaRa.Common.IDataSource dataSource) : base(original, dataSource)
      {
      }

      /// <summary>
      /// Every generated variant is classed as a recuperation unit.
      /// </summary>
      public override UnitType UnitType => UnitType.Recuperation;

      protected override void FillAllOptions(HashSet<Options> possibleVariants)
      {
        // Only three variants exist: vertical with remote, horizontal with remote, and horizontal
        // with RemoteConroler left at its default. Vertical without a remote is never generated.
        possibleVariants.Add(new Options{ Construction = Construction.Vertical, RemoteConroler = true});
        possibleVariants.Add(new Options{ Construction = Construction.Horizontal, RemoteConroler = true});
        possibleVariants.Add(new Options{ Construction = Construction.Horizontal});
      }

      protected override bool OptionsEquals(Options a, Options b)
      {
        // Only construction and the remote flag decide equality; any other Options fields are
        // ignored.
        return a.Construction == b.Construction && a.RemoteConroler == b.RemoteConroler;
      }

      protected override LorsaRa.Products.Product CreateVariant(Options options)
      {
        // The product is cloned without its specification, and the specification is cloned
        // separately with the shared cloning context before the options are applied.
        var product = Original.CloneWithoutSpecification();
        var specification = Original.Specification.CloneWithContext(CloningContext) as Specification;
        // Suppression keeps the two setters below from each triggering a specification set; the
        // specification is attached to the product only after the block ends.
        using(specification.SuppressSpecificationSet())
        {
          specification.Construction = options.Construction;
          specification.Data.UseRemoteControler = options.RemoteConroler;
        }
        product.Specification = specification;
        return product;
      }
    }
  }
}
