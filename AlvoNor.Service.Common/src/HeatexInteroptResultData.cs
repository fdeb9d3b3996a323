/*
 * Protobuf value type holding Heatex results: an IsValid flag, then for each air stream its mass
 * flow, static pressure, temperature, absolute moisture and two efficiencies, one with
 * condensation and one without. Tags 2–7 cover warm air and 8–13 cold air.
 */
using ProtoBuf;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public struct HeatexInteroptResultData
    {
        /// <summary>
        /// FooServiceConnector sets this field by name through reflection, so it must remain a
        /// public field called IsValid.
        /// </summary>
        [ProtoMember(1)]
        public bool IsValid;
        // Warm Air
        [ProtoMember(2)]
        public double WarmAirMassFlow;
        [ProtoMember(3)]
        public double WarmAirStaticPressure;
        [ProtoMember(4)]
        public double WarmAirTemperature;
        [ProtoMember(5)]
        public double WarmAirAbsoluteMoisture;
        [ProtoMember(6)]
        public double WarmAirEfficiency;
        [ProtoMember(7)]
        public double WarmAirEfficiencyWithoutCondensation;
        // Cold Air
        [ProtoMember(8)]
        public double ColdAirMassFlow;
        [ProtoMember(9)]
        public double ColdAirStaticPressure;
        [ProtoMember(10)]
        public double ColdAirTemperature;
        [ProtoMember(11)]
        public double ColdAirAbsoluteMoisture;
        [ProtoMember(12)]
        public double ColdAirEfficiency;
        [ProtoMember(13)]
        public double ColdAirEfficiencyWithoutCondensation;
    }
}
