namespace LorsaRa.Physics.Noises
{
    /// <summary>
    /// Frequency weighting applied to octave-band levels.
    /// </summary>
    public enum WeightFilter
    {
        /// <summary>Unweighted levels.</summary>
        None,

        /// <summary>A-weighting (IEC 61672).</summary>
        A,

        /// <summary>B-weighting.</summary>
        B,

        /// <summary>C-weighting (IEC 61672).</summary>
        C,

        /// <summary>D-weighting (IEC 537).</summary>
        D,

        /// <summary>Z-weighting: flat, the same as unweighted.</summary>
        Z
    }
}
