/*
 * Protobuf result of a WH computation. It holds water pressure drop and flow, the air temperature
 * gradient, power and air pressure drop, plus an ErrorCode that satisfies IServiceResultData.
 */
using ProtoBuf;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public class LeelcoilWHResultData
        : IServiceResultData
    {
        /// <summary>
        /// Must stay a public field, because FooServiceConnector looks it up by name.
        /// </summary>
        [ProtoMember(1)]
        public bool IsValid;
        [ProtoMember(2)]
        public double WaterPressureDrop;
        [ProtoMember(3)]
        public double WaterVolumeFlow;
        [ProtoMember(4)]
        public double AirTemperatureGradient;
        [ProtoMember(5)]
        public double ImmediatePower;
        [ProtoMember(6)]
        public double AirPressureDrop;
        [ProtoMember(7)]
        public string ErrorCode { get; set; }
    }
}
