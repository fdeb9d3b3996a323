/*
 * Protobuf value type returned for a DBCoils computation. A default instance, which Helper returns
 * when the service call throws, has IsValid false and every output zero.
 */
using ProtoBuf;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public struct DBCoilsResultData
    {
        [ProtoMember(1)]
        public bool IsValid;

        [ProtoMember(2)]
        public double Capacity;

        [ProtoMember(3)]
        public double AirPressureDrop;

        [ProtoMember(4)]
        public double AirOutputTemperature;

        [ProtoMember(5)]
        public double AirOutputHumidity;

        [ProtoMember(6)]
        public double FluidOutputTemperature;

        [ProtoMember(7)]
        public double FluidVolumeFlow;

        [ProtoMember(8)]
        public double FluidFlowSpeed;

        [ProtoMember(9)]
        public double FluidPressureDrop;
    }
}
