/*
 * Holds a three-component size of doubles with exact component equality, scalar scaling and
 * component-wise sum and difference. It converts both ways to Vector3 without loss, and it reuses
 * Vector3 for the largest-component lookup and for parsing. Text written by ToString therefore
 * reads back through Vector3.Parse.
 */
using System;
using System.Globalization;

namespace LorsaRa.Math.LinearAlgebra
{
    /// <summary>
    /// A width (X1), a height (X2) and a depth (X3).
    /// </summary>
    public partial struct Size3 : IEquatable<Size3>
    {
        public static readonly Size3 Zero = new Size3(0, 0, 0);

        public Size3(double width, double height, double depth)
        {
            Width = width;
            Height = height;
            Depth = depth;
        }

        /// <summary>A cube size.</summary>
        public Size3(double size)
            : this(size, size, size)
        {
        }

        /// <summary>The size of the components of a vector.</summary>
        public Size3(Vector3 vector)
            : this(vector.X1, vector.X2, vector.X3)
        {
        }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Depth { get; set; }

        public bool IsZero => Width == 0 && Height == 0 && Depth == 0;

        /// <summary>
        /// Components are not checked, so one negative component gives a negative volume: (2, -1,
        /// 3) gives -6.
        /// </summary>
        public double Volume => Width * Height * Depth;

        /// <summary>Index (0 width, 1 height, 2 depth) of the component with the largest absolute value.</summary>
        public int AbsMaxComponentIndex => ToVector3().AbsMaxComponentIndex;

        public Vector3 ToVector3() => new Vector3(Width, Height, Depth);

        public bool Equals(Size3 other) => Width == other.Width && Height == other.Height && Depth == other.Depth;

        public override bool Equals(object obj) => obj is Size3 other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Width, Height, Depth);

        /// <summary>
        /// Uses the invariant culture and single spaces, e.g. "1.5 2 3", so the text parses back
        /// the same whatever the machine's culture.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", Width, Height, Depth);

        /// <summary>
        /// Splits on spaces, semicolons or commas through Vector3.Parse. Fewer than three numbers
        /// makes the array access there throw IndexOutOfRangeException.
        /// </summary>
        public static Size3 Parse(string text)
        {
            var v = Vector3.Parse(text);
            return new Size3(v.X1, v.X2, v.X3);
        }

        public static Size3 operator *(Size3 size, double k) => new Size3(size.Width * k, size.Height * k, size.Depth * k);

        public static Size3 operator *(double k, Size3 size) => new Size3(size.Width * k, size.Height * k, size.Depth * k);

        /// <summary>
        /// Division by zero follows double rules: (2, 0, -1) / 0 gives (+∞, NaN, -∞).
        /// </summary>
        public static Size3 operator /(Size3 size, double k) => new Size3(size.Width / k, size.Height / k, size.Depth / k);

        public static Size3 operator +(Size3 a, Size3 b) => new Size3(a.Width + b.Width, a.Height + b.Height, a.Depth + b.Depth);

        public static Size3 operator -(Size3 a, Size3 b) => new Size3(a.Width - b.Width, a.Height - b.Height, a.Depth - b.Depth);

        public static bool operator ==(Size3 a, Size3 b) => a.Equals(b);

        public static bool operator !=(Size3 a, Size3 b) => !a.Equals(b);

        public static implicit operator Vector3(Size3 size) => new Vector3(size.Width, size.Height, size.Depth);

        /// <summary>
        /// Copies the three components unchanged, so converting a Vector3 to a Size3 and back gives
        /// equal components.
        /// </summary>
        public static implicit operator Size3(Vector3 vector) => new Size3(vector.X1, vector.X2, vector.X3);
    }
}
