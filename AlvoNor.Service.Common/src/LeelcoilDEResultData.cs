/*
 * Protobuf result of a DE computation. ErrorCode satisfies IServiceResultData, and Helper inspects
 * it only when it is non-empty.
 */
using ProtoBuf;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public class LeelcoilDEResultData
        : IServiceResultData
    {
        /// <summary>
        /// A public field, so FooServiceConnector can set it through GetField("IsValid").
        /// </summary>
        [ProtoMember(1)]
        public bool IsValid;
        [ProtoMember(2)]
        public double AirTemperatureGradient;
        [ProtoMember(3)]
        public double ImmediatePower;
        [ProtoMember(4)]
        public double AirPressureDrop;
        [ProtoMember(5)]
        public string ErrorCode { get; set; }
    }
}
