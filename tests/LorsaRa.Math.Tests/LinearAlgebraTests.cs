/*
 * Builds 3D and 2D matrices from their factory methods and checks what they do to points and
 * vectors. The checks cover the order that Append composes in, the inverse and its failure on a
 * singular matrix, the turning direction of quarter turns, rotation from one direction into
 * another about a center, and the 2D map from homogeneous coordinates to a viewport. Most results
 * come from sines and cosines, so they are compared within a tolerance. The viewport map needs no
 * trigonometry and is compared exactly.
 */
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Math.Tests
{
    public class LinearAlgebraTests
    {
        /// <summary>
        /// Compares with a tolerance of 1e-9, so rounding in cos(π/2) does not fail a check. The
        /// message shows both vectors.
        /// </summary>
        private static void AssertVector(Vector3 expected, Vector3 actual) =>
            Assert.True(expected.Equals(actual, 1e-9), $"expected {expected}, got {actual}");

        [Fact]
        public void ComposedMatrix_TransformsPointsAndVectors_InAppendOrder()
        {
            // Scale, then turn a quarter about E3, then move: Append makes each act after the last.
            var m = MatrixD3.Scaling(2, 3, 4);
            m.Append(MatrixD3.Rotation(Vector3.E3, System.Math.PI / 2));
            m.Append(MatrixD3.Translation(new Vector3(10, 20, 30)));

            // Traced for (1,1,1): scaling gives (2,3,4). The quarter turn about E3 maps (x,y) to
            // (-y,x) and gives (-3,2,4). The move adds (10,20,30) and gives (7,22,34).
            AssertVector(new Vector3(10 - 3, 20 + 2, 30 + 4), m.TransformPoint(new Vector3(1, 1, 1)));
            // A vector is scaled and turned but not moved.
            AssertVector(new Vector3(-3, 2, 4), m.TransformVector(new Vector3(1, 1, 1)));
        }

        [Fact]
        public void Inverse_UndoesTheMatrix()
        {
            // Combines a rotation about an off-origin center, a non-uniform scale and a move, so
            // the inverse has to undo all three in reverse order.
            var m = MatrixD3.Rotation(new Vector3(1, 2, 3), 0.7, new Vector3(-1, 5, 2));
            m.Append(MatrixD3.Scaling(2, 0.5, 3));
            m.Append(MatrixD3.Translation(new Vector3(4, -2, 7)));
            var p = new Vector3(0.3, -8, 12);

            AssertVector(p, m.Inverse.TransformPoint(m.TransformPoint(p)));
            // The product with the inverse must give the identity within the same tolerance.
            Assert.True((m * m.Inverse).Equals(MatrixD3.Identity, 1e-9));
            // A zero scale factor makes the matrix singular, so reading Inverse throws instead of
            // returning a matrix.
            Assert.Throws<System.InvalidOperationException>(() => MatrixD3.Scaling(1, 0, 1).Inverse);
        }

        /// <summary>
        /// Each row gives an axis and a cyclic pair. A quarter turn about E1 must take E2 to E3,
        /// about E2 take E3 to E1, and about E3 take E1 to E2.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 2)]
        [InlineData(1, 2, 0)]
        [InlineData(2, 0, 1)]
        public void QuarterTurn_AboutEachAxis_IsRightHanded(int axis, int from, int to)
        {
            var axes = new[] { Vector3.E1, Vector3.E2, Vector3.E3 };
            var m = MatrixD3.Rotation(axes[axis], System.Math.PI / 2);

            AssertVector(axes[to], m.TransformVector(axes[from]));
            // The axis itself must stay where it is.
            AssertVector(axes[axis], m.TransformVector(axes[axis]));
        }

        [Fact]
        public void RotationBetweenDirections_TurnsFromIntoTo_AboutTheCenter()
        {
            var center = new Vector3(1, 1, 0);
            // Turns E3 into E1 about the center (1,1,0), so the center is the one point that must
            // stay fixed.
            var m = MatrixD3.Rotation(Vector3.E3, Vector3.E1, center);

            AssertVector(Vector3.E1, m.TransformVector(Vector3.E3));
            AssertVector(center, m.TransformPoint(center));
            // Opposite directions still give a half turn.
            AssertVector(Vector3.E2Negated, MatrixD3.RotationFromE2(Vector3.E2Negated).TransformVector(Vector3.E2));
        }

        [Fact]
        public void MatrixD2_RotationAboutCenter_AndHomogenousToViewport()
        {
            // The point (2,0) lies one unit right of the center (1,0). A counterclockwise quarter
            // turn puts it one unit above the center, at (1,1).
            var m = MatrixD2.Rotation(System.Math.PI / 2, new Vector2(1, 0));
            Assert.True(new Vector2(1, 1).Equals(m.TransformPoint(new Vector2(2, 0)), 1e-12));
            Assert.True(new Vector2(2, 0).Equals(m.Inverse.TransformPoint(new Vector2(1, 1)), 1e-12));

            // For a 200 by 100 viewport, x goes from [-1,1] to [0,200]. y is flipped, so -1 maps
            // to 100 at the bottom and +1 maps to 0 at the top.
            var viewport = MatrixD2.HomogenousToViewport(new Size2(200, 100));
            Assert.Equal(new Vector2(0, 100), viewport.TransformPoint(new Vector2(-1, -1)));
            Assert.Equal(new Vector2(200, 0), viewport.TransformPoint(new Vector2(1, 1)));
        }
    }
}
