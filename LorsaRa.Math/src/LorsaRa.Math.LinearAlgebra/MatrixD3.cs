/*
 * Holds a 4×4 matrix as a row-major array of sixteen doubles and uses it to map 3D points, vectors
 * and homogeneous four-component values. Static factories build translations, scalings and
 * rotations given either by axis and angle or by two directions. Variants with a center wrap a
 * rotation between a move to the origin and a move back. Append, Prepend, Translate, Rotate, Scale
 * and Invert rewrite the same array in place, so one instance can gather a chain of steps that act
 * on points in call order. Cofactors computes the adjugate and the determinant in one pass for
 * both Determinant and Inverse.
 */
using System;
using System.Collections.Generic;

namespace LorsaRa.Math.LinearAlgebra
{
    /// <summary>
    /// A 4×4 matrix transforming 3D points in homogeneous coordinates, row-vector convention:
    /// p' = [x y z 1] · M, so the translation is the fourth row (M41, M42, M43), and
    /// <see cref="Append"/> makes the appended transformation act after this one.
    /// </summary>
    public partial class MatrixD3 : ITransformation<Vector3, double>
    {
        #region Fields

        /// <summary>
        /// Row-major layout: index = 4·(row−1) + (column−1). Cells 12, 13 and 14 hold the offset;
        /// cells 3, 7, 11 and 15 hold the projective column.
        /// </summary>
        private readonly double[] _m = new double[16];

        #endregion

        #region Constructors

        /// <summary>The identity matrix.</summary>
        public MatrixD3()
        {
            // The diagonal indices are exactly the multiples of five, which IsIdentity relies on.
            _m[0] = _m[5] = _m[10] = _m[15] = 1;
        }

        public MatrixD3(
            double m11, double m12, double m13, double m14,
            double m21, double m22, double m23, double m24,
            double m31, double m32, double m33, double m34,
            double m41, double m42, double m43, double m44)
        {
            _m[0] = m11; _m[1] = m12; _m[2] = m13; _m[3] = m14;
            _m[4] = m21; _m[5] = m22; _m[6] = m23; _m[7] = m24;
            _m[8] = m31; _m[9] = m32; _m[10] = m33; _m[11] = m34;
            _m[12] = m41; _m[13] = m42; _m[14] = m43; _m[15] = m44;
        }

        private MatrixD3(double[] values)
        {
            // Copies the values, so clones, products and inverses never share storage with their
            // source.
            Array.Copy(values, _m, 16);
        }

        #endregion

        #region Factories

        /// <summary>A new identity matrix.</summary>
        public static MatrixD3 Identity => new MatrixD3();

        /// <summary>Maps the XY plane onto the XZ plane: a quarter turn about E1 (E2 goes to E3).</summary>
        public static MatrixD3 XYToXZ => Rotation(Vector3.E1, MathHelper.PIOver2);

        public static MatrixD3 Translation(Vector3 offset) => Translation(offset.X1, offset.X2, offset.X3);

        public static MatrixD3 Translation(double x1, double x2, double x3)
        {
            // Starts from identity and sets only the fourth row, so the last column stays (0, 0,
            // 0, 1) and the result is affine.
            var m = new MatrixD3();
            m._m[12] = x1;
            m._m[13] = x2;
            m._m[14] = x3;
            return m;
        }

        public static MatrixD3 Scaling(double x1, double x2, double x3)
        {
            // Sets diagonal cells 0, 5 and 10; any zero factor gives a singular matrix, which
            // Inverse rejects.
            var m = new MatrixD3();
            m._m[0] = x1;
            m._m[5] = x2;
            m._m[10] = x3;
            return m;
        }

        public static MatrixD3 Scaling(double factor) => Scaling(factor, factor, factor);

        public static MatrixD3 Scaling(Vector3 factors) => Scaling(factors.X1, factors.X2, factors.X3);

        /// <summary>
        /// Right-handed rotation by <paramref name="angle"/> radians about <paramref name="axis"/> through the origin.
        /// </summary>
        public static MatrixD3 Rotation(Vector3 axis, double angle)
        {
            // The formula below assumes a unit axis; normalizing first gives a pure rotation
            // whatever the axis length.
            var a = axis.Normalized;
            // t = 1 − c weights the outer product of the axis with itself, the part of a vector
            // along the axis that the rotation keeps.
            double c = System.Math.Cos(angle), s = System.Math.Sin(angle), t = 1 - c;
            // Each row is the image of a basis vector. About E3 by π/2 (x = y = 0, z = 1, c = 0, s
            // = 1), the first row is (0, 1, 0), so E1 maps to E2.
            double x = a.X1, y = a.X2, z = a.X3;
            // Row-vector convention: the transpose of the usual column-vector rotation matrix.
            return new MatrixD3(
                t * x * x + c, t * x * y + s * z, t * x * z - s * y, 0,
                t * x * y - s * z, t * y * y + c, t * y * z + s * x, 0,
                t * x * z + s * y, t * y * z - s * x, t * z * z + c, 0,
                0, 0, 0, 1);
        }

        /// <summary>Rotation by <paramref name="angle"/> about <paramref name="axis"/> through <paramref name="center"/>.</summary>
        public static MatrixD3 Rotation(Vector3 axis, double angle, Vector3 center)
        {
            // Moves the center to the origin, rotates, then moves back, so points on the axis
            // through center stay fixed.
            var m = Translation(-center);
            m.Append(Rotation(axis, angle));
            m.Append(Translation(center));
            return m;
        }

        /// <summary>
        /// The shortest rotation turning direction <paramref name="from"/> into direction <paramref name="to"/>;
        /// opposite directions turn by π about an axis perpendicular to them.
        /// </summary>
        public static MatrixD3 Rotation(Vector3 from, Vector3 to)
        {
            // Both inputs are normalized, so only their directions matter; the length of their
            // cross product then equals the sine of the angle between them.
            var f = from.Normalized;
            var t = to.Normalized;
            var cross = f.CrossProduct(t);
            // Clamped to [−1, 1] so rounding in the dot product of two unit vectors cannot leave
            // the range of a cosine.
            var dot = System.Math.Max(-1, System.Math.Min(1, f.DotProduct(t)));
            // Nearly parallel or opposite directions give no usable axis, so they are handled
            // separately.
            if (cross.Norm < 1e-12)
            {
                if (dot > 0)
                {
                    // Same direction: no turn is needed.
                    return Identity;
                }
                // Opposite directions: any axis perpendicular to f gives a valid half turn.
                // Crossing with E1 nears zero when f lies close to E1, so E2 is used once |X1|
                // reaches 0.9. For f = E1 the axis is E1 × E2 = E3.
                var perpendicular = f.CrossProduct(System.Math.Abs(f.X1) < 0.9 ? Vector3.E1 : Vector3.E2);
                return Rotation(perpendicular, System.Math.PI);
            }
            // Atan2 of sine and cosine gives the angle in [0, π], stable near both ends; from E1
            // to E2 the axis is E3 and the angle π/2. The cross product need not be unit length,
            // because Rotation normalizes it.
            return Rotation(cross, System.Math.Atan2(cross.Norm, dot));
        }

        /// <summary>The rotation turning <paramref name="from"/> into <paramref name="to"/> about <paramref name="center"/>.</summary>
        public static MatrixD3 Rotation(Vector3 from, Vector3 to, Vector3 center)
        {
            // Same pattern as the axis-angle variant: to the origin, turn, back, so center stays
            // fixed.
            var m = Translation(-center);
            m.Append(Rotation(from, to));
            m.Append(Translation(center));
            return m;
        }

        /// <summary>The rotation turning E1 into <paramref name="direction"/>.</summary>
        public static MatrixD3 RotationFromE1(Vector3 direction) => Rotation(Vector3.E1, direction);

        /// <summary>The rotation turning E2 into <paramref name="direction"/>.</summary>
        public static MatrixD3 RotationFromE2(Vector3 direction) => Rotation(Vector3.E2, direction);

        /// <summary>The rotation turning E3 into <paramref name="direction"/>.</summary>
        public static MatrixD3 RotationFromE3(Vector3 direction) => Rotation(Vector3.E3, direction);

        #endregion

        #region Properties

        public double M11 { get => _m[0]; set => _m[0] = value; }
        public double M12 { get => _m[1]; set => _m[1] = value; }
        public double M13 { get => _m[2]; set => _m[2] = value; }
        public double M14 { get => _m[3]; set => _m[3] = value; }
        public double M21 { get => _m[4]; set => _m[4] = value; }
        public double M22 { get => _m[5]; set => _m[5] = value; }
        public double M23 { get => _m[6]; set => _m[6] = value; }
        public double M24 { get => _m[7]; set => _m[7] = value; }
        public double M31 { get => _m[8]; set => _m[8] = value; }
        public double M32 { get => _m[9]; set => _m[9] = value; }
        public double M33 { get => _m[10]; set => _m[10] = value; }
        public double M34 { get => _m[11]; set => _m[11] = value; }
        public double M41 { get => _m[12]; set => _m[12] = value; }
        public double M42 { get => _m[13]; set => _m[13] = value; }
        public double M43 { get => _m[14]; set => _m[14] = value; }
        public double M44 { get => _m[15]; set => _m[15] = value; }

        /// <summary>The translation part (M41, M42, M43).</summary>
        public Vector3 Offset
        {
            get => new Vector3(_m[12], _m[13], _m[14]);
            set
            {
                // Writes only M41..M43; M44 and the linear part are kept, so on a projective
                // matrix the shift is still scaled by the weight.
                _m[12] = value.X1;
                _m[13] = value.X2;
                _m[14] = value.X3;
            }
        }

        /// <summary>The first row (M11..M14): the image of E1 (and its projective part).</summary>
        public Vector4 R1 => new Vector4(_m[0], _m[1], _m[2], _m[3]);

        /// <summary>The second row (M21..M24): the image of E2.</summary>
        public Vector4 R2 => new Vector4(_m[4], _m[5], _m[6], _m[7]);

        /// <summary>The third row (M31..M34): the image of E3.</summary>
        public Vector4 R3 => new Vector4(_m[8], _m[9], _m[10], _m[11]);

        /// <summary>The fourth row (M41..M44): the translation.</summary>
        public Vector4 R4 => new Vector4(_m[12], _m[13], _m[14], _m[15]);

        public bool IsIdentity
        {
            get
            {
                for (int i = 0; i < 16; i++)
                {
                    // A cell whose index is a multiple of five must be exactly 1 and every other
                    // cell exactly 0; no tolerance is applied.
                    if (_m[i] != (i % 5 == 0 ? 1 : 0))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>True when any cell is not a number.</summary>
        public bool IsNaN => Array.Exists(_m, double.IsNaN);

        /// <summary>True when the last column is (0, 0, 0, 1).</summary>
        public bool IsAffine => _m[3] == 0 && _m[7] == 0 && _m[11] == 0 && _m[15] == 1;

        public double Determinant
        {
            get
            {
                // Cofactors fills a scratch array that is discarded; only the returned determinant
                // is kept.
                return Cofactors(_m, new double[16]);
            }
        }

        ITransformation<Vector3, double> ITransformation<Vector3, double>.Inverse => Inverse;

        /// <summary>The inverse matrix; throws when the matrix is singular.</summary>
        public MatrixD3 Inverse
        {
            get
            {
                var inv = new double[16];
                // One call yields both the adjugate in inv and the determinant, so the cofactors
                // are not computed twice.
                var det = Cofactors(_m, inv);
                // Only an exact zero or NaN counts as singular; a nearly singular matrix still
                // inverts, giving very large cells.
                if (det == 0 || double.IsNaN(det))
                {
                    throw new InvalidOperationException("The matrix is singular and has no inverse.");
                }
                for (int i = 0; i < 16; i++)
                {
                    // Dividing the adjugate by the determinant gives the inverse.
                    inv[i] /= det;
                }
                return new MatrixD3(inv);
            }
        }

        #endregion

        #region Methods

        public MatrixD3 CloneMatrix() => new MatrixD3(_m);

        public ITransformation<Vector3, double> Clone() => CloneMatrix();

        public void Invert()
        {
            // Inverse is evaluated first, so if it throws on a singular matrix this matrix is left
            // unchanged.
            Array.Copy(Inverse._m, _m, 16);
        }

        /// <summary>This := this · <paramref name="matrix"/> (the matrix acts after this one).</summary>
        public MatrixD3 Append(MatrixD3 matrix)
        {
            // Multiply fills a fresh array, so the product is correct even when matrix is this
            // instance; it is then copied into the readonly array.
            Array.Copy(Multiply(_m, matrix._m), _m, 16);
            return this;
        }

        /// <summary>This := <paramref name="matrix"/> · this (the matrix acts before this one).</summary>
        public MatrixD3 Prepend(MatrixD3 matrix)
        {
            // The operands are swapped relative to Append: the given matrix comes first, so it
            // acts on points before this one.
            Array.Copy(Multiply(matrix._m, _m), _m, 16);
            return this;
        }

        /// <summary>
        /// A null transformation leaves this matrix unchanged and returns it.
        /// </summary>
        public ITransformation<Vector3, double> Append(ITransformation<Vector3, double> transformation) =>
            transformation == null ? this : Append(transformation.ToMatrixD3());

        public ITransformation<Vector3, double> Prepend(ITransformation<Vector3, double> transformation) =>
            transformation == null ? this : Prepend(transformation.ToMatrixD3());

        /// <summary>Appends a translation.</summary>
        public void Translate(Vector3 offset)
        {
            // Same result as Append(Translation(offset)) without building or multiplying a matrix:
            // each row gains its fourth-column value times the offset. For an affine matrix only
            // the last row changes, and with M44 = 1 the offset simply adds to M41..M43.
            _m[0] += _m[3] * offset.X1; _m[1] += _m[3] * offset.X2; _m[2] += _m[3] * offset.X3;
            _m[4] += _m[7] * offset.X1; _m[5] += _m[7] * offset.X2; _m[6] += _m[7] * offset.X3;
            _m[8] += _m[11] * offset.X1; _m[9] += _m[11] * offset.X2; _m[10] += _m[11] * offset.X3;
            _m[12] += _m[15] * offset.X1; _m[13] += _m[15] * offset.X2; _m[14] += _m[15] * offset.X3;
        }

        /// <summary>Appends a rotation about an axis through the origin.</summary>
        public void Rotate(Vector3 axis, double angle) => Append(Rotation(axis, angle));

        /// <summary>Appends a scaling.</summary>
        public void Scale(double x1, double x2, double x3) => Append(Scaling(x1, x2, x3));

        public Vector3 TransformPoint(Vector3 point)
        {
            TransformPoint(ref point);
            return point;
        }

        public void TransformPoint(ref Vector3 point)
        {
            if (!TryTransformPoint(ref point))
            {
                point = Vector3.NaN;
            }
        }

        public bool TryTransformPoint(ref Vector3 point)
        {
            double x = point.X1, y = point.X2, z = point.X3;
            // The weight comes from the fourth column; it is 1 for every affine matrix, so the
            // division below changes nothing there.
            double w = x * _m[3] + y * _m[7] + z * _m[11] + _m[15];
            if (w == 0)
            {
                // Returns before writing, so on failure the caller's point is left untouched.
                return false;
            }
            point = new Vector3(
                (x * _m[0] + y * _m[4] + z * _m[8] + _m[12]) / w,
                (x * _m[1] + y * _m[5] + z * _m[9] + _m[13]) / w,
                (x * _m[2] + y * _m[6] + z * _m[10] + _m[14]) / w);
            return true;
        }

        public void TransformPoints(IList<Vector3> points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                // Replaces the items in place; any point whose weight is zero becomes Vector3.NaN.
                points[i] = TransformPoint(points[i]);
            }
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            TransformVector(ref vector);
            return vector;
        }

        public void TransformVector(ref Vector3 vector)
        {
            double x = vector.X1, y = vector.X2, z = vector.X3;
            // Only the upper-left 3×3 part applies: there is no offset and no division, so under
            // any translation a direction is unchanged.
            vector = new Vector3(
                x * _m[0] + y * _m[4] + z * _m[8],
                x * _m[1] + y * _m[5] + z * _m[9],
                x * _m[2] + y * _m[6] + z * _m[10]);
        }

        public void TransformVectors(IList<Vector3> vectors)
        {
            for (int i = 0; i < vectors.Count; i++)
            {
                // Replaces the items in place through the translation-free mapping above; the
                // count is unchanged.
                vectors[i] = TransformVector(vectors[i]);
            }
        }

        /// <summary>Transforms homogeneous coordinates: v · M.</summary>
        public Vector4 Transform(Vector4 v) => new Vector4(
            v.X1 * _m[0] + v.X2 * _m[4] + v.X3 * _m[8] + v.X4 * _m[12],
            v.X1 * _m[1] + v.X2 * _m[5] + v.X3 * _m[9] + v.X4 * _m[13],
            v.X1 * _m[2] + v.X2 * _m[6] + v.X3 * _m[10] + v.X4 * _m[14],
            v.X1 * _m[3] + v.X2 * _m[7] + v.X3 * _m[11] + v.X4 * _m[15]);

        public bool Equals(MatrixD3 other, double tolerance)
        {
            if (other == null)
            {
                return false;
            }
            // Each cell's absolute difference is checked against tolerance, and the first cell
            // beyond it ends the loop; a null other is never equal.
            for (int i = 0; i < 16; i++)
            {
                if (System.Math.Abs(_m[i] - other._m[i]) > tolerance)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tolerance 0 means exact equality, which matches the hash built from all sixteen cells.
        /// </summary>
        public override bool Equals(object obj) => obj is MatrixD3 other && Equals(other, 0);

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
        /// Sixteen cells in row-major order with invariant-culture formatting.
        /// </summary>
        public override string ToString() => string.Join(" ", Array.ConvertAll(_m, v => v.ToString(System.Globalization.CultureInfo.InvariantCulture)));

        /// <summary>The product a · b (b acts after a).</summary>
        public static MatrixD3 operator *(MatrixD3 a, MatrixD3 b) => new MatrixD3(Multiply(a._m, b._m));

        private static double[] Multiply(double[] a, double[] b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        // Sums row i of a times column j of b, so with row vectors b acts after a.
                        sum += a[i * 4 + k] * b[k * 4 + j];
                    }
                    r[i * 4 + j] = sum;
                }
            }
            return r;
        }

        /// <summary>Writes the adjugate of <paramref name="m"/> to <paramref name="inv"/> and returns the determinant.</summary>
        private static double Cofactors(double[] m, double[] inv)
        {
            // Each cell is a signed 3×3 minor stored transposed; for example, inv[4] is the
            // cofactor of m[1] (row one, column two). So inv is the adjugate and inv / det the
            // inverse. Both arrays need sixteen cells, and inv must not be m itself, since m is
            // still read after cells of inv are written.
            inv[0] = m[5] * m[10] * m[15] - m[5] * m[11] * m[14] - m[9] * m[6] * m[15] + m[9] * m[7] * m[14] + m[13] * m[6] * m[11] - m[13] * m[7] * m[10];
            inv[4] = -m[4] * m[10] * m[15] + m[4] * m[11] * m[14] + m[8] * m[6] * m[15] - m[8] * m[7] * m[14] - m[12] * m[6] * m[11] + m[12] * m[7] * m[10];
            inv[8] = m[4] * m[9] * m[15] - m[4] * m[11] * m[13] - m[8] * m[5] * m[15] + m[8] * m[7] * m[13] + m[12] * m[5] * m[11] - m[12] * m[7] * m[9];
            inv[12] = -m[4] * m[9] * m[14] + m[4] * m[10] * m[13] + m[8] * m[5] * m[14] - m[8] * m[6] * m[13] - m[12] * m[5] * m[10] + m[12] * m[6] * m[9];
            inv[1] = -m[1] * m[10] * m[15] + m[1] * m[11] * m[14] + m[9] * m[2] * m[15] - m[9] * m[3] * m[14] - m[13] * m[2] * m[11] + m[13] * m[3] * m[10];
            inv[5] = m[0] * m[10] * m[15] - m[0] * m[11] * m[14] - m[8] * m[2] * m[15] + m[8] * m[3] * m[14] + m[12] * m[2] * m[11] - m[12] * m[3] * m[10];
            inv[9] = -m[0] * m[9] * m[15] + m[0] * m[11] * m[13] + m[8] * m[1] * m[15] - m[8] * m[3] * m[13] - m[12] * m[1] * m[11] + m[12] * m[3] * m[9];
            inv[13] = m[0] * m[9] * m[14] - m[0] * m[10] * m[13] - m[8] * m[1] * m[14] + m[8] * m[2] * m[13] + m[12] * m[1] * m[10] - m[12] * m[2] * m[9];
            inv[2] = m[1] * m[6] * m[15] - m[1] * m[7] * m[14] - m[5] * m[2] * m[15] + m[5] * m[3] * m[14] + m[13] * m[2] * m[7] - m[13] * m[3] * m[6];
            inv[6] = -m[0] * m[6] * m[15] + m[0] * m[7] * m[14] + m[4] * m[2] * m[15] - m[4] * m[3] * m[14] - m[12] * m[2] * m[7] + m[12] * m[3] * m[6];
            inv[10] = m[0] * m[5] * m[15] - m[0] * m[7] * m[13] - m[4] * m[1] * m[15] + m[4] * m[3] * m[13] + m[12] * m[1] * m[7] - m[12] * m[3] * m[5];
            inv[14] = -m[0] * m[5] * m[14] + m[0] * m[6] * m[13] + m[4] * m[1] * m[14] - m[4] * m[2] * m[13] - m[12] * m[1] * m[6] + m[12] * m[2] * m[5];
            inv[3] = -m[1] * m[6] * m[11] + m[1] * m[7] * m[10] + m[5] * m[2] * m[11] - m[5] * m[3] * m[10] - m[9] * m[2] * m[7] + m[9] * m[3] * m[6];
            inv[7] = m[0] * m[6] * m[11] - m[0] * m[7] * m[10] - m[4] * m[2] * m[11] + m[4] * m[3] * m[10] + m[8] * m[2] * m[7] - m[8] * m[3] * m[6];
            inv[11] = -m[0] * m[5] * m[11] + m[0] * m[7] * m[9] + m[4] * m[1] * m[11] - m[4] * m[3] * m[9] - m[8] * m[1] * m[7] + m[8] * m[3] * m[5];
            inv[15] = m[0] * m[5] * m[10] - m[0] * m[6] * m[9] - m[4] * m[1] * m[10] + m[4] * m[2] * m[9] + m[8] * m[1] * m[6] - m[8] * m[2] * m[5];
            // Laplace expansion along the first row: inv[0], inv[4], inv[8] and inv[12] are the
            // cofactors of m[0]..m[3].
            return m[0] * inv[0] + m[1] * inv[4] + m[2] * inv[8] + m[3] * inv[12];
        }

        #endregion
    }
}
