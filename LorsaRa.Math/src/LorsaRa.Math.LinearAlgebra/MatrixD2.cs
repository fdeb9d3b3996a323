/*
 * Stores a 3×3 matrix as a row-major array of nine doubles and uses it to map 2D points and
 * vectors, with factories for translation, rotation, scaling and a viewport mapping. Factories
 * always build fresh matrices. Append, Prepend, Translate, Rotate and Scale multiply into the
 * existing array in place, so a chain of calls on one instance composes steps in the order they
 * act on a point. Points are divided by a homogeneous weight taken from the third column. Vectors
 * skip both the translation row and that division. The private Multiply helper serves both
 * in-place composition and the * operator.
 */
using System;
using System.Collections.Generic;

namespace LorsaRa.Math.LinearAlgebra
{
    /// <summary>
    /// A 3×3 matrix transforming 2D points in homogeneous coordinates, row-vector convention:
    /// p' = [x y 1] · M, so the translation is the third row (M31, M32), and
    /// <see cref="Append(MatrixD2)"/> makes the appended transformation act after this one.
    /// </summary>
    public partial class MatrixD2 : ITransformation<Vector2, double>
    {
        #region Fields

        /// <summary>
        /// Row-major layout: index = 3·(row−1) + (column−1), so the offset cells M31 and M32 sit at
        /// 6 and 7. Being readonly, the array is never replaced; every update writes into it.
        /// </summary>
        private readonly double[] _m = new double[9];

        #endregion

        #region Constructors

        /// <summary>The identity matrix.</summary>
        public MatrixD2()
        {
            // Indices 0, 4 and 8 form the diagonal; every other cell keeps its default zero.
            _m[0] = _m[4] = _m[8] = 1;
        }

        public MatrixD2(double m11, double m12, double m13, double m21, double m22, double m23, double m31, double m32, double m33)
        {
            _m[0] = m11; _m[1] = m12; _m[2] = m13;
            _m[3] = m21; _m[4] = m22; _m[5] = m23;
            _m[6] = m31; _m[7] = m32; _m[8] = m33;
        }

        /// <summary>An affine matrix from its linear part and offset.</summary>
        public MatrixD2(double m11, double m12, double m21, double m22, double offsetX1, double offsetX2)
            : this(m11, m12, 0, m21, m22, 0, offsetX1, offsetX2, 1)
        {
        }

        private MatrixD2(double[] values)
        {
            // Copies the values instead of keeping the caller's array, so a clone or product never
            // shares storage with the matrix it came from.
            Array.Copy(values, _m, 9);
        }

        #endregion

        #region Factories

        /// <summary>A new identity matrix.</summary>
        public static MatrixD2 Identity => new MatrixD2();

        public static MatrixD2 Translation(Vector2 offset) => Translation(offset.X1, offset.X2);

        public static MatrixD2 Translation(double x1, double x2) => new MatrixD2(1, 0, 0, 1, x1, x2);

        /// <summary>Counter-clockwise rotation by <paramref name="angle"/> radians about the origin.</summary>
        public static MatrixD2 Rotation(double angle)
        {
            double c = System.Math.Cos(angle), s = System.Math.Sin(angle);
            // With c = cos and s = sin, [x y 1]·M gives (x·c − y·s, x·s + y·c); for angle π/2, (1,
            // 0) maps to (0, 1).
            return new MatrixD2(c, s, -s, c, 0, 0);
        }

        /// <summary>Rotation about <paramref name="center"/> that turns direction <paramref name="from"/> to direction <paramref name="to"/>.</summary>
        public static MatrixD2 Rotation(Vector2 from, Vector2 to, Vector2 center) => Rotation(System.Math.Atan2(to.X2, to.X1) - System.Math.Atan2(from.X2, from.X1), center);

        /// <summary>Rotation by <paramref name="angle"/> about <paramref name="center"/>.</summary>
        public static MatrixD2 Rotation(double angle, Vector2 center)
        {
            // The order matters: the center is moved to the origin, rotated there, then moved
            // back, so the center stays fixed. Append places each later step after the earlier
            // ones.
            var m = Translation(-center);
            m.Append(Rotation(angle));
            m.Append(Translation(center));
            return m;
        }

        public static MatrixD2 Scaling(double x1, double x2) => new MatrixD2(x1, 0, 0, x2, 0, 0);

        public static MatrixD2 Scaling(double factor) => Scaling(factor, factor);

        public static MatrixD2 Scaling(Vector2 factors) => Scaling(factors.X1, factors.X2);

        /// <summary>
        /// Maps homogeneous coordinates (-1..1 on both axes, X2 up) onto a viewport of
        /// <paramref name="size"/> (0..width, 0..height, X2 down).
        /// </summary>
        public static MatrixD2 HomogenousToViewport(Size2 size) => new MatrixD2(size.Width / 2, 0, 0, -size.Height / 2, size.Width / 2, size.Height / 2);

        #endregion

        #region Properties

        public double M11 { get => _m[0]; set => _m[0] = value; }
        public double M12 { get => _m[1]; set => _m[1] = value; }
        public double M13 { get => _m[2]; set => _m[2] = value; }
        public double M21 { get => _m[3]; set => _m[3] = value; }
        public double M22 { get => _m[4]; set => _m[4] = value; }
        public double M23 { get => _m[5]; set => _m[5] = value; }
        public double M31 { get => _m[6]; set => _m[6] = value; }
        public double M32 { get => _m[7]; set => _m[7] = value; }
        public double M33 { get => _m[8]; set => _m[8] = value; }

        /// <summary>The translation part (M31, M32).</summary>
        public Vector2 Offset
        {
            get => new Vector2(_m[6], _m[7]);
            // Writes only M31 and M32; the linear part and M33 are kept, so on a projective matrix
            // the shift is still divided by the weight.
            set
            {
                _m[6] = value.X1;
                _m[7] = value.X2;
            }
        }

        /// <summary>
        /// Exact comparison with no tolerance: Rotation(2π) reports false, because its sine cell is
        /// a tiny nonzero rounding value.
        /// </summary>
        public bool IsIdentity => _m[0] == 1 && _m[1] == 0 && _m[2] == 0 && _m[3] == 0 && _m[4] == 1 && _m[5] == 0 && _m[6] == 0 && _m[7] == 0 && _m[8] == 1;

        /// <summary>
        /// Cofactor expansion along the first row.
        /// </summary>
        public double Determinant =>
            _m[0] * (_m[4] * _m[8] - _m[5] * _m[7]) - _m[1] * (_m[3] * _m[8] - _m[5] * _m[6]) + _m[2] * (_m[3] * _m[7] - _m[4] * _m[6]);

        ITransformation<Vector2, double> ITransformation<Vector2, double>.Inverse => Inverse;

        /// <summary>The inverse matrix; throws when the matrix is singular.</summary>
        public MatrixD2 Inverse
        {
            get
            {
                var det = Determinant;
                // Only an exact zero or NaN counts as singular; a nearly singular matrix still
                // inverts and yields very large cells.
                if (det == 0 || double.IsNaN(det))
                {
                    throw new InvalidOperationException("The matrix is singular and has no inverse.");
                }
                // An alias, not a copy; the getter only reads it, so this matrix is left
                // unchanged.
                var m = _m;
                // Each cell is the adjugate entry (the transposed cofactor) divided by the
                // determinant.
                return new MatrixD2(
                    (m[4] * m[8] - m[5] * m[7]) / det, (m[2] * m[7] - m[1] * m[8]) / det, (m[1] * m[5] - m[2] * m[4]) / det,
                    (m[5] * m[6] - m[3] * m[8]) / det, (m[0] * m[8] - m[2] * m[6]) / det, (m[2] * m[3] - m[0] * m[5]) / det,
                    (m[3] * m[7] - m[4] * m[6]) / det, (m[1] * m[6] - m[0] * m[7]) / det, (m[0] * m[4] - m[1] * m[3]) / det);
            }
        }

        #endregion

        #region Methods

        public MatrixD2 CloneMatrix() => new MatrixD2(_m);

        public ITransformation<Vector2, double> Clone() => CloneMatrix();

        /// <summary>This := this · <paramref name="matrix"/> (the matrix acts after this one).</summary>
        public MatrixD2 Append(MatrixD2 matrix)
        {
            // Multiply fills a fresh array, so reading _m during the product is unaffected even
            // when matrix is this same instance; the result is then copied into the readonly
            // array.
            Array.Copy(Multiply(_m, matrix._m), _m, 9);
            return this;
        }

        /// <summary>This := <paramref name="matrix"/> · this (the matrix acts before this one).</summary>
        public MatrixD2 Prepend(MatrixD2 matrix)
        {
            // The operands are swapped relative to Append: the given matrix comes first in the
            // product, so it acts on points before this one.
            Array.Copy(Multiply(matrix._m, _m), _m, 9);
            return this;
        }

        /// <summary>
        /// A null transformation leaves this matrix unchanged and returns it.
        /// </summary>
        public ITransformation<Vector2, double> Append(ITransformation<Vector2, double> transformation) =>
            transformation == null ? this : Append(transformation.ToMatrixD2());

        public ITransformation<Vector2, double> Prepend(ITransformation<Vector2, double> transformation) =>
            transformation == null ? this : Prepend(transformation.ToMatrixD2());

        /// <summary>Appends a translation.</summary>
        public void Translate(Vector2 offset) => Append(Translation(offset));

        /// <summary>Appends a counter-clockwise rotation by <paramref name="angle"/> radians about the origin.</summary>
        public void Rotate(double angle) => Append(Rotation(angle));

        /// <summary>Appends a scaling.</summary>
        public void Scale(double x1, double x2) => Append(Scaling(x1, x2));

        public Vector2 TransformPoint(Vector2 point)
        {
            TransformPoint(ref point);
            return point;
        }

        public void TransformPoint(ref Vector2 point)
        {
            // Where the weight is zero the point has no finite image, so it becomes Vector2.NaN
            // instead of keeping the input value.
            if (!TryTransformPoint(ref point))
            {
                point = Vector2.NaN;
            }
        }

        public bool TryTransformPoint(ref Vector2 point)
        {
            double x = point.X1, y = point.X2;
            // The weight comes from the third column. For any affine matrix (M13 = M23 = 0, M33 =
            // 1) it is 1, so the division below changes nothing.
            double w = x * _m[2] + y * _m[5] + _m[8];
            if (w == 0)
            {
                // Returns before writing, so on failure the caller's point is left untouched.
                return false;
            }
            point = new Vector2((x * _m[0] + y * _m[3] + _m[6]) / w, (x * _m[1] + y * _m[4] + _m[7]) / w);
            return true;
        }

        public void TransformPoints(IList<Vector2> points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                // Replaces the items in place and leaves the count unchanged; any point with zero
                // weight becomes Vector2.NaN.
                points[i] = TransformPoint(points[i]);
            }
        }

        public Vector2 TransformVector(Vector2 vector)
        {
            TransformVector(ref vector);
            return vector;
        }

        public void TransformVector(ref Vector2 vector)
        {
            double x = vector.X1, y = vector.X2;
            // Ignores the translation row and the third column and never divides, so only the
            // linear part applies. Under Translation(5, 0), (1, 2) stays (1, 2).
            vector = new Vector2(x * _m[0] + y * _m[3], x * _m[1] + y * _m[4]);
        }

        public bool Equals(MatrixD2 other, double tolerance)
        {
            if (other == null)
            {
                return false;
            }
            // Each cell's absolute difference is checked against tolerance, and the first cell
            // beyond it ends the loop; a null other is never equal.
            for (int i = 0; i < 9; i++)
            {
                if (System.Math.Abs(_m[i] - other._m[i]) > tolerance)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tolerance 0 means exact cell-by-cell equality, which matches the hash built from every
        /// cell.
        /// </summary>
        public override bool Equals(object obj) => obj is MatrixD2 other && Equals(other, 0);

        public override int GetHashCode()
        {
            var hash = new HashCode();
            foreach (var value in _m)
            {
                hash.Add(value);
            }
            return hash.ToHashCode();
        }

        /// <summary>
        /// Lists the nine cells in row-major order using invariant-culture formatting, so the
        /// decimal separator is always a dot.
        /// </summary>
        public override string ToString() => string.Join(" ", Array.ConvertAll(_m, v => v.ToString(System.Globalization.CultureInfo.InvariantCulture)));

        /// <summary>The product a · b (b acts after a).</summary>
        public static MatrixD2 operator *(MatrixD2 a, MatrixD2 b) => new MatrixD2(Multiply(a._m, b._m));

        private static double[] Multiply(double[] a, double[] b)
        {
            var r = new double[9];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Unrolled dot product of row i of a with column j of b; column j of b sits at
                    // indices j, 3+j and 6+j.
                    r[i * 3 + j] = a[i * 3] * b[j] + a[i * 3 + 1] * b[3 + j] + a[i * 3 + 2] * b[6 + j];
                }
            }
            return r;
        }

        #endregion
    }
}
