/*
 * Wraps octave-band acoustic data and forwards its changes as changes of AcousticData. It derives
 * totals in the data's own weighting or A-weighted, and makes new Noise objects for another
 * weighting or for sound pressure at a distance. Cloning copies the band data so clone and
 * original do not share it. Only the acoustic data is serialized, and the Activator rebuilds the
 * object from it in one step.
 */
#region Using Directives

using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

#endregion

namespace LorsaRa.Physics.Noises
{
    /// <summary>
    /// Octave-band noise: sound-power or sound-pressure levels with their weighting.
    /// </summary>
    public class Noise : NotifyPropertyChange, INoise, ISerializable
    {
        #region Fields

        /// <summary>
        /// Property descriptor for TotalNoisePower, for code that addresses the property
        /// generically.
        /// </summary>
        public static readonly IProperty TotalNoisePowerProperty = Common.PropertyDefinitions.Helper.PropertyOf<Noise>(nameof(TotalNoisePower));

        private AcousticData _acousticData;

        #endregion

        #region Constructors

        public Noise()
            : this(new AcousticData(WeightFilter.None))
        {
        }

        public Noise(AcousticData acousticData)
        {
            // Null becomes empty unweighted data, so _acousticData is never null after
            // construction; the data is registered so its changes are reported under AcousticData.
            _acousticData = acousticData ?? new AcousticData(WeightFilter.None);
            RegisterSubChange(true, _acousticData, nameof(AcousticData));
        }

        #endregion

        #region Properties

        public AcousticData AcousticData
        {
            get => _acousticData;
            // Change is decided by reference, so assigning the same instance reports nothing.
            set => SetValue(nameof(AcousticData), !ReferenceEquals(_acousticData, value), value, ref _acousticData);
        }

        public WeightFilter WeightFilter => _acousticData.CorrectionFilterType;

        /// <summary>
        /// Summed in whatever weighting the data carries, unlike AFilteredTotalNoisePower.
        /// </summary>
        public double TotalNoisePower => _acousticData.Total;

        /// <summary>
        /// Energetic sum of the A-weighted bands [dB(A)].
        /// </summary>
        public double AFilteredTotalNoisePower => _acousticData.ToFiltered(WeightFilter.A).Total;

        #endregion

        #region Methods

        public INoise ToFilteredNoise(WeightFilter weightFilter)
        {
            // Returns a new Noise; this one is not changed.
            return new Noise(_acousticData.ToFiltered(weightFilter));
        }

        /// <summary>
        /// Lp = Lw + 10 lg(Q / (4 pi r^2)). A distance of zero or less is taken as the 1 m
        /// reference distance of casing-noise figures.
        /// </summary>
        public INoise ToAcousticPressure(DirectionalFactor directionalFactor, double distance)
        {
            // Example: with a factor value of 2 and r = 1 the shift is 10 lg(2 / 4π) ≈ −8.0 dB, so
            // 70 dB becomes about 62 dB; with 1 and r = 2 it is about −17.0 dB.
            double r = distance > 0.0 ? distance : 1.0;
            // The factor's numeric enum value is used as Q.
            double q = (double)directionalFactor;
            return new Noise(_acousticData.Shifted(10.0 * System.Math.Log10(q / (4.0 * System.Math.PI * r * r))));
        }

        protected override object DoClone(object context)
        {
            var clone = (Noise)base.DoClone(context);
            // Copies the band data and registers the copy with the clone, so changes to the
            // clone's data reach the clone and not the original.
            clone._acousticData = (AcousticData)_acousticData.Clone();
            clone.RegisterSubChange(true, clone._acousticData, nameof(AcousticData));
            return clone;
        }

        public void Serialize(ISerializationData data)
        {
            // Only the band data is stored; the weighting travels with it.
            data.Add(_acousticData, nameof(AcousticData));
        }

        #endregion

        #region Nested Types

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                // Missing data comes in as null and the constructor replaces it with empty
                // unweighted data.
                return new Noise(data.GetPropertyValue<AcousticData>(nameof(AcousticData), null));
            }

            public void FillProperties(IDeserializationData data, object item)
            {
                // CanFillProperties is false, so everything happens in CreateObject.
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
