/*
 * Extends HVAC component data with inlet and exhaust pressure data for a water mixing valve. The
 * static constructor registers a descriptor for each value and clears its read-only metadata
 * flags. AvailableProperties appends both descriptors after the inherited ones. Serialize writes
 * the two fields under their property names, DoClone clones them with the clone context, and the
 * nested Activator's FillProperties reads them back under the same names, so those names tie the
 * three steps together.
 */
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

namespace LorsaRa.Products.HVAC.Components.WaterMixingValve;

public abstract class Data : LorsaRa.Products.HVAC.Components.Data
{
    #region Constructor

    static Data()
    {
        // Both descriptors are built the same way: create the descriptor, clear the three
        // read-only flags on its metadata, then store it in the static field, so the field is
        // assigned only after its flags are set.
        var pd = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(InletData), true, false);
        LorsaRa.Common.Metadata.IsReadOnlyValueAccess[pd.Metadata] = false;
        LorsaRa.Common.Metadata.IsReadOnlyValue[pd.Metadata] = false;
        LorsaRa.Common.Metadata.IsReadOnly[pd.Metadata] = false;
        InletDataProperty = pd;

        pd = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(ExhaustData), true, false);
        LorsaRa.Common.Metadata.IsReadOnlyValueAccess[pd.Metadata] = false;
        LorsaRa.Common.Metadata.IsReadOnlyValue[pd.Metadata] = false;
        LorsaRa.Common.Metadata.IsReadOnly[pd.Metadata] = false;
        ExhaustDataProperty = pd;
    }
    #endregion

    private LorsaRa.Products.Specifications.Flows.PressureData _inletData;
    private LorsaRa.Products.Specifications.Flows.PressureData _exhaustData;

    #region Properties

    public static readonly IProperty InletDataProperty;
    public static readonly IProperty ExhaustDataProperty;

    public LorsaRa.Products.Specifications.Flows.PressureData InletData
    {
        get { return _inletData; }
        set { SetValue(nameof(InletData), value != _inletData, value, ref _inletData, false); }
    }
    public LorsaRa.Products.Specifications.Flows.PressureData ExhaustData
    {
        get { return _exhaustData; }
        set { SetValue(nameof(ExhaustData), value != _exhaustData, value, ref _exhaustData, false); }
    }

    public override IEnumerable<IProperty> AvailableProperties
        => base.AvailableProperties.Concat(InletDataProperty, ExhaustDataProperty);

    #endregion

    #region Methods

    public override void Serialize(ISerializationData data)
    {
        base.Serialize(data);
        // Written after the base fields; FillProperties reads them back under the same names once
        // the base Activator has filled the shape description.
        data.AddReferenceType(_inletData, nameof(InletData));
        data.AddReferenceType(_exhaustData, nameof(ExhaustData));
    }

    protected override object DoClone(object context)
    {
        var result = base.DoClone(context) as Data;
        // Each value is cloned with the context passed to DoClone, as the base does for the shape
        // description.
        result._inletData = LorsaRa.Common.Helper.CloneWithContext(_inletData, context);
        result._exhaustData = LorsaRa.Common.Helper.CloneWithContext(_exhaustData, context);
        return result;
    }
    #endregion

    #region Subclass: Activator

    public abstract class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
    {
        #region Properties
        #endregion

        #region Methods

        public override void FillProperties(IDeserializationData data, object item)
        {
            // The base filling runs first, so the shape description is loaded before the pressure
            // fields; a missing or mistyped value leaves a field null through the as cast.
            base.FillProperties(data, item);
            (item as Data)._inletData = data.GetPropertyValue(nameof(InletData)) as LorsaRa.Products.Specifications.Flows.PressureData;
            (item as Data)._exhaustData = data.GetPropertyValue(nameof(ExhaustData)) as LorsaRa.Products.Specifications.Flows.PressureData;
        }
        #endregion
    }
    #endregion
}
