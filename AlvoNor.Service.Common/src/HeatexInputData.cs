/*
 * Protobuf value type carrying the exchanger key, width, step count and bypass code for a Heatex
 * computation, along with mass flow, static pressure, temperature and absolute moisture for both
 * air streams. Warm-air members are auto-properties and cold-air ones plain fields, but both are
 * serialised by their tag numbers.
 */
using ProtoBuf;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public struct HeatexInputData
        : IServiceInputData
    {
        [ProtoMember(1)]
        public string ExchangerKey { get; set; }
        [ProtoMember(2)]
        public double TotalWidth { get; set; }
        [ProtoMember(3)]
        public double NumberOfSteps { get; set; }
        [ProtoMember(4)]
        public double BypassCode { get; set; }
        [ProtoMember(5)]
        public double WarmAirMassFlow { get; set; }
        [ProtoMember(6)]
        public double WarmAirStaticPressure { get; set; }
        [ProtoMember(7)]
        public double WarmAirTemperature { get; set; }
        [ProtoMember(8)]
        public double WarmAirAbsoluteMoisture { get; set; }
        [ProtoMember(9)]
        public double ColdAirMassFlow;
        [ProtoMember(10)]
        public double ColdAirStaticPressure;
        [ProtoMember(11)]
        public double ColdAirTemperature;
        [ProtoMember(12)]
        public double ColdAirAbsoluteMoisture;
        [ProtoMember(13)]
        public double AtmosphericPressure;

        /// <summary>
        /// Has no ProtoMember, so the fixed Heatex value comes from the type rather than from the
        /// wire.
        /// </summary>
        public ComputationTypeOptions ComputationType
        {
            get { return ComputationTypeOptions.Heatex; }
        }
    }
}
