#region Using Directives

using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

#endregion

namespace LorsaRa.Physics.Noises
{
    /// <summary>
    /// Levels [dB] per octave band, keyed by the band's centre frequency [Hz], in the weighting
    /// <see cref="CorrectionFilterType"/>. A band that holds no level reads 0 dB.
    /// </summary>
    public class AcousticData : NotifyPropertyChange, ISerializable
    {
        #region Fields

        public static readonly IProperty NoiseDataProperty = Common.PropertyDefinitions.Helper.PropertyOf<AcousticData>(nameof(NoiseData));

        private SortedDictionary<double, double> _levels = new SortedDictionary<double, double>();

        private WeightFilter _correctionFilterType;

        #endregion

        #region Constructors

        public AcousticData()
        {
        }

        public AcousticData(WeightFilter correctionFilterType)
        {
            _correctionFilterType = correctionFilterType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Level [dB] of the octave band with the centre frequency [Hz].
        /// </summary>
        public double this[double octaveBandwidth]
        {
            get => _levels.TryGetValue(octaveBandwidth, out double level) ? level : 0.0;
            set
            {
                _levels.TryGetValue(octaveBandwidth, out double old);
                _levels[octaveBandwidth] = value;
                OnPropertyChanged(nameof(NoiseData), value, old);
            }
        }

        /// <summary>
        /// Weighting of the stored levels.
        /// </summary>
        public WeightFilter CorrectionFilterType
        {
            get => _correctionFilterType;
            set => SetValue(nameof(CorrectionFilterType), _correctionFilterType != value, value, ref _correctionFilterType);
        }

        /// <summary>
        /// The bands in ascending frequency.
        /// </summary>
        public IList<NoiseData> NoiseData => _levels.Select(l => new NoiseData(l.Key, l.Value)).ToList();

        /// <summary>
        /// The centre frequencies [Hz] of the bands that hold a level.
        /// </summary>
        public IEnumerable<double> Octaves => _levels.Keys;

        /// <summary>
        /// Energetic sum of all bands [dB].
        /// </summary>
        public double Total => Weighting.Sum(_levels.Values);

        #endregion

        #region Methods

        /// <summary>
        /// The same levels converted to another weighting.
        /// </summary>
        public AcousticData ToFiltered(WeightFilter weightFilter)
        {
            var result = new AcousticData(weightFilter);
            foreach (var level in _levels)
            {
                result._levels[level.Key] = level.Value
                                            - Weighting.Correction(_correctionFilterType, level.Key)
                                            + Weighting.Correction(weightFilter, level.Key);
            }
            return result;
        }

        /// <summary>
        /// Adds <paramref name="offset"/> [dB] to every band.
        /// </summary>
        public AcousticData Shifted(double offset)
        {
            var result = new AcousticData(_correctionFilterType);
            foreach (var level in _levels)
            {
                result._levels[level.Key] = level.Value + offset;
            }
            return result;
        }

        /// <summary>
        /// Energetic sum band by band with <paramref name="other"/>, which is first converted to
        /// this weighting.
        /// </summary>
        public AcousticData Add(AcousticData other)
        {
            var result = (AcousticData)Clone();
            if (other == null)
            {
                return result;
            }
            AcousticData o = other._correctionFilterType == _correctionFilterType ? other : other.ToFiltered(_correctionFilterType);
            foreach (var level in o._levels)
            {
                result._levels[level.Key] = _levels.TryGetValue(level.Key, out double own)
                                            ? Weighting.Add(own, level.Value)
                                            : level.Value;
            }
            return result;
        }

        protected override object DoClone(object context)
        {
            var clone = (AcousticData)base.DoClone(context);
            clone._levels = new SortedDictionary<double, double>(_levels);
            return clone;
        }

        public void Serialize(ISerializationData data)
        {
            data.AddValueType(_correctionFilterType, nameof(CorrectionFilterType));
            data.AddDictionary(_levels, nameof(NoiseData));
        }

        #endregion

        #region Nested Types

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            public object CreateObject(IDeserializationData data)
            {
                return new AcousticData(data.GetPropertyValue(nameof(CorrectionFilterType), WeightFilter.None));
            }

            public void FillProperties(IDeserializationData data, object item)
            {
                var acousticData = (AcousticData)item;
                if (data.GetPropertyValue(nameof(NoiseData)) is IEnumerable<KeyValuePair<double, double>> levels)
                {
                    foreach (var level in levels)
                    {
                        acousticData._levels[level.Key] = level.Value;
                    }
                }
            }
        }

        #endregion
    }
}
