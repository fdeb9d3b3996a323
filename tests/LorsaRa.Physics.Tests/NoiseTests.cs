/*
 * Checks decibel arithmetic on octave-band acoustic data: energetic addition, A-weighting and its
 * removal, and conversion of sound power to sound pressure at a distance. Flat builds a noise with
 * the same level in every band of Weighting.OctaveBands, under the given weighting filter.
 */
using LorsaRa.Physics.Noises;

namespace LorsaRa.Physics.Tests
{
    public class NoiseTests
    {
        private static Noise Flat(double level, WeightFilter filter = WeightFilter.None)
        {
            var data = new AcousticData(filter);
            foreach (double octave in Weighting.OctaveBands)
            {
                data[octave] = level;
            }
            return new Noise(data);
        }

        [Fact]
        public void TwoEqualNoises_AddUpTo3DecibelsMore()
        {
            AcousticData sum = Flat(60.0).AcousticData.Add(Flat(60.0).AcousticData);

            // 10 lg 2 ≈ 3.01, so two 60 dB bands sum to 63.01 dB.
            Assert.Equal(63.01, sum[1000.0], 2);
            // Eight equal bands of 60 dB: 60 + 10 lg 8.
            Assert.Equal(69.03, Flat(60.0).TotalNoisePower, 2);
            // Minus infinity decibels is zero energy and adds nothing.
            Assert.Equal(60.0, Weighting.Add(60.0, double.NegativeInfinity), 9);
        }

        [Fact]
        public void AWeighting_ShiftsEachBandByItsStandardCorrection()
        {
            INoise a = Flat(70.0).ToFilteredNoise(WeightFilter.A);

            Assert.Equal(WeightFilter.A, a.WeightFilter);
            Assert.Equal(70.0 - 26.2, a.AcousticData[63.0], 1);
            Assert.Equal(70.0 - 8.6, a.AcousticData[250.0], 1);
            Assert.Equal(70.0, a.AcousticData[1000.0], 1);
            Assert.Equal(70.0 + 1.2, a.AcousticData[2000.0], 1);
            Assert.Equal(70.0 - 1.1, a.AcousticData[8000.0], 1);
            // Filtering back restores the unweighted levels.
            Assert.Equal(70.0, a.ToFilteredNoise(WeightFilter.None).AcousticData[63.0], 9);
            // The A-filtered total of the unweighted noise equals the plain total of the
            // A-weighted copy.
            Assert.Equal(Flat(70.0).AFilteredTotalNoisePower, a.TotalNoisePower, 9);
        }

        [Fact]
        public void SoundPower_AtOneMetreFromAnOmnidirectionalSource_Loses11Decibels()
        {
            INoise pressure = Flat(70.0).ToAcousticPressure(DirectionalFactor.Omnidirectional, 1.0);

            // Lp = Lw + 10 lg(1 / (4 pi)).
            Assert.Equal(59.0, pressure.AcousticData[500.0], 1);
            // Doubling the distance takes 20 lg 2 ≈ 6.02 dB off the pressure level.
            Assert.Equal(pressure.AcousticData[500.0] - 6.02, Flat(70.0).ToAcousticPressure(DirectionalFactor.Omni, 2.0).AcousticData[500.0], 2);
        }
    }
}
