/*
 * Pairs a width and a height as a mutable value type with exact component-wise equality, scaling
 * by a number and component-wise addition and subtraction. Implicit conversions run both ways with
 * Vector2, so either can stand where the other is expected, and a bare number converts to a square
 * size.
 */
using System;
using System.Globalization;

namespace LorsaRa.Math.LinearAlgebra
{
    /// <summary>
    /// A width and a height.
    /// </summary>
    public partial struct Size2 : IEquatable<Size2>
    {
        public static readonly Size2 Zero = new Size2(0, 0);

        public Size2(double width, double height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>A square size.</summary>
        public Size2(double size)
            : this(size, size)
        {
        }

        /// <summary>The size of the components of a vector.</summary>
        public Size2(Vector2 vector)
            : this(vector.X1, vector.X2)
        {
        }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// Both components must be exactly zero, so (0, 5) is not zero even though its Area is 0.
        /// </summary>
        public bool IsZero => Width == 0 && Height == 0;

        /// <summary>
        /// The product is positive when both sides are negative: (−2, −3) has Area 6 while HasArea
        /// reports false.
        /// </summary>
        public double Area => Width * Height;

        /// <summary>True when both width and height are positive.</summary>
        public bool HasArea => Width > 0 && Height > 0;

        public Vector2 ToVector2() => new Vector2(Width, Height);

        /// <summary>
        /// Exact comparison with no tolerance; == and != use it, and GetHashCode combines the same
        /// two values.
        /// </summary>
        public bool Equals(Size2 other) => Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is Size2 other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Width, Height);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} {1}", Width, Height);

        public static Size2 Parse(string text)
        {
            // Reads the text as a Vector2 and takes X1 as the width and X2 as the height; the
            // accepted format and the behavior on bad input are those of Vector2.Parse.
            var v = Vector2.Parse(text);
            return new Size2(v.X1, v.X2);
        }

        public static Size2 operator *(Size2 size, double k) => new Size2(size.Width * k, size.Height * k);

        public static Size2 operator *(double k, Size2 size) => new Size2(size.Width * k, size.Height * k);

        /// <summary>
        /// Dividing by zero follows floating-point rules, giving infinities or NaN instead of an
        /// exception.
        /// </summary>
        public static Size2 operator /(Size2 size, double k) => new Size2(size.Width / k, size.Height / k);

        public static Size2 operator +(Size2 a, Size2 b) => new Size2(a.Width + b.Width, a.Height + b.Height);

        public static Size2 operator -(Size2 a, Size2 b) => new Size2(a.Width - b.Width, a.Height - b.Height);

        public static bool operator ==(Size2 a, Size2 b) => a.Equals(b);

        public static bool operator !=(Size2 a, Size2 b) => !a.Equals(b);

        /// <summary>A square size.</summary>
        public static implicit operator Size2(double size) => new Size2(size);

        /// <summary>
        /// Width becomes X1 and height X2; the conversion below maps them back the same way.
        /// </summary>
        public static implicit operator Vector2(Size2 size) => new Vector2(size.Width, size.Height);

        public static implicit operator Size2(Vector2 vector) => new Size2(vector.X1, vector.X2);
    }
}
