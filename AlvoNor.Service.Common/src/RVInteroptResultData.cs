/*
 * Carries one protobuf-net serialized result: warm and cold air temperatures and humidities,
 * efficiency figures, a validity flag and error text.
 */
using ProtoBuf;

namespace AlvoNor.Service.Common;

[ProtoContract]
public struct RVInteroptResultData
{
    /// <summary>
    /// Field numbers form the wire contract, so renumbering breaks reading of earlier data, and a
    /// default struct reads as invalid.
    /// </summary>
    [ProtoMember(1)] public bool IsValid;
    [ProtoMember(2)] public double WarmAirTemperature;
    [ProtoMember(3)] public double WarmAirRelativeHumidity;
    [ProtoMember(4)] public double ColdAirTemperature;
    [ProtoMember(5)] public double ColdAirRelativeHumidity;
    [ProtoMember(6)] public double Efficiency;
    [ProtoMember(7)] public double HumidityEfficiency;
    [ProtoMember(8)] public double EfficiencyWithoutCondensation;
    [ProtoMember(9)] public string ErrorText;
}
