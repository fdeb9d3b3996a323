/*
 * Checks spline interpolations over a shared set of four points. Linear, quadratic and cubic
 * splines pass through the points and give known values between them. The tests also cover
 * clamping instead of extrapolating, inverting by swapping the axes, intersecting with a
 * polynomial, and combining splines into a set that is chosen by a parameter.
 */
using LorsaRa.Math.Functions;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Math.Tests
{
    public class InterpolationTests
    {
        /// <summary>
        /// The x values 0, 1, 2 and 4 are uneven, so the last segment is twice as wide as the
        /// others.
        /// </summary>
        private static readonly Vector2[] Points = { new Vector2(0, 1), new Vector2(1, 3), new Vector2(2, 2), new Vector2(4, 5) };

        [Fact]
        public void Splines_PassThroughTheirPoints()
        {
            foreach (SplineInterpolation spline in new SplineInterpolation[] { new LinearSplineInterpolation(Points), new QuadraticSplineInterpolation(Points), new CubicSplineInterpolation(Points) })
            {
                foreach (var p in Points)
                {
                    Assert.Equal(p.X2, spline.Evaluate(p.X1), 12);
                }
            }
        }

        [Fact]
        public void Splines_InterpolateBetweenTheirPoints()
        {
            // Between (2,2) and (4,5), the midpoint x = 3 gives 3.5.
            Assert.Equal(3.5, new LinearSplineInterpolation(Points).Evaluate(3), 12);
            // Three points of a parabola give that parabola.
            var parabola = new QuadraticSplineInterpolation(new Vector2(0, 0), new Vector2(1, 1), new Vector2(3, 9));
            Assert.Equal(4, parabola.Evaluate(2), 12);
            // A natural cubic spline through points of a straight line is that line.
            var line = new CubicSplineInterpolation(new Vector2(0, 1), new Vector2(1, 3), new Vector2(3, 7), new Vector2(4, 9));
            // These points lie on y = 2x + 1, so x = 2 gives 5.
            Assert.Equal(5, line.Evaluate(2), 12);
        }

        [Fact]
        public void Extrapolation_CanBeTurnedOff()
        {
            var spline = new LinearSplineInterpolation(Points);
            // The first segment, from (0,1) to (1,3), has slope 2, so extending it to x = -1 gives
            // -1. Without extrapolation the end values 1 and 5 are returned instead.
            Assert.Equal(-1, spline.Evaluate(-1), 12);
            spline.AllowExtrapolation = false;
            Assert.Equal(1, spline.Evaluate(-1), 12);
            Assert.Equal(5, spline.Evaluate(9), 12);
        }

        [Fact]
        public void Invert_SwapsTheAxes()
        {
            var inverse = new LinearSplineInterpolation(new Vector2(0, 10), new Vector2(1, 20), new Vector2(2, 40)).Invert();
            // The swapped points are (10,0), (20,1) and (40,2), and 30 lies halfway between 20 and
            // 40, giving 1.5.
            Assert.Equal(1.5, inverse.Evaluate(30), 12);
        }

        [Fact]
        public void Intersect_FindsWhereTwoCurvesMeet()
        {
            // A falling fan curve against a system parabola y = x².
            var fan = new LinearSplineInterpolation(new Vector2(0, 4), new Vector2(4, 0));
            // The fan line y = 4 - x meets x² where x² + x - 4 = 0, that is at x ≈ 1.56. This lies
            // outside 0..1, so the second search finds nothing.
            var system = new Polynomial(0, 0, 1);

            var x = Assert.Single(fan.Intersect(system, 0, 4));
            Assert.Equal((-1 + System.Math.Sqrt(17)) / 2, x, 9);
            Assert.Empty(fan.Intersect(system, 0, 1));
        }

        [Fact]
        public void SplineSet_InterpolatesBetweenItsSplines()
        {
            var set = new SplineSetInterpolation();
            // Each item pairs a spline with a parameter, here 1 and 3. At parameter 2, halfway
            // between them, the blended spline at x = 1 is the mean of 1 and 5, which is 3.
            set.Items.Add(new SplineSetItem(new LinearSplineInterpolation(new Vector2(0, 0), new Vector2(2, 2)), 1, null));
            set.Items.Add(new SplineSetItem(new LinearSplineInterpolation(new Vector2(0, 4), new Vector2(2, 6)), 3, null));

            Assert.Equal(3, set.Evaluate(2).Spline.Evaluate(1), 12);
            // An exact parameter returns its own item. With set extrapolation off, parameter 5,
            // beyond the last item, gives that last item.
            Assert.Same(set.Items[0], set.Evaluate(1));
            set.AllowSplineSetExtrapolation = false;
            Assert.Same(set.Items[1], set.Evaluate(5));
        }
    }
}
