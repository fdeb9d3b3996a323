#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;

#endregion

namespace LorsaRa.Physics.Noises.Characteristics
{
    /// <summary>
    /// Noise given per state (e.g. per fan speed step); between two given states each band's level
    /// is interpolated linearly, outside them the nearest state's noise holds. A state that is no
    /// number (a fan whose speed is not computed yet) has no noise: null, as with no data.
    /// </summary>
    public class Characteristic : NotifyPropertyChange, ICharacteristic, ISerializable
    {
        #region Fields

        private Dictionary<double, Noise> _noises = new Dictionary<double, Noise>();

        private string _noiseDirectionTag;

        private bool _attenuates;

        #endregion

        #region Properties

        /// <summary>
        /// The noises, keyed by state.
        /// </summary>
        public Dictionary<double, Noise> Noises
        {
            get => _noises;
            set => SetValue(nameof(Noises), !ReferenceEquals(_noises, value), value, ref _noises);
        }

        /// <summary>
        /// The flow direction the noise is emitted into (a flow tag), or null.
        /// </summary>
        public string NoiseDirectionTag
        {
            get => _noiseDirectionTag;
            set => SetValue(nameof(NoiseDirectionTag), _noiseDirectionTag != value, value, ref _noiseDirectionTag);
        }

        /// <summary>
        /// True when the levels are what the flow's noise loses per band (a silencer's insertion
        /// loss) rather than what the component emits.
        /// </summary>
        public bool Attenuates
        {
            get => _attenuates;
            set => SetValue(nameof(Attenuates), _attenuates != value, value, ref _attenuates);
        }

        #endregion

        #region Methods

        public INoise AcousticData(double state)
        {
            if (_noises == null || _noises.Count == 0 || double.IsNaN(state))
            {
                return null;
            }
            var ordered = _noises.OrderBy(n => n.Key).ToList();
            if (state <= ordered[0].Key)
            {
                return (INoise)ordered[0].Value.Clone();
            }
            if (state >= ordered[ordered.Count - 1].Key)
            {
                return (INoise)ordered[ordered.Count - 1].Value.Clone();
            }
            int upper = ordered.FindIndex(n => n.Key >= state);
            var low = ordered[upper - 1];
            var high = ordered[upper];
            double t = (state - low.Key) / (high.Key - low.Key);
            AcousticData lowData = low.Value.AcousticData;
            AcousticData highData = high.Value.AcousticData.ToFiltered(lowData.CorrectionFilterType);
            var data = new AcousticData(lowData.CorrectionFilterType);
            foreach (double octave in lowData.Octaves.Union(highData.Octaves))
            {
                data[octave] = lowData[octave] + t * (highData[octave] - lowData[octave]);
            }
            return new Noise(data);
        }

        protected override object DoClone(object context)
        {
            var clone = (Characteristic)base.DoClone(context);
            clone._noises = new Dictionary<double, Noise>();
            foreach (var noise in _noises)
            {
                clone._noises.Add(noise.Key, (Noise)noise.Value.Clone());
            }
            return clone;
        }

        public void Serialize(ISerializationData data)
        {
            data.Add(_noises, nameof(Noises));
            data.Add(_noiseDirectionTag, nameof(NoiseDirectionTag));
            data.AddValueType(_attenuates, nameof(Attenuates));
        }

        #endregion

        #region Nested Types

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            public object CreateObject(IDeserializationData data) => new Characteristic();

            public void FillProperties(IDeserializationData data, object item)
            {
                var characteristic = (Characteristic)item;
                characteristic._noises = data.GetPropertyValue<Dictionary<double, Noise>>(nameof(Noises), null) ?? new Dictionary<double, Noise>();
                characteristic._noiseDirectionTag = data.GetPropertyValue<string>(nameof(NoiseDirectionTag), null);
                characteristic._attenuates = data.GetPropertyValue(nameof(Attenuates), false);
            }
        }

        #endregion
    }
}
