#region Using Directives

using LorsaRa.Common.PropertyDefinitions;

#endregion

namespace LorsaRa.Physics.Noises
{
    /// <summary>
    /// The level of one octave band: its centre frequency [Hz] and its level [dB].
    /// </summary>
    public class OctaveData
    {
        #region Fields

        public static readonly IProperty AcousticPowerProperty = Common.PropertyDefinitions.Helper.PropertyOf<OctaveData>(nameof(AcousticPower));

        #endregion

        #region Constructors

        public OctaveData(double octaveBandwidth, double acousticPower)
        {
            OctaveBandwidth = octaveBandwidth;
            AcousticPower = acousticPower;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Centre frequency of the octave band [Hz].
        /// </summary>
        public double OctaveBandwidth { get; }

        /// <summary>
        /// Level of the band [dB].
        /// </summary>
        public double AcousticPower { get; }

        #endregion
    }

    /// <summary>
    /// One band of <see cref="AcousticData.NoiseData"/>.
    /// </summary>
    public class NoiseData : OctaveData
    {
        public NoiseData(double octaveBandwidth, double acousticPower)
            : base(octaveBandwidth, acousticPower)
        {
        }
    }
}
