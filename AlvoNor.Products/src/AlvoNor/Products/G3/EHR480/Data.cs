/*
 * Holds the specification data of the EHR 480 unit: it registers editable metadata for the heater
 * and filter properties, keeps the inlet and exhaust filters as components, and defines the unit's
 * fixed outer size and its four 150 mm duct ports. Setting the inlet filter always writes a
 * matching copy into the exhaust slot, so the exhaust filter can only be changed through the inlet
 * filter. The nested activator rebuilds an empty instance when the data is deserialized.
 */
using System;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

using AlvoNor.Products.Properties;
using AlvoNor.Products.G3.EHR480.Filter;

namespace AlvoNor.Products.G3.EHR480 {
  /// <summary>
  /// Provides access to the specification data of <see cref="Product"/>s of the ERV Counterflow Ventilation Unit EHR 480 (H|L|R|V) model.
  /// </summary>
  public class Data : ResidentialUnitSpecificationData {

    public static readonly IProperty HeaterProperty;

    public static readonly IProperty InletFilterProperty;

    public static readonly IProperty ExhaustFilterProperty;

    public static readonly IProperty UseRemoteControlerProperty;

    /// <summary>
    /// Each property is looked up by name on Data, and its metadata is filled in once, before any
    /// instance exists. Heater and InletFilter are placed in the settings group and marked
    /// editable.
    /// </summary>
    static Data() {
      IProperty property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("Heater");
      HeaterProperty = property;
      LorsaRa.Common.Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
      LorsaRa.Common.Metadata.Name[property.Metadata] = Resources.Heater;
      LorsaRa.Common.Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
      LorsaRa.Common.Metadata.IsReadOnlyValue[property.Metadata] = false;
      LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = false;

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("InletFilter");
      InletFilterProperty = property;
      LorsaRa.Common.Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
      LorsaRa.Common.Metadata.Name[property.Metadata] = Resources.InletFilter;
      LorsaRa.Common.Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
      LorsaRa.Common.Metadata.IsReadOnlyValue[property.Metadata] = false;
      LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = false;

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("ExhaustFilter");
      ExhaustFilterProperty = property;
      LorsaRa.Common.Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
      LorsaRa.Common.Metadata.Name[property.Metadata] = Resources.ExhaustFilter;
      // ExhaustFilter is marked read-only because its value is always derived from InletFilter in
      // the InletFilter setter.
      LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = true;
    }

    /// <summary>
    /// Specifies the <see cref="Product"/> of the inlet air filter.
    /// </summary>
    public Product InletFilter {
      // The true argument selects the inlet component set. The first filter specification found
      // there is the inlet filter, or null if there is none.
      get => FindComponents<Filter.Specification>(true).FirstOrDefault();

      set {
        Product oldValue = InletFilter;

        // Assigning the current filter again does nothing and raises no change notification.
        if (value == oldValue)
          return;

        // Both lists are edited inside the suppression scope, so the specification sees one
        // combined change rather than two separate ones.
        using (Specification.SuppressSpecificationSet(true)) {
          SetInletFilter(value, oldValue);
          // The exhaust slot receives a copy made from the new inlet filter rather than the same
          // instance, and it replaces whatever exhaust filter was there before.
          SetExhaustFilter(value.CloneOrDefault(), ExhaustFilter);
        }
        // This is raised only after the suppression scope has been disposed, so listeners see both
        // filters already updated.
        OnPropertyChanged("InletFilter", value, oldValue);
      }
    }

    /// <summary>
    /// Specifies the <see cref="Product"/> of the exhaust air filter.
    /// </summary>
    public Product ExhaustFilter {
      get => FindComponents<Filter.Specification>(false).FirstOrDefault();
    }

    /// <summary>
    /// Specifies the <see cref="Specification"/> instance associated with this <see cref="Data"/> object.
    /// </summary>
    public new Specification Specification {
      get { return base.Specification as Specification; }
      set { base.Specification = value; }
    }

    #region PortRegions

    /// <summary>
    /// Dimensions are in metres. The 3D model takes Height and Depth from these values.
    /// </summary>
    public override double Width => 0.760; // 760 mm
    public override double Height => 0.284; // 284 mm
    public override double Depth => 1.304; // 1304 mm

    public override void UpdatePortRegions() {
      var airDuctDiameterEllipsis = new Ellipse(0.150); // 150 mm

      // All four ports get the same 150 mm round region.
      AirExhaustInputPortData.Region =
      AirExhaustOutputPortData.Region =
      AirInletInputPortData.Region =
      AirInletOutputPortData.Region = airDuctDiameterEllipsis;
    }

    /// <summary>
    /// The port regions depend on no property, so no property change makes them recompute.
    /// </summary>
    protected override bool NeedToUpdatePortRegions(string propertyName) {
      return false;
    }

    #endregion

    /// <summary>
    /// Removes the old filter and inserts the new one at index 0 of the editable inlet list, so the
    /// InletFilter getter finds it first. A null on either side skips that step, so passing null
    /// clears the slot.
    /// </summary>
    private void SetInletFilter(Product newValue, Product oldValue) {
      var list = EnsureEditableComponents(true, true);

      if (oldValue != null) {
        list.Remove(oldValue);
      }
      if (newValue != null) {
        list.Insert(0, newValue);
      }
    }

    /// <summary>
    /// This is the same as SetInletFilter, but it works on the exhaust list, which is selected by
    /// false.
    /// </summary>
    private void SetExhaustFilter(Product newValue, Product oldValue) {
      var list = EnsureEditableComponents(false, true);

      if (oldValue != null) {
        list.Remove(oldValue);
      }
      if (newValue != null) {
        list.Insert(0, newValue);
      }
    }

    /// <summary>
    /// Provides creation of new <see cref="Data"/> instances previously
    /// serialized.
    /// </summary>
    public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator {
      /// <summary>
      /// No data is copied here, so deserialization starts from a fresh Data instance.
      /// </summary>
      public override object CreateObject(IDeserializationData data) {
        return new Data();
      }
    }
  }
}
