/*
 * Defines a read-only report property that computes a static pressure drop between an input and an
 * output connection port for one context. The value isn't stored: each read calls
 * Helper.GetStaticPressureDrop with the ports and context id captured at construction, and writes
 * are not supported.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Properties;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;

namespace AlvoNor.Core.Report;

public class PressureGradientProperty : Property
{
    private readonly IConnectionPort _inputPort;
    private readonly IConnectionPort _outputPort;
    private readonly string _contextId;

    /// <summary>
    /// The property name is "PressureGradient" plus contextId, so instances for different contexts
    /// can exist side by side. When no name is given, the display name falls back to the
    /// "StaticPressureDrop" resource.
    /// </summary>
    public PressureGradientProperty(IConnectionPort inputPort, IConnectionPort outputPort, string contextId, IValue<string> name = null)
        : base($"PressureGradient{contextId}", null, typeof(ProductData.BaseItem), new())
    {
        ValidationHelper.ValidateNonNullArgument(inputPort, nameof(inputPort));
        ValidationHelper.ValidateNonNullArgument(outputPort, nameof(outputPort));
        ValidationHelper.ValidateNonNullArgument(contextId, "context");
        _inputPort = inputPort;
        _outputPort = outputPort;
        _contextId = contextId;
        var m = Metadata;
        LorsaRa.Common.Metadata.Name.SetValue(m, name ?? new ResourceValue<string>("StaticPressureDrop"));
        LorsaRa.Common.Metadata.Quality.SetValue(m, SI.Derived.Pascal);
        LorsaRa.Common.Metadata.Group[m] = Resources.Group_Technical;
        LorsaRa.Common.Metadata.IsReadOnly[m] = true;
        // Values carry pascal as their quality and are formatted with no decimals.
        LorsaRa.Common.Metadata.NumberFormat[m] = "F0";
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
    /// Ignores owner and throwExceptionIfNotFound and reports success every time.
    /// </summary>
    protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
    {
        value = Helper.GetStaticPressureDrop(_inputPort, _outputPort, _contextId);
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
