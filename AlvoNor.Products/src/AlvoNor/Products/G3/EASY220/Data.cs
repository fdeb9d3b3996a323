using System;
using System.Collections.Generic;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Common.PropertyDefinitions;
 using Properties = LorsaRa.Common.Properties;

using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;

using LorsaRa.Physics;

using LorsaRa.Products;
using LorsaRa.Products.Specifications;


using AlvoNor.Products.Properties;
using AlvoNor.Products.G3.EHR140;

namespace AlvoNor.Products.G3.EASY220
{
  /// <summary>
  /// Holds the <see cref="Product"/> variable data for a <see cref="Specification"/>.
  /// </summary>
  public class Data : ResidentialUnitSpecificationData
  {
    #region - Property Definitions -

    /// <summary>
    /// The <see cref="IProperty"/> used to access the <see cref="Heater"/> property.
    /// </summary>
    public readonly static IProperty HeaterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(p => p.Heater);
    /// <summary>
    /// The <see cref="IProperty"/> used to access the <see cref="InletFilter"/> property.
    /// </summary>
    public readonly static IProperty InletFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(p => p.InletFilter);
    /// <summary>
    /// The <see cref="IProperty"/> used to access the <see cref="ExhaustFilter"/> property.
    /// </summary>
    public readonly static IProperty ExhaustFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(p => p.ExhaustFilter);
    /// <summary>
    /// The <see cref="IProperty"/> used to access the <see cref="UseRemoteControler"/> property.
    /// </summary>
    public readonly static IProperty UseRemoteControlerProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(p => p.UseRemoteControler);

    /// <summary>
    /// Registers display and editability metadata for the data's settings once per type.
    /// </summary>
    static Data()
    {
      LorsaRa.Common.Metadata.Group[HeaterProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
      LorsaRa.Common.Metadata.Name[HeaterProperty.Metadata] = Resources.Heater;
      LorsaRa.Common.Metadata.IsReadOnlyValueAccess[HeaterProperty.Metadata] = false;
      LorsaRa.Common.Metadata.IsReadOnlyValue[HeaterProperty.Metadata] = false;
      LorsaRa.Common.Metadata.IsReadOnly[HeaterProperty.Metadata] = false;

      LorsaRa.Common.Metadata.Group[InletFilterProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
      LorsaRa.Common.Metadata.Name[InletFilterProperty.Metadata] = Resources.InletFilter;
      LorsaRa.Common.Metadata.IsReadOnlyValueAccess[InletFilterProperty.Metadata] = false;
      LorsaRa.Common.Metadata.IsReadOnlyValue[InletFilterProperty.Metadata] = false;
      LorsaRa.Common.Metadata.IsReadOnly[InletFilterProperty.Metadata] = false;

      LorsaRa.Common.Metadata.Group[ExhaustFilterProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
      LorsaRa.Common.Metadata.Name[ExhaustFilterProperty.Metadata] = Resources.ExhaustFilter;
      // The exhaust filter is shown but read-only as a whole.
      LorsaRa.Common.Metadata.IsReadOnly[ExhaustFilterProperty.Metadata] = true;

      LorsaRa.Common.Metadata.Group[UseRemoteControlerProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
      LorsaRa.Common.Metadata.Name[UseRemoteControlerProperty.Metadata] = Resources.G3_EHR_RemoteControler_Name;
      LorsaRa.Common.Metadata.IsReadOnlyValueAccess[UseRemoteControlerProperty.Metadata] = false;
      // Remote control use is chosen from fixed values rather than typed in.
      LorsaRa.Common.Metadata.IsReadOnlyValue[UseRemoteControlerProperty.Metadata] = true;
      LorsaRa.Common.Metadata.IsReadOnly[UseRemoteControlerProperty.Metadata] = false;
    }
    #endregion

    #region - Construction -

    #endregion

    #region - Public Properties -

    /// <summary>
    /// Gets or sets the inlet filter of this <see cref="Data"/>.
    /// </summary>
    public Product InletFilter
    {
      // The first filter component found with the true flag counts as the inlet filter; null if
      // none.
      get { return FindComponents<Filter.Specification>(true).FirstOrDefault(); }
      set
      {
        Product oldValue = InletFilter;
        // Reference equality; setting the same product again raises no change event.
        if(value == oldValue)
          return;
        // Suppresses specification updates while the component list is edited, then raises one
        // change afterwards.
        using(Specification.SuppressSpecificationSet(true))
        {
          SetInletFilter(value, oldValue);
        }
        OnPropertyChanged(nameof(InletFilter), value, oldValue);
      }
    }

    /// <summary>
    /// Gets the exhaust filter of this <see cref="Data"/>.
    /// </summary>
    public Product ExhaustFilter
    {
      // The first filter found with the false flag counts as the exhaust filter; null if none.
      get { return FindComponents<Filter.Specification>(false).FirstOrDefault(); }
    }

    /// <summary>
    /// Gets the specification represented by this data instance.
    /// </summary>
    public new Specification Specification
    {
      get { return base.Specification as Specification; }
      set { base.Specification = value; }
    }

    /// <summary>
    /// Gets the width of this <see cref="Data"/>.
    /// </summary>
    public override double Width
    {
      // Fixed unit size: 0.321 wide, 0.838 high, 0.6 deep.
      get { return 0.321; }
    }

    /// <summary>
    /// Gets the height of this <see cref="Data"/>.
    /// </summary>
    public override double Height
    {
      get { return 0.838; }
    }

    /// <summary>
    /// Gets the depth of this <see cref="Data"/>.
    /// </summary>
    public override double Depth
    {
      get { return 0.6; }
    }
    
    #endregion

    #region - Methods -

    /// <summary>
    /// All four ports share one ellipse region with 0.160 as the first size and 0 as the second.
    /// </summary>
    public override void UpdatePortRegions()
    {
      var region = new Ellipse(0.160, 0);
      AirExhaustInputPortData.Region = region;
      AirExhaustOutputPortData.Region = region;
      AirInletInputPortData.Region = region;
      AirInletOutputPortData.Region = region;
    }

    /// <summary>
    /// Port regions never depend on a property, so changes never trigger an update.
    /// </summary>
    protected override bool NeedToUpdatePortRegions(string propertyName)
    {
      return false;
    }

    /// <summary>
    /// The old filter is removed and the new one is put first so the inlet lookup finds it; a null
    /// on either side skips that step.
    /// </summary>
    private void SetInletFilter(Product newValue, Product oldValue)
    {
      var all = EnsureEditableComponents(true, true);
      if(oldValue != null)
        all.Remove(oldValue);
      if(newValue != null)
        all.Insert(0, newValue);
    }
    #endregion

    #region - Activator -

    /// <summary>
    /// Creates empty unit data on load.
    /// </summary>
    public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Data();
      }
    }

    #endregion
  }
}
