/*
 * Defines a read-only report property giving the volume flow at one connection port for a context
 * id. Each read calls Helper.GetVolumeFlow with the port and context captured at construction, and
 * no value is stored.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Properties;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;

namespace AlvoNor.Core.Report;

public class VolumeFlowProperty : Property
{
    private readonly IConnectionPort _connectionPort;
    private readonly string _contextId;

    /// <summary>
    /// The property name is "VolumeFlow" plus contextId. The port and context are checked for null,
    /// but metadataName is passed straight to the metadata with no default.
    /// </summary>
    public VolumeFlowProperty(IConnectionPort connectionPort, string contextId, IMultiCulture<string> metadataName)
        : base($"VolumeFlow{contextId}", null, typeof(ProductData.BaseItem), new())
    {
        ValidationHelper.ValidateNonNullArgument(connectionPort, nameof(connectionPort));
        ValidationHelper.ValidateNonNullArgument(contextId, "context");
        _connectionPort = connectionPort;
        _contextId = contextId;
        var m = Metadata;
        LorsaRa.Common.Metadata.Name.SetValue(m, metadataName);
        LorsaRa.Common.Metadata.Quality.SetValue(m, SI.Derived.CubicMeterPerSecond);
        LorsaRa.Common.Metadata.Group[m] = Resources.Group_Technical;
        LorsaRa.Common.Metadata.IsReadOnly[m] = true;
        // Quality is cubic meters per second, formatted with one decimal.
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
    /// Owner is ignored, so every owner sees the same port's flow, and success is always reported.
    /// </summary>
    protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
    {
        value = Helper.GetVolumeFlow(_connectionPort, _contextId);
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
