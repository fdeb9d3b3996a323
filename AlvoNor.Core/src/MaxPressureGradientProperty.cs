/*
 * Exposes a read-only double property on products. It gives the pressure gradient of the product's
 * active pressure characteristic at a volume flow of 1.0, rounded down to a multiple of ten and
 * formatted with no decimals.
 */
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using System;

namespace AlvoNor.Core
{
    public class MaxPressureGradientProperty : LorsaRa.Common.PropertyDefinitions.Property
    {
        public MaxPressureGradientProperty() : base(nameof(MaxPressureGradientProperty), null, typeof(Product), new MetadataCollection())
        {
            LorsaRa.Common.Metadata.NumberFormat[this.Metadata] = "F0";
        }

        /// <summary>
        /// True whenever an active characteristic exists, even one that is not volume-flow
        /// dependent, for which GetValue still returns false.
        /// </summary>
        public bool HasValue(Product product)
        {
            return Helper.GetActivePressureCharacteristicFromProduct(product) is not null;
        }

        protected override object GetDefaultValue(object owner)
        {
            return 0.0;
        }
        protected override bool GetIsReadOnly(object owner)
        {
            return true;
        }
        protected override Type GetValueType(object owner)
        {
            return typeof(double);
        }
        protected override void SetValue(object owner, object value)
        {
            throw new NotImplementedException();
        }
        protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
        {
            if (Helper.GetActivePressureCharacteristicFromProduct(owner as Product) is IVolumeFlowDependantCharacteristic pressureCharacteristic)
            {
                var volumeFlow = 1.0;
                var pressureGradient = pressureCharacteristic.VolumeFlowToPressureGradient(volumeFlow, 0.001);
                // Truncates to int before the integer division, so 347.8 becomes 347, then 34,
                // then 340.0; negative values move toward zero, so -347.8 gives -340.0.
                value = (int)pressureGradient / 10 * 10.0;

                return true;
            }

            value = 0.0;
            return false;
        }
    }
}
