namespace LorsaRa.Physics.Noises
{
    /// <summary>
    /// Directivity factor Q of a sound source: the ratio of the radiated intensity to that of a
    /// source radiating into the full sphere. The value of each member is Q.
    /// </summary>
    public enum DirectionalFactor
    {
        /// <summary>Radiation into the full sphere (Q = 1).</summary>
        Omnidirectional = 1,

        /// <summary>Short name of <see cref="Omnidirectional"/>.</summary>
        Omni = Omnidirectional
    }
}
