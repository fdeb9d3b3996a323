/*
 * Represents a 2D vector of doubles with the usual algebra: norms, normalization, dot and scalar
 * cross products, angles, exact and tolerance-based equality, and invariant-culture text that
 * round-trips. Arithmetic operators return new values, while Normalize and Negate overwrite the
 * struct itself by assigning to this. Component-wise Min and Max build bounding corners. The
 * indexer maps 0 and 1 to X1 and X2 for code that loops over dimensions.
 */
using System;
using System.Globalization;

namespace LorsaRa.Math.LinearAlgebra
{
    /// <summary>
    /// A point or a direction in the plane.
    /// </summary>
    public partial struct Vector2 : IVector<Vector2, double>, IEquatable<Vector2>
    {
        #region Constants

        public static readonly Vector2 Zero = new Vector2(0, 0);
        public static readonly Vector2 One = new Vector2(1, 1);
        public static readonly Vector2 NaN = new Vector2(double.NaN, double.NaN);
        public static readonly Vector2 E1 = new Vector2(1, 0);
        public static readonly Vector2 E2 = new Vector2(0, 1);
        public static readonly Vector2 E1Negated = new Vector2(-1, 0);
        public static readonly Vector2 E2Negated = new Vector2(0, -1);

        #endregion

        #region Constructors

        public Vector2(double x1, double x2)
        {
            X1 = x1;
            X2 = x2;
        }

        /// <summary>
        /// A vector with both components equal to <paramref name="value"/>.
        /// </summary>
        public Vector2(double value)
            : this(value, value)
        {
        }

        /// <summary>
        /// A vector from a size: width, height.
        /// </summary>
        public Vector2(Size2 size)
            : this(size.Width, size.Height)
        {
        }

        #endregion

        #region Properties

        public double X1 { get; set; }

        public double X2 { get; set; }

        public int Dimension => 2;

        /// <summary>
        /// Only 0 and 1 are valid. Any other index throws ArgumentOutOfRangeException on both get
        /// and set.
        /// </summary>
        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X1;
                    case 1: return X2;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
            set
            {
                switch (index)
                {
                    case 0: X1 = value; break;
                    case 1: X2 = value; break;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
        }

        public double Norm => System.Math.Sqrt(X1 * X1 + X2 * X2);

        /// <summary>
        /// Skips the square root, so it suits comparing lengths: (3, 4) gives 25 where Norm gives
        /// 5.
        /// </summary>
        public double NormSquared => X1 * X1 + X2 * X2;

        /// <summary>The vector scaled to length 1 (zero stays zero).</summary>
        public Vector2 Normalized
        {
            get
            {
                var norm = Norm;
                // A zero vector is returned as it is rather than divided by 0, which would make
                // both components NaN. (3, 4) becomes (0.6, 0.8).
                return norm == 0 ? this : this / norm;
            }
        }

        public Vector2 Negated => new Vector2(-X1, -X2);

        /// <summary>The vector turned by +90°.</summary>
        public Vector2 Perpendicular => new Vector2(-X2, X1);

        public bool IsZero => X1 == 0 && X2 == 0;


        /// <summary>
        /// Ties go to index 0: (-3, 3) gives 0 because |X1| &gt;= |X2| holds.
        /// </summary>
        public int AbsMaxComponentIndex => System.Math.Abs(X1) >= System.Math.Abs(X2) ? 0 : 1;

        #endregion

        #region Methods

        public double DotProduct(Vector2 other) => X1 * other.X1 + X2 * other.X2;

        /// <summary>The z component of the cross product of the two vectors extended by z = 0.</summary>
        public double CrossProduct(Vector2 other) => X1 * other.X2 - X2 * other.X1;

        /// <summary>
        /// Assigns to this, so calling it on a copy, such as a value returned by a property,
        /// changes only that copy.
        /// </summary>
        public void Normalize() => this = Normalized;

        public void Negate() => this = -this;

        /// <summary>True when any component is not a number.</summary>
        public bool IsNaN() => double.IsNaN(X1) || double.IsNaN(X2);

        /// <summary>
        /// Vector2 is a struct, so returning this already hands out an independent copy.
        /// </summary>
        public Vector2 Clone() => this;

        public double Distance(Vector2 other) => (this - other).Norm;

        /// <summary>Angle (radians, 0..π) between this and <paramref name="other"/>.</summary>
        public double Angle(Vector2 other)
        {
            // This is the product of the two lengths. If either vector is zero the angle is
            // undefined, and 0 is returned.
            var n = Norm * other.Norm;
            if (n == 0)
            {
                return 0;
            }
            // Rounding can push the cosine just past ±1, where Acos returns NaN, so it is clamped
            // first. (1, 0) and (0, 2) give dot 0 and n 2, hence π/2.
            return System.Math.Acos(System.Math.Max(-1, System.Math.Min(1, DotProduct(other) / n)));
        }

        /// <summary>
        /// Absolute per-component test, inclusive at the bound. With tolerance 0.1, (1, 1) equals
        /// (1.05, 0.95) but not (1.2, 1).
        /// </summary>
        public bool Equals(Vector2 other, double tolerance) =>
            System.Math.Abs(X1 - other.X1) <= tolerance && System.Math.Abs(X2 - other.X2) <= tolerance;

        public bool Equals(Vector2 other) => X1 == other.X1 && X2 == other.X2;

        public override bool Equals(object obj) => obj is Vector2 other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(X1, X2);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} {1}", X1, X2);

        /// <summary>
        /// Works per component, so the result may match neither input: Min((1, 5), (3, 2)) is (1,
        /// 2).
        /// </summary>
        public static Vector2 Min(Vector2 a, Vector2 b) => new Vector2(System.Math.Min(a.X1, b.X1), System.Math.Min(a.X2, b.X2));

        public static Vector2 Max(Vector2 a, Vector2 b) => new Vector2(System.Math.Max(a.X1, b.X1), System.Math.Max(a.X2, b.X2));

        public static Vector2 Parse(string text)
        {
            // The comma is a separator, so a decimal comma splits a number: "1,5;2" yields parts
            // 1, 5 and 2 and parses as (1, 5). Empty entries are dropped, so repeated separators
            // are harmless.
            var parts = text.Split(new[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Extra parts are ignored. Fewer than two parts throws IndexOutOfRangeException, and a
            // part that is not a number throws FormatException from double.Parse.
            return new Vector2(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        #endregion

        #region Operators

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X1 + b.X1, a.X2 + b.X2);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X1 - b.X1, a.X2 - b.X2);

        public static Vector2 operator -(Vector2 a) => new Vector2(-a.X1, -a.X2);

        public static Vector2 operator *(Vector2 a, double k) => new Vector2(a.X1 * k, a.X2 * k);

        public static Vector2 operator *(double k, Vector2 a) => new Vector2(a.X1 * k, a.X2 * k);

        /// <summary>Component-wise product.</summary>
        public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.X1 * b.X1, a.X2 * b.X2);

        /// <summary>
        /// Division by zero is not checked and follows double rules, giving infinities or NaN.
        /// </summary>
        public static Vector2 operator /(Vector2 a, double k) => new Vector2(a.X1 / k, a.X2 / k);

        public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);

        public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);

        #endregion
    }
}
