/*
 * Defines a read-only report property for the pressure gradient of a water processor in one
 * context. Each read is delegated to the flow characteristics helper with the processor and
 * context id captured at construction.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Properties;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Physics.Flows.Characteristics;

namespace AlvoNor.Core.Report;

public class WaterPressureGradientProperty : Property
{
    private readonly DynamicProperties _waterProcessor;
    private readonly string _contextId;

    /// <summary>
    /// The property name is "WaterPressureGradient" plus contextId, so properties for different
    /// contexts get distinct names.
    /// </summary>
    public WaterPressureGradientProperty(DynamicProperties waterProcessor, string contextId)
        : base($"WaterPressureGradient{contextId}", null, typeof(ProductData.BaseItem), new())
    {
        ValidationHelper.ValidateNonNullArgument(waterProcessor, nameof(waterProcessor));
        ValidationHelper.ValidateNonNullArgument(contextId, "context");
        _waterProcessor = waterProcessor;
        _contextId = contextId;
        var m = Metadata;
        LorsaRa.Common.Metadata.Name.SetValue(m, new ResourceValue<string>("WaterPressureGradient"));
        LorsaRa.Common.Metadata.Quality.SetValue(m, SI.Derived.Pascal);
        // Values carry pascal as their quality, while the display quality is pascal multiplied by
        // the kilo prefix. With F1 formatting, a gradient of 12345 Pa would show as 12.3 in that
        // display unit.
        LorsaRa.Common.Metadata.DisplayQuality.SetValue(m, LorsaRa.Common.Qualities.Helper.Multiply(SI.Derived.Pascal, SI.Prefixes.Kilo));
        LorsaRa.Common.Metadata.Group[m] = Resources.Group_Technical;
        LorsaRa.Common.Metadata.IsReadOnly[m] = true;
        LorsaRa.Common.Metadata.NumberFormat[m] = "F1";
    }

    protected override object GetDefaultValue(object owner)
    {
        return 0d;
    }

    protected override bool GetIsReadOnly(object owner)
    {
        return true;
    }

    /// <summary>
    /// Owner and throwExceptionIfNotFound are ignored, and success is always reported.
    /// </summary>
    protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
    {
        value = LorsaRa.Physics.Flows.Characteristics.Helper.PressureGradient(_waterProcessor, _contextId);
        return true;
    }

    protected override Type GetValueType(object owner)
    {
        return typeof(double);
    }

    protected override void SetValue(object owner, object value)
    {
        throw new NotImplementedException();
    }
}
