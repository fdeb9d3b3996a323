/*
 * Holds a fan's air-side data and its ambient noise characteristic, and adds both to the available
 * properties as properties that notify on change. Serialize writes them after the base data. The
 * nested Activator reads the same two names back straight into the fields, so it never calls the
 * setters. DoClone copies the base and then replaces both references with context-aware clones, so
 * the copy keeps neither of the source's objects.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Noises.Characteristics;
using LorsaRa.Physics.Properties;
using LorsaRa.Products.Specifications.Flows;
using System;
using System.Collections.Generic;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;

namespace LorsaRa.Products.HVAC.Components.Fan
{
    public abstract class Data : Components.Data
    {
        /// <summary>
        /// Property descriptors for Air and AmbienceNoise; their names match the keys that
        /// Serialize writes and FillProperties reads.
        /// </summary>
        public static readonly IProperty AirProperty = PropertyHelper.PropertyOf<Data>(nameof(Air), false, false, new ResourceValue<string>(nameof(Air) + "_Name"));
        public static readonly IProperty AmbienceNoiseProperty = PropertyHelper.PropertyOf<Data>(nameof(AmbienceNoise), false, false, new ResourceValue<string>("NoiseAmbience_Characteristic"));

        public AirData Air
        {
            get => _air;
            set => SetValue(nameof(Air), value != _air, value, ref _air);
        }

        public ICharacteristic AmbienceNoise
        {
            get => _ambienceNoise;
            set => SetValue(nameof(AmbienceNoise), value != _ambienceNoise, value, ref _ambienceNoise);
        }

        public override IEnumerable<IProperty> AvailableProperties => base.AvailableProperties.Concat(AirProperty, AmbienceNoiseProperty);

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // Air is written as a typed reference and AmbienceNoise as a reference entry, under
            // the same names that FillProperties reads back.
            data.AddReferenceType<AirData>(_air, nameof(Air));
            data.Add(_ambienceNoise, nameof(AmbienceNoise), SerializationType.Reference);
        }

        protected override Object DoClone(Object context)
        {
            var result = base.DoClone(context) as Data;
            result._air = _air.CloneWithContext(context);
            result._ambienceNoise = _ambienceNoise.CloneWithContext(context);
            return result;
        }

        #region Private fields
        private AirData _air;
        private LorsaRa.Physics.Noises.Characteristics.ICharacteristic _ambienceNoise;
        #endregion Private fields

        #region Nested types
        public new abstract class Activator : Components.Data.Activator
        {
            public override void FillProperties(IDeserializationData data, Object item)
            {
                // Base properties are filled first. Then both fields are assigned directly with an
                // 'as' cast, so a stored value of any other type becomes null.
                base.FillProperties(data, item);
                (item as Data)._air = data.GetPropertyValue(nameof(Air)) as AirData;
                (item as Data)._ambienceNoise = data.GetPropertyValue(nameof(AmbienceNoise)) as ICharacteristic;
            }
        }
        #endregion
    }
}
