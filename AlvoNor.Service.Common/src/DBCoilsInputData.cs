/*
 * Protobuf value type carrying coil geometry plus air and water conditions for a DBCoils
 * computation. ComputationType always reports DBCoils and has no ProtoMember, so it is never
 * serialised.
 */
using ProtoBuf;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public struct DBCoilsInputData
        : IServiceInputData
    {
        /// <summary>
        /// Tags 1–11 identify the fields on the wire, so renumbering them breaks messages already
        /// serialised with the old numbers.
        /// </summary>
        [ProtoMember(1)]
        public int CoilType;
        [ProtoMember(2)]
        public double NumberOfRows;
        [ProtoMember(3)]
        public double NumberOfTubes;
        [ProtoMember(4)]
        public double FinPitch;
        [ProtoMember(5)]
        public double NumberOfCircuits;
        [ProtoMember(6)]
        public double CoilWidth;
        [ProtoMember(7)]
        public double AirInputTemperature;
        [ProtoMember(8)]
        public double AirRelativeHumidity;
        [ProtoMember(9)]
        public double AirVolumeFlow;
        [ProtoMember(10)]
        public double WaterInputTemperature;
        [ProtoMember(11)]
        public double WaterOutputTemperature;

        public ComputationTypeOptions ComputationType
        {
            get { return ComputationTypeOptions.DBCoils; }
        }
    }
}
