#region Using Directives

using System;

#endregion

namespace LorsaRa.Physics.Noises
{
    /// <summary>
    /// Frequency-weighting corrections [dB] of the standard weighting curves, and the decibel
    /// arithmetic of levels.
    /// </summary>
    public static class Weighting
    {
        #region Fields

        /// <summary>
        /// Nominal centre frequencies of the octave bands used for noise data [Hz].
        /// </summary>
        public static readonly double[] OctaveBands = { 63.0, 125.0, 250.0, 500.0, 1000.0, 2000.0, 4000.0, 8000.0 };

        #endregion

        #region Methods

        /// <summary>
        /// Correction [dB] of the weighting curve at the frequency [Hz]. A nominal octave
        /// frequency is evaluated at its exact base-10 midband frequency (e.g. 63 Hz at 63.1 Hz).
        /// </summary>
        public static double Correction(WeightFilter filter, double frequency)
        {
            double f = ExactMidbandFrequency(frequency);
            double f2 = f * f;
            switch (filter)
            {
                case WeightFilter.A:
                    {
                        double ra = 12194.0 * 12194.0 * f2 * f2
                                    / ((f2 + 20.6 * 20.6) * System.Math.Sqrt((f2 + 107.7 * 107.7) * (f2 + 737.9 * 737.9)) * (f2 + 12194.0 * 12194.0));
                        return 20.0 * System.Math.Log10(ra) + 2.0;
                    }
                case WeightFilter.B:
                    {
                        double rb = 12194.0 * 12194.0 * f2 * f
                                    / ((f2 + 20.6 * 20.6) * System.Math.Sqrt(f2 + 158.5 * 158.5) * (f2 + 12194.0 * 12194.0));
                        return 20.0 * System.Math.Log10(rb) + 0.17;
                    }
                case WeightFilter.C:
                    {
                        double rc = 12194.0 * 12194.0 * f2 / ((f2 + 20.6 * 20.6) * (f2 + 12194.0 * 12194.0));
                        return 20.0 * System.Math.Log10(rc) + 0.06;
                    }
                case WeightFilter.D:
                    {
                        double h = (System.Math.Pow(1037918.48 - f2, 2) + 1080768.16 * f2)
                                   / (System.Math.Pow(9837328.0 - f2, 2) + 11723776.0 * f2);
                        double rd = f / 6.8966888496476e-5 * System.Math.Sqrt(h / ((f2 + 79919.29) * (f2 + 1345600.0)));
                        return 20.0 * System.Math.Log10(rd);
                    }
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// Energetic sum of levels [dB]: 10 lg(sum of 10^(L/10)). An empty set gives negative
        /// infinity.
        /// </summary>
        public static double Sum(IEnumerable<double> levels)
        {
            double energy = 0.0;
            foreach (double level in levels)
            {
                if (!double.IsNaN(level))
                {
                    energy += System.Math.Pow(10.0, level / 10.0);
                }
            }
            return 10.0 * System.Math.Log10(energy);
        }

        /// <summary>
        /// Energetic sum of two levels [dB].
        /// </summary>
        public static double Add(double level1, double level2)
        {
            return Sum(new[] { level1, level2 });
        }

        private static double ExactMidbandFrequency(double frequency)
        {
            if (frequency <= 0.0)
            {
                return frequency;
            }
            double k = System.Math.Round(10.0 * System.Math.Log10(frequency / 1000.0) / 3.0);
            double exact = 1000.0 * System.Math.Pow(10.0, 0.3 * k);
            return System.Math.Abs(exact - frequency) / exact < 0.03 ? exact : frequency;
        }

        #endregion
    }
}
