/*
 * Leelcoil input for the DC computation. It adds air inlet conditions, disuperheating, condensing
 * temperature and refrigerant to the shared coil geometry. Equality first requires every base
 * property to match. It then compares the refrigerant exactly, and the temperatures, air flow and
 * humidity within ServiceCache tolerances, so the object can act as a cache key. Tags 29–35 belong
 * to this subtype's own nested message, which the base includes under tag 300.
 */
using ProtoBuf;
using System;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public class LeelcoilDCInputData
        : LeelcoilInputDataBase, IEquatable<LeelcoilDCInputData>
    {
        [ProtoMember(29)]
        public float AirVolumeFlow { get; set; }
        [ProtoMember(30)]
        public float AirInletTemperature { get; set; }
        [ProtoMember(31)]
        public float AirInletRelativeHumidity { get; set; }
        /// <summary>
        /// Declared before tag 33, but protobuf-net orders and matches fields by tag number, not by
        /// their position in the source.
        /// </summary>
        [ProtoMember(34)]
        public float DisuperHeating;
        [ProtoMember(33)]
        public float CondensingTemperature;
        [ProtoMember(35)]
        public string Refrigerant;

        public override ComputationTypeOptions ComputationType
        {
            get { return ComputationTypeOptions.LeelcoilDC; }
        }

        /// <summary>
        /// Example: condensing temperatures 45.0 and 45.4 differ by 0.4, which is within 0.5, so
        /// they count as equal. 45.0 and 45.6 differ by 0.6 and do not.
        /// </summary>
        public bool Equals(LeelcoilDCInputData other)
        {
            if (!LeelcoilInputDataBase.BasePropertiesAreEqual(this, other))
                return false;

            return this.Refrigerant == other.Refrigerant
                && ServiceCache.EqualTemperatures(this.DisuperHeating, other.DisuperHeating)
                && ServiceCache.EqualTemperatures(this.CondensingTemperature, other.CondensingTemperature)
                && ServiceCache.EqualVolumeFlow(this.AirVolumeFlow, other.AirVolumeFlow)
                && ServiceCache.EqualTemperatures(this.AirInletTemperature, other.AirInletTemperature)
                && ServiceCache.EqualRelativeHumidity(this.AirInletRelativeHumidity, other.AirInletRelativeHumidity);
        }

        public override bool Equals(object obj)
        {
            LeelcoilDCInputData data = obj as LeelcoilDCInputData;

            return data != null ? this.Equals(data) : false;
        }

        /// <summary>
        /// Defers to the base hash, which uses only exactly compared fields, so inputs equal within
        /// tolerance still hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
