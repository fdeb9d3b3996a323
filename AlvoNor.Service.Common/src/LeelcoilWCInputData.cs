/*
 * Leelcoil input for the WC computation. It adds fluid type, concentration and water and air
 * conditions to the shared coil geometry. Equality first checks every base property and then
 * compares the fluid type code and concentration exactly. It then allows tolerance on the water
 * temperatures (0.5), air flow (0.005), air temperature (0.5) and humidity (0.5). The resulting
 * object can stand as a ServiceCache key, and the base serialises it under include tag 400.
 */
using ProtoBuf;
using System;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public class LeelcoilWCInputData
        : LeelcoilInputDataBase, IEquatable<LeelcoilWCInputData>
    {
        [ProtoMember(25)]
        public short FluidTypeCode;
        /// <summary>
        /// Compared with plain equality, so a concentration of 30.0 does not match 30.1.
        /// </summary>
        [ProtoMember(26)]
        public float FluidConcentration;
        [ProtoMember(27)]
        public float WaterInletTemperature;
        [ProtoMember(28)]
        public float WaterOutletTemperature;
        [ProtoMember(29)]
        public float AirVolumeFlow { get; set; }
        [ProtoMember(30)]
        public float AirInletTemperature { get; set; }
        [ProtoMember(31)]
        public float AirInletRelativeHumidity { get; set; }

        public override ComputationTypeOptions ComputationType
        {
            get { return ComputationTypeOptions.LeelcoilWC; }
        }

        /// <summary>
        /// Example: water inlet temperatures 7.0 and 7.3 differ by 0.3, so they match, while air
        /// volume flows 1.000 and 1.010 differ by 0.01, above 0.005, so they do not.
        /// </summary>
        public bool Equals(LeelcoilWCInputData other)
        {
            if (!LeelcoilInputDataBase.BasePropertiesAreEqual(this, other))
                return false;

            return this.FluidTypeCode == other.FluidTypeCode
                && this.FluidConcentration == other.FluidConcentration
                && ServiceCache.EqualTemperatures(this.WaterInletTemperature, other.WaterInletTemperature)
                && ServiceCache.EqualTemperatures(this.WaterOutletTemperature, other.WaterOutletTemperature)
                && ServiceCache.EqualVolumeFlow(this.AirVolumeFlow, other.AirVolumeFlow)
                && ServiceCache.EqualTemperatures(this.AirInletTemperature, other.AirInletTemperature)
                && ServiceCache.EqualRelativeHumidity(this.AirInletRelativeHumidity, other.AirInletRelativeHumidity);
        }

        public override bool Equals(object obj)
        {
            LeelcoilWCInputData data = obj as LeelcoilWCInputData;

            return data != null ? this.Equals(data) : false;
        }

        /// <summary>
        /// Uses the base hash, which covers only fields compared exactly, so tolerant matches still
        /// share a bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
