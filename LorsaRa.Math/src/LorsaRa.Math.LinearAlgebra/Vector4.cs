/*
 * Holds four doubles, chiefly as homogeneous coordinates that ToVector3 turns back into a 3D point
 * or direction. An X4 of 0 or 1 copies X1 to X3 as they are, and any other X4 divides them, e.g.
 * (2, 4, 6, 2) gives (1, 2, 3). It offers only the basics: indexer, dot product and norm,
 * normalization, exact equality, invariant-culture text, sum, difference and scaling by a scalar
 * on the right.
 */
using System;
using System.Globalization;

namespace LorsaRa.Math.LinearAlgebra
{
    /// <summary>
    /// A 4-component vector (homogeneous coordinates).
    /// </summary>
    public partial struct Vector4 : IVector<Vector4, double>, IEquatable<Vector4>
    {
        public Vector4(double x1, double x2, double x3, double x4)
        {
            X1 = x1;
            X2 = x2;
            X3 = x3;
            X4 = x4;
        }

        /// <summary>A vector from a 3D one and the fourth component.</summary>
        public Vector4(Vector3 vector, double x4)
            : this(vector.X1, vector.X2, vector.X3, x4)
        {
        }

        public double X1 { get; set; }

        public double X2 { get; set; }

        public double X3 { get; set; }

        public double X4 { get; set; }

        public int Dimension => 4;

        /// <summary>
        /// Indices 0 to 3 map to X1 to X4. Anything else throws ArgumentOutOfRangeException.
        /// </summary>
        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X1;
                    case 1: return X2;
                    case 2: return X3;
                    case 3: return X4;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
            set
            {
                switch (index)
                {
                    case 0: X1 = value; break;
                    case 1: X2 = value; break;
                    case 2: X3 = value; break;
                    case 3: X4 = value; break;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
        }

        /// <summary>
        /// Dot product with itself, so (1, 2, 2, 4) gives √25 = 5.
        /// </summary>
        public double Norm => System.Math.Sqrt(DotProduct(this));

        public bool IsZero => X1 == 0 && X2 == 0 && X3 == 0 && X4 == 0;

        public Vector4 Normalized
        {
            get
            {
                var norm = Norm;
                // Divides each component directly. A zero vector is returned unchanged rather than
                // turned into NaN.
                return norm == 0 ? this : new Vector4(X1 / norm, X2 / norm, X3 / norm, X4 / norm);
            }
        }

        /// <summary>The 3D point of homogeneous coordinates (divided by X4 when it isn't 0).</summary>
        public Vector3 ToVector3() => X4 == 0 || X4 == 1 ? new Vector3(X1, X2, X3) : new Vector3(X1 / X4, X2 / X4, X3 / X4);

        public double DotProduct(Vector4 other) => X1 * other.X1 + X2 * other.X2 + X3 * other.X3 + X4 * other.X4;

        /// <summary>
        /// Exact comparison of all four components, used by == and !=.
        /// </summary>
        public bool Equals(Vector4 other) => X1 == other.X1 && X2 == other.X2 && X3 == other.X3 && X4 == other.X4;

        public override bool Equals(object obj) => obj is Vector4 other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(X1, X2, X3, X4);

        /// <summary>
        /// Invariant culture with single spaces, the format Parse reads back.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", X1, X2, X3, X4);

        public static Vector4 Parse(string text)
        {
            // Same separators as Vector3.Parse. Fewer than four numbers throws
            // IndexOutOfRangeException.
            var p = text.Split(new[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return new Vector4(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture), double.Parse(p[2], CultureInfo.InvariantCulture), double.Parse(p[3], CultureInfo.InvariantCulture));
        }

        public static Vector4 operator +(Vector4 a, Vector4 b) => new Vector4(a.X1 + b.X1, a.X2 + b.X2, a.X3 + b.X3, a.X4 + b.X4);

        public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.X1 - b.X1, a.X2 - b.X2, a.X3 - b.X3, a.X4 - b.X4);

        public static Vector4 operator *(Vector4 a, double k) => new Vector4(a.X1 * k, a.X2 * k, a.X3 * k, a.X4 * k);

        public static bool operator ==(Vector4 a, Vector4 b) => a.Equals(b);

        public static bool operator !=(Vector4 a, Vector4 b) => !a.Equals(b);
    }
}
