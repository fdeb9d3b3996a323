/*
 * Represents a 3D vector of doubles with the same algebra as Vector2, plus a right-handed cross
 * product, in-place helpers and component queries. Value-returning members and operators build new
 * vectors, while Normalize, Negate, Product, Abs and Swap overwrite the struct through this. Exact
 * equality backs == and hashing, and VectorEqual and the tolerance overload of Equals give
 * approximate per-component comparison. ToString and Parse share an invariant-culture,
 * space-separated format. X12 and the constructors taking a Vector2 or a Size3 copy components
 * between the types.
 */
using System;
using System.Globalization;

namespace LorsaRa.Math.LinearAlgebra
{
    /// <summary>
    /// A point or a direction in 3D space.
    /// </summary>
    public partial struct Vector3 : IVector<Vector3, double>, IEquatable<Vector3>
    {
        #region Constants

        public static readonly Vector3 Zero = new Vector3(0, 0, 0);
        public static readonly Vector3 One = new Vector3(1, 1, 1);
        public static readonly Vector3 NaN = new Vector3(double.NaN, double.NaN, double.NaN);
        public static readonly Vector3 E1 = new Vector3(1, 0, 0);
        public static readonly Vector3 E2 = new Vector3(0, 1, 0);
        public static readonly Vector3 E3 = new Vector3(0, 0, 1);
        public static readonly Vector3 E1Negated = new Vector3(-1, 0, 0);
        public static readonly Vector3 E2Negated = new Vector3(0, -1, 0);
        public static readonly Vector3 E3Negated = new Vector3(0, 0, -1);
        /// <summary>
        /// Aliases of E1 to E3 under axis names, with the same values.
        /// </summary>
        public static readonly Vector3 UnitX = E1;
        public static readonly Vector3 UnitY = E2;
        public static readonly Vector3 UnitZ = E3;

        /// <summary>Default per-component tolerance of <see cref="VectorEqual"/>.</summary>
        public const double Tolerance = 1e-9;

        #endregion

        #region Constructors

        public Vector3(double x1, double x2, double x3)
        {
            X1 = x1;
            X2 = x2;
            X3 = x3;
        }

        /// <summary>
        /// A vector with all three components equal to <paramref name="value"/>.
        /// </summary>
        public Vector3(double value)
            : this(value, value, value)
        {
        }

        /// <summary>
        /// A 3D vector from a 2D one and the third component.
        /// </summary>
        public Vector3(Vector2 vector, double x3)
            : this(vector.X1, vector.X2, x3)
        {
        }

        /// <summary>
        /// A vector from a size: width, height, depth.
        /// </summary>
        public Vector3(Size3 size)
            : this(size.Width, size.Height, size.Depth)
        {
        }

        #endregion

        #region Properties

        public double X1 { get; set; }

        public double X2 { get; set; }

        public double X3 { get; set; }

        public int Dimension => 3;

        /// <summary>
        /// Indices 0, 1 and 2 map to X1, X2 and X3. Anything else throws
        /// ArgumentOutOfRangeException.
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
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
        }

        public double Norm => System.Math.Sqrt(X1 * X1 + X2 * X2 + X3 * X3);

        /// <summary>
        /// Skips the square root: (1, 2, 2) gives 9 where Norm gives 3.
        /// </summary>
        public double NormSquared => X1 * X1 + X2 * X2 + X3 * X3;

        /// <summary>The vector scaled to length 1 (zero stays zero).</summary>
        public Vector3 Normalized
        {
            get
            {
                var norm = Norm;
                // A zero vector is returned unchanged instead of being divided by 0 into NaN
                // components.
                return norm == 0 ? this : this / norm;
            }
        }

        public Vector3 Negated => new Vector3(-X1, -X2, -X3);

        public bool IsZero => X1 == 0 && X2 == 0 && X3 == 0;


        /// <summary>Index of the component with the largest absolute value.</summary>
        public int AbsMaxComponentIndex
        {
            get
            {
                // Absolute values are compared here, unlike MaxComponent and MinComponent, which
                // keep signs. For (-5, 1, 2) this gives index 0, while MaxComponent gives 2 and
                // MinComponent gives -5.
                double a1 = System.Math.Abs(X1), a2 = System.Math.Abs(X2), a3 = System.Math.Abs(X3);
                // Ties favour the lower index: (2, -2, 1) gives 0, and (1, 3, -3) gives 1.
                return a1 >= a2 ? (a1 >= a3 ? 0 : 2) : (a2 >= a3 ? 1 : 2);
            }
        }

        /// <summary>The largest component.</summary>
        public double MaxComponent => System.Math.Max(X1, System.Math.Max(X2, X3));

        /// <summary>The smallest component.</summary>
        public double MinComponent => System.Math.Min(X1, System.Math.Min(X2, X3));

        /// <summary>Index of the component with the smallest absolute value.</summary>
        public int AbsMinComponentIndex
        {
            get
            {
                double a1 = System.Math.Abs(X1), a2 = System.Math.Abs(X2), a3 = System.Math.Abs(X3);
                // Mirrors AbsMaxComponentIndex with <=, so ties again favour the lower index: (1,
                // -1, 3) gives 0.
                return a1 <= a2 ? (a1 <= a3 ? 0 : 2) : (a2 <= a3 ? 1 : 2);
            }
        }

        /// <summary>The first two components.</summary>
        public Vector2 X12 => new Vector2(X1, X2);

        #endregion

        #region Methods

        public double DotProduct(Vector3 other) => X1 * other.X1 + X2 * other.X2 + X3 * other.X3;

        /// <summary>
        /// Right-handed: E1 × E2 gives E3, and E2 × E1 gives E3Negated. Parallel vectors give zero.
        /// </summary>
        public Vector3 CrossProduct(Vector3 other) => new Vector3(
            X2 * other.X3 - X3 * other.X2,
            X3 * other.X1 - X1 * other.X3,
            X1 * other.X2 - X2 * other.X1);

        /// <summary>
        /// Replaces this with Normalized, so a zero vector stays zero. On a copy, such as a
        /// property's result, only the copy changes.
        /// </summary>
        public void Normalize() => this = Normalized;

        /// <summary>Turns the vector to the opposite direction.</summary>
        public void Negate() => this = -this;

        /// <summary>Multiplies every component by <paramref name="factor"/>.</summary>
        public void Product(double factor) => this = new Vector3(X1 * factor, X2 * factor, X3 * factor);

        /// <summary>Replaces each component by its absolute value.</summary>
        public void Abs() => this = new Vector3(System.Math.Abs(X1), System.Math.Abs(X2), System.Math.Abs(X3));

        /// <summary>Exchanges the values of this and <paramref name="other"/>.</summary>
        public void Swap(ref Vector3 other) => (this, other) = (other, this);

        /// <summary>True when any component is not a number.</summary>
        public bool IsNaN() => double.IsNaN(X1) || double.IsNaN(X2) || double.IsNaN(X3);

        /// <summary>Equality within <see cref="Tolerance"/> per component.</summary>
        public bool VectorEqual(Vector3 other) => Equals(other, Tolerance);

        /// <summary>
        /// Vector3 is a struct, so returning this already yields an independent copy.
        /// </summary>
        public Vector3 Clone() => this;

        /// <summary>Distance to <paramref name="other"/>.</summary>
        public double Distance(Vector3 other) => (this - other).Norm;

        /// <summary>
        /// Skips the square root. Squaring keeps the order of non-negative distances, so it suits
        /// nearest-point searches.
        /// </summary>
        public double DistanceSquared(Vector3 other) => (this - other).NormSquared;

        /// <summary>Angle (radians, 0..π) between this and <paramref name="other"/>.</summary>
        public double Angle(Vector3 other)
        {
            // A zero product means one vector is zero, and 0 is returned instead of dividing by
            // it.
            var n = Norm * other.Norm;
            if (n == 0)
            {
                return 0;
            }
            // The cosine is clamped because rounding can push it past ±1, where Acos gives NaN.
            // For (1, 0, 0) and (1, 1, 0): dot 1, n √2, cosine ≈ 0.7071, giving π/4.
            return System.Math.Acos(System.Math.Max(-1, System.Math.Min(1, DotProduct(other) / n)));
        }

        /// <summary>True when every component differs by at most <paramref name="tolerance"/>.</summary>
        public bool Equals(Vector3 other, double tolerance) =>
            System.Math.Abs(X1 - other.X1) <= tolerance && System.Math.Abs(X2 - other.X2) <= tolerance && System.Math.Abs(X3 - other.X3) <= tolerance;

        /// <summary>
        /// Exact comparison, used by == and !=. Here 0.1 + 0.2 and 0.3 differ, so computed values
        /// need the tolerance overload. That overload is absolute: near 1e8, adjacent doubles are
        /// about 1.5e-8 apart, so Tolerance there admits only exact matches.
        /// </summary>
        public bool Equals(Vector3 other) => X1 == other.X1 && X2 == other.X2 && X3 == other.X3;

        public override bool Equals(object obj) => obj is Vector3 other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(X1, X2, X3);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", X1, X2, X3);

        /// <summary>
        /// Works per component, so Min and Max of two corners give the box that spans both, e.g.
        /// Min((1, 5, 0), (3, 2, 4)) is (1, 2, 0).
        /// </summary>
        public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(System.Math.Min(a.X1, b.X1), System.Math.Min(a.X2, b.X2), System.Math.Min(a.X3, b.X3));

        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(System.Math.Max(a.X1, b.X1), System.Math.Max(a.X2, b.X2), System.Math.Max(a.X3, b.X3));

        /// <summary>Parses the text of <see cref="ToString"/>.</summary>
        public static Vector3 Parse(string text)
        {
            // Spaces, semicolons and commas all separate, and empty entries are dropped, so "1, 2,
            // 3" and "1;2;3" both parse. A decimal comma would split a number.
            var parts = text.Split(new[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Extra parts are ignored. Fewer than three throws IndexOutOfRangeException, and a
            // part that is not a number throws FormatException.
            return new Vector3(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture), double.Parse(parts[2], CultureInfo.InvariantCulture));
        }

        #endregion

        #region Operators

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X1 + b.X1, a.X2 + b.X2, a.X3 + b.X3);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X1 - b.X1, a.X2 - b.X2, a.X3 - b.X3);

        public static Vector3 operator -(Vector3 a) => new Vector3(-a.X1, -a.X2, -a.X3);

        public static Vector3 operator *(Vector3 a, double k) => new Vector3(a.X1 * k, a.X2 * k, a.X3 * k);

        /// <summary>
        /// Scalar on either side gives the same result, so 2 * v equals v * 2.
        /// </summary>
        public static Vector3 operator *(double k, Vector3 a) => new Vector3(a.X1 * k, a.X2 * k, a.X3 * k);

        /// <summary>Component-wise product.</summary>
        public static Vector3 operator *(Vector3 a, Vector3 b) => new Vector3(a.X1 * b.X1, a.X2 * b.X2, a.X3 * b.X3);

        /// <summary>
        /// Division by zero is not checked and follows double rules, giving infinities or NaN.
        /// </summary>
        public static Vector3 operator /(Vector3 a, double k) => new Vector3(a.X1 / k, a.X2 / k, a.X3 / k);

        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);

        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);

        #endregion
    }
}
