/*
 * Checks port region compatibility by size within a tolerance, by shape, and by whether a swap of
 * sides is allowed. It also checks an axis that places values through an interpolation, or
 * linearly over its interval when it has none.
 */
using LorsaRa.Common.Containments;
using LorsaRa.Math.Connections;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;
using D2 = LorsaRa.Math.LinearAlgebra.Geometry.D2;

namespace LorsaRa.Math.Tests
{
    public class ConnectionsTests
    {
        [Fact]
        public void PortRegions_FitBySizeShapeAndOrientation()
        {
            var duct = new D2.Rectangle(0.5, 0.3);

            // 0.5005 differs from 0.5 by 0.0005, which is within 0.001. The 0.3 by 0.5 rectangle
            // fits only when the third argument is false; with it true, the swapped sides are
            // rejected.
            Assert.True(RegionConnectionReactor.AreCompatible(duct, new D2.Rectangle(0.5005, 0.3), true, 0.001));
            Assert.True(RegionConnectionReactor.AreCompatible(duct, new D2.Rectangle(0.3, 0.5), false, 0.001));
            Assert.False(RegionConnectionReactor.AreCompatible(duct, new D2.Rectangle(0.3, 0.5), true, 0.001));
            // An ellipse does not match a rectangle of the same size, and a null region matches
            // nothing.
            Assert.False(RegionConnectionReactor.AreCompatible(new D2.Ellipse(0.3), new D2.Rectangle(0.3, 0.3), false, 0.001));
            Assert.False(RegionConnectionReactor.AreCompatible(duct, null, false, 0.001));
        }

        [Fact]
        public void Axis_PlacesValuesAndFindsThemBack()
        {
            // The spline runs through (0,0), (50,0.7) and (100,1) over 0..100, so position 50 maps
            // to 0.7 and the inverse of 0.7 finds 50 again.
            var axis = new Axis(new CubicSplineInterpolation(new Vector2(0, 0), new Vector2(50, 0.7), new Vector2(100, 1)), new Interval<double>(0, true, 100, true));

            Assert.Equal(0.7, axis.GetValue(50), 12);
            Assert.Equal(50, axis.GetInverseValue(0.7), 6);
            // Without an interpolation the axis is linear, so 0.5 of the way through 10..40 gives
            // 25.
            var linear = new Axis(null, new Interval<double>(10, true, 40, true));
            Assert.Equal(25, linear.GetInverseValue(0.5), 12);
        }
    }
}
