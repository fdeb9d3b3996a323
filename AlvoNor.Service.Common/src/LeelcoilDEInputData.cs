/*
 * Leelcoil input for the DE computation. It adds air inlet conditions, liquid and evaporation
 * temperatures and refrigerant to the shared coil geometry. Equality requires every base property
 * to match exactly, then the same refrigerant, with temperatures within 0.5, air flow within 0.005
 * and humidity within 0.5. This lets nearby inputs hit the same ServiceCache entry. The base
 * serialises this subtype under include tag 200.
 */
using ProtoBuf;
using System;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public class LeelcoilDEInputData
        : LeelcoilInputDataBase, IEquatable<LeelcoilDEInputData>
    {
        [ProtoMember(29)]
        public float AirVolumeFlow { get; set; }
        [ProtoMember(30)]
        public float AirInletTemperature { get; set; }
        [ProtoMember(31)]
        public float AirInletRelativeHumidity { get; set; }
        /// <summary>
        /// Tag 34 is declared ahead of 33. Only the numbers matter to protobuf-net, so existing
        /// messages keep depending on these exact values.
        /// </summary>
        [ProtoMember(34)]
        public float LiquidTemperature;
        [ProtoMember(33)]
        public float EvaporationTemperature;
        [ProtoMember(35)]
        public string Refrigerant;

        public override ComputationTypeOptions ComputationType
        {
            get { return ComputationTypeOptions.LeelcoilDE; }
        }

        /// <summary>
        /// Example: evaporation temperatures 5.0 and 5.5 differ by exactly 0.5, which is not above
        /// the tolerance, so they match.
        /// </summary>
        public bool Equals(LeelcoilDEInputData other)
        {
            if (!LeelcoilInputDataBase.BasePropertiesAreEqual(this, other))
                return false;

            return this.Refrigerant == other.Refrigerant
                && ServiceCache.EqualTemperatures(this.LiquidTemperature, other.LiquidTemperature)
                && ServiceCache.EqualTemperatures(this.EvaporationTemperature, other.EvaporationTemperature)
                && ServiceCache.EqualVolumeFlow(this.AirVolumeFlow, other.AirVolumeFlow)
                && ServiceCache.EqualTemperatures(this.AirInletTemperature, other.AirInletTemperature)
                && ServiceCache.EqualRelativeHumidity(this.AirInletRelativeHumidity, other.AirInletRelativeHumidity);
        }

        public override bool Equals(object obj)
        {
            LeelcoilDEInputData data = obj as LeelcoilDEInputData;

            return data != null ? this.Equals(data) : false;
        }

        /// <summary>
        /// Uses the base hash of kind, pattern, rows and circuits, which are all compared exactly
        /// here too.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
