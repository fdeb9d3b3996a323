/*
 * Leelcoil input for the WH computation, using the same fluid, water and air members as the WC
 * input. In equality the base properties and the fluid type code must match exactly. The
 * concentration is compared through the relative-humidity helper, so it is tolerant to 0.5. The
 * water temperatures, air flow, air temperature and humidity are compared within their own
 * tolerances. The base serialises this subtype under include tag 100.
 */
using ProtoBuf;
using System;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public class LeelcoilWHInputData
        : LeelcoilInputDataBase, IEquatable<LeelcoilWHInputData>
    {
        [ProtoMember(25)]
        public short FluidTypeCode;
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
            get { return ComputationTypeOptions.LeelcoilWH; }
        }

        /// <summary>
        /// Returns false as soon as any base property differs, before any tolerant comparison runs.
        /// </summary>
        public bool Equals(LeelcoilWHInputData other)
        {
            if (!LeelcoilInputDataBase.BasePropertiesAreEqual(this, other))
                return false;

            return this.FluidTypeCode == other.FluidTypeCode
                && ServiceCache.EqualRelativeHumidity(this.FluidConcentration, other.FluidConcentration)
                && ServiceCache.EqualTemperatures(this.WaterInletTemperature, other.WaterInletTemperature)
                && ServiceCache.EqualTemperatures(this.WaterOutletTemperature, other.WaterOutletTemperature)
                && ServiceCache.EqualVolumeFlow(this.AirVolumeFlow, other.AirVolumeFlow)
                && ServiceCache.EqualTemperatures(this.AirInletTemperature, other.AirInletTemperature)
                && ServiceCache.EqualRelativeHumidity(this.AirInletRelativeHumidity, other.AirInletRelativeHumidity);
        }

        public override bool Equals(object obj)
        {
            LeelcoilWHInputData data = obj as LeelcoilWHInputData;

            return data != null ? this.Equals(data) : false;
        }

        /// <summary>
        /// Shares the base hash over kind, pattern, rows and circuits, all compared exactly in
        /// BasePropertiesAreEqual.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
