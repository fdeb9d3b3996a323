/*
 * Checks colour conversions that go through ColorScRGB: sRGB red to CIE Lab and back, sRGB green
 * to HSL, and changing xy chromaticity in XYZ.
 */
using LorsaRa.Common.Colors;

namespace LorsaRa.Common.Tests
{
    public class ColorsTests
    {
        [Fact]
        public void Lab_OfSRGBRed_HasCIEValues_AndConvertsBack()
        {
            // Pure sRGB red gives Lab of about (53.24, 80.09, 67.20), checked to one decimal
            // place. Converting back must return exactly 255, 0, 0.
            var lab = new ColorLab { ColorScRGB = new ColorSRGB(255, 0, 0).ColorScRGB };

            Assert.Equal(53.24, lab.CIE_L, 1);
            Assert.Equal(80.09, lab.CIE_a, 1);
            Assert.Equal(67.20, lab.CIE_b, 1);
            var back = lab.ColorScRGB.ColorSRGB;
            Assert.Equal((255, 0, 0), (back.R, back.G, back.B));
        }

        [Fact]
        public void HSL_HueInDegrees_FollowsTheColorCircle()
        {
            // Pure green lies a third of the way round the hue circle, at 120°, with full
            // saturation and lightness 0.5.
            var hsl = new ColorHSL { ColorScRGB = new ColorSRGB(0, 255, 0).ColorScRGB };

            Assert.Equal(120.0, hsl.HDeg, 6);
            Assert.Equal(1.0, hsl.S, 6);
            Assert.Equal(0.5, hsl.L, 6);
        }

        [Fact]
        public void XYZ_SettingChromaticity_KeepsLuminance()
        {
            var xyz = new ColorXYZ { ColorScRGB = new ColorScRGB(1.0, 1.0, 1.0) };
            var luminance = xyz.Y;

            // Moving x and y both to 0.4 must keep the luminance Y of white unchanged, and must
            // keep the two new chromaticities as set.
            xyz.ChromaticityX = 0.4;
            xyz.ChromaticityY = 0.4;

            Assert.Equal(luminance, xyz.Y, 9);
            Assert.Equal(0.4, xyz.ChromaticityX, 9);
            Assert.Equal(0.4, xyz.ChromaticityY, 9);
        }
    }
}
