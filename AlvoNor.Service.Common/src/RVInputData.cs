/*
 * Protobuf value type describing an RV computation. It holds the exchanger's construction
 * (diameter, two flags and four byte codes) along with atmospheric pressure and the volume flow,
 * temperature and relative humidity of the warm and cold air. It implements IEquatable with
 * tolerant comparisons, so inputs that differ only within the ServiceCache tolerances find the
 * same cache entry. As a struct it takes CacheValue's ValueType branch and is stored boxed, as a
 * copy.
 */
using ProtoBuf;
using System;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public struct RVInputData
        : IServiceInputData, IEquatable<RVInputData>
    {
        [ProtoMember(1)]
        public double Diameter;
        [ProtoMember(2)]
        public bool Divided; // Trennung
        [ProtoMember(3)]
        public bool Purge;
        [ProtoMember(4)]
        public byte Material;
        [ProtoMember(5)]
        public byte Enthalpic;
        [ProtoMember(6)]
        public byte WaveHeight;
        [ProtoMember(7)]
        public byte Sealing;
        [ProtoMember(8)]
        public double AtmosphericPressure;
        [ProtoMember(9)]
        public double WarmAirVolumeFlow;
        [ProtoMember(10)]
        public double WarmAirTemperature;
        [ProtoMember(11)]
        public double WarmAirRelativeHumidity;
        [ProtoMember(12)]
        public double ColdAirVolumeFlow;
        [ProtoMember(13)]
        public double ColdAirTemperature;
        [ProtoMember(14)]
        public double ColdAirRelativeHumidity;

        public ComputationTypeOptions ComputationType
        {
            get { return ComputationTypeOptions.RV; }
        }

        /// <summary>
        /// Only a boxed RVInputData passes the is-check. Null and every other type return false,
        /// and a match is unboxed before the typed comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is RVInputData)
            {
                RVInputData other = (RVInputData)obj;

                return this.Equals(other);
            }

            return false;
        }

        /// <summary>
        /// The construction fields must match exactly, while measured values use tolerances:
        /// atmospheric pressure 1.0, volume flows 0.005, temperatures 0.5 and humidity 0.5.
        /// Example: warm air volume flows 1.200 and 1.204 differ by 0.004, which is within 0.005,
        /// so they match. 1.200 and 1.206 differ by 0.006 and do not match.
        /// </summary>
        public bool Equals(RVInputData other)
        {
            return this.Diameter == other.Diameter
                && this.Divided == other.Divided
                && this.Purge == other.Purge
                && this.Material == other.Material
                && this.Enthalpic == other.Enthalpic
                && this.WaveHeight == other.WaveHeight
                && this.Sealing == other.Sealing
                && ServiceCache.EqualStaticPressure(this.AtmosphericPressure, other.AtmosphericPressure)
                && ServiceCache.EqualVolumeFlow(this.WarmAirVolumeFlow, other.WarmAirVolumeFlow)
                && ServiceCache.EqualTemperatures(this.WarmAirTemperature, other.WarmAirTemperature)
                && ServiceCache.EqualRelativeHumidity(this.WarmAirRelativeHumidity, other.WarmAirRelativeHumidity)
                && ServiceCache.EqualVolumeFlow(this.ColdAirVolumeFlow, other.ColdAirVolumeFlow)
                && ServiceCache.EqualTemperatures(this.ColdAirTemperature, other.ColdAirTemperature)
                && ServiceCache.EqualRelativeHumidity(this.ColdAirRelativeHumidity, other.ColdAirRelativeHumidity);
        }

        /// <summary>
        /// Mixes only the constant computation kind and the four byte codes, all compared exactly.
        /// Inputs that Equals treats as equal therefore always hash alike, though diameter and
        /// flags are left out of the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ComputationType.GetHashCode()
                ^ this.Material.GetHashCode()
                ^ this.Enthalpic.GetHashCode()
                ^ this.WaveHeight.GetHashCode()
                ^ this.Sealing.GetHashCode();
        }
    }
}
