namespace LorsaRa.Physics.Noises
{
    /// <summary>
    /// Octave-band noise levels with the weighting they are given in.
    /// </summary>
    public interface INoise : ICloneable
    {
        /// <summary>
        /// The octave-band levels.
        /// </summary>
        AcousticData AcousticData { get; }

        /// <summary>
        /// Weighting of the levels.
        /// </summary>
        WeightFilter WeightFilter { get; }

        /// <summary>
        /// Energetic sum of all bands [dB], in the noise's own weighting.
        /// </summary>
        double TotalNoisePower { get; }

        /// <summary>
        /// The same noise in another weighting.
        /// </summary>
        INoise ToFilteredNoise(WeightFilter weightFilter);

        /// <summary>
        /// Sound-pressure levels at the distance [m] from a source whose sound-power levels this
        /// noise holds, radiating with the directivity factor.
        /// </summary>
        INoise ToAcousticPressure(DirectionalFactor directionalFactor, double distance);
    }
}
