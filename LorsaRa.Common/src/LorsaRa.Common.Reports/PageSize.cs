/*
 * Describes page geometry in device independent pixels: PageSize and Margin are immutable value
 * types whose equality compares their doubles exactly, and PageSizeWithName attaches a display
 * name to a PageSize. Millimetre values are converted through PixelsPerMillimetre, so 210 × 297 mm
 * becomes about 793.7 × 1122.5 pixels. PageSizeWithName is the only type that checks sizes. Its
 * constructor rejects a side that is NaN, not above zero, or over one metre, and its EnsureMargin
 * scales margins down so they fit a page. Named sizes come from a fixed set of PageMediaSizeName
 * values, and the name and size lookups must agree on which values are known.
 */
using System;
using System.Globalization;

namespace LorsaRa.Common.Reports
{
    /// <summary>
    /// The size of a page in device independent pixels (1/96 inch).
    /// </summary>
    public struct PageSize : IEquatable<PageSize>
    {
        /// <summary>
        /// Pixels per millimetre.
        /// </summary>
        public const double PixelsPerMillimetre = 96.0 / 25.4;

        /// <summary>
        /// No checks happen here: any double is accepted, including zero, negative values and NaN.
        /// </summary>
        public PageSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// ISO A4, portrait.
        /// </summary>
        public static PageSize Default => FromMillimetres(210, 297);

        public double Width { get; }

        public double Height { get; }

        /// <summary>
        /// Each side is multiplied by 96 / 25.4; for example, A5's 148 mm becomes about 559.4
        /// pixels.
        /// </summary>
        public static PageSize FromMillimetres(double width, double height)
        {
            return new PageSize(width * PixelsPerMillimetre, height * PixelsPerMillimetre);
        }

        /// <summary>
        /// The doubles are compared exactly, so sizes that differ only through rounding in
        /// different arithmetic are unequal, and a size holding NaN is not equal even to itself.
        /// </summary>
        public bool Equals(PageSize other)
        {
            return Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is PageSize other && Equals(other);
        }

        public override int GetHashCode()
        {
            // The hash combines the same two fields that Equals compares, so equal sizes always
            // hash alike.
            return HashCode.Combine(Width, Height);
        }

        public static bool operator ==(PageSize a, PageSize b) => a.Equals(b);

        public static bool operator !=(PageSize a, PageSize b) => !a.Equals(b);

        public override string ToString()
        {
            // The text has at most one decimal and uses the invariant culture whatever the user's
            // locale, for example 793.7 x 1122.5 for A4.
            return string.Format(CultureInfo.InvariantCulture, "{0:0.#} x {1:0.#}", Width, Height);
        }
    }

    /// <summary>
    /// Page margins in device independent pixels (1/96 inch).
    /// </summary>
    public struct Margin : IEquatable<Margin>
    {
        public Margin(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// 20 mm on each side.
        /// </summary>
        public static Margin Default
        {
            get
            {
                // 20 mm is about 75.59 pixels, which ToString shows as 75.6.
                double size = 20 * PageSize.PixelsPerMillimetre;
                return new Margin(size, size, size, size);
            }
        }

        public double Left { get; }

        public double Top { get; }

        public double Right { get; }

        public double Bottom { get; }

        /// <summary>
        /// Every side multiplied by <paramref name="factor"/>.
        /// </summary>
        public Margin Multiple(double factor)
        {
            // All four sides are scaled alike; a factor of 0.5 turns a 75.6-pixel side into 37.8,
            // and a negative factor gives negative sides.
            return new Margin(Left * factor, Top * factor, Right * factor, Bottom * factor);
        }

        public bool Equals(Margin other)
        {
            return Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
        }

        public override bool Equals(object obj)
        {
            return obj is Margin other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Left, Top, Right, Bottom);
        }

        public static bool operator ==(Margin a, Margin b) => a.Equals(b);

        public static bool operator !=(Margin a, Margin b) => !a.Equals(b);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.#}, {1:0.#}, {2:0.#}, {3:0.#}", Left, Top, Right, Bottom);
        }
    }

    /// <summary>
    /// A page size offered by name.
    /// </summary>
    public class PageSizeWithName : IEquatable<PageSize>
    {
        /// <summary>
        /// The largest page side accepted, one metre.
        /// </summary>
        public const double MaximumSizeComponent = 1000 * PageSize.PixelsPerMillimetre;

        /// <summary>
        /// Both sides are checked before anything is stored, so an instance never holds an unusable
        /// size; the reported parameter name is size for either side.
        /// </summary>
        public PageSizeWithName(string name, PageSize size)
        {
            ValidateSizeComponent(size.Width, nameof(size));
            ValidateSizeComponent(size.Height, nameof(size));
            Name = name;
            Size = size;
        }

        /// <summary>
        /// Only the five media names that GetSize knows are accepted; any other value makes GetSize
        /// throw before the object exists.
        /// </summary>
        public PageSizeWithName(PageMediaSizeName mediaSizeName)
            : this(GetName(mediaSizeName), GetSize(mediaSizeName))
        {
        }

        public string Name { get; }

        public PageSize Size { get; }

        public bool Equals(PageSize other)
        {
            // Only the size is compared, so A4 under any name equals a PageSize of the same pixel
            // dimensions.
            return Size.Equals(other);
        }

        public override bool Equals(object obj)
        {
            // Against another PageSizeWithName, both size and name must match; against a bare
            // PageSize, only the size counts.
            return obj is PageSizeWithName other ? Size.Equals(other.Size) && Name == other.Name : obj is PageSize size && Equals(size);
        }

        public override int GetHashCode()
        {
            // Hashing the size alone keeps equal objects hashing alike, both in the name-and-size
            // comparison and in the comparison with a bare PageSize.
            return Size.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Throws unless <paramref name="value"/> is a usable page side: above zero and at most
        /// <see cref="MaximumSizeComponent"/>.
        /// </summary>
        public static void ValidateSizeComponent(double value, string name)
        {
            // NaN is tested explicitly because every comparison with NaN is false, so it would
            // pass the other two tests; positive infinity fails the upper bound. One metre is
            // about 3779.5 pixels.
            if (double.IsNaN(value) || value <= 0 || value > MaximumSizeComponent)
            {
                // A null parameter name is reported as value.
                throw new ArgumentOutOfRangeException(name ?? nameof(value), value, "A page side must be above zero and at most one metre.");
            }
        }

        /// <summary>
        /// The margin made to fit the page: no side is negative and the margins leave at least a
        /// tenth of the page's width and height.
        /// </summary>
        public static Margin EnsureMargin(Margin margin, PageSize pageSize)
        {
            // Negative sides are clamped to zero before summing, so they cannot offset a large
            // opposite side.
            double left = System.Math.Max(0, margin.Left);
            double right = System.Math.Max(0, margin.Right);
            double top = System.Math.Max(0, margin.Top);
            double bottom = System.Math.Max(0, margin.Bottom);
            double maxHorizontal = pageSize.Width * 0.9;
            // Example: a page 100 pixels wide with margins of 60 left and 60 right allows 90 in
            // total; the factor 90 / 120 = 0.75 makes both sides 45, which keeps their ratio. The
            // second test keeps a zero sum out of the division.
            if (left + right > maxHorizontal && left + right > 0)
            {
                double factor = maxHorizontal / (left + right);
                left *= factor;
                right *= factor;
            }
            // Top and bottom are scaled the same way, independently of the horizontal pair.
            double maxVertical = pageSize.Height * 0.9;
            if (top + bottom > maxVertical && top + bottom > 0)
            {
                double factor = maxVertical / (top + bottom);
                top *= factor;
                bottom *= factor;
            }
            return new Margin(left, top, right, bottom);
        }

        private static string GetName(PageMediaSizeName mediaSizeName)
        {
            switch (mediaSizeName)
            {
                case PageMediaSizeName.ISOA3: return "A3";
                case PageMediaSizeName.ISOA4: return "A4";
                case PageMediaSizeName.ISOA5: return "A5";
                case PageMediaSizeName.NorthAmericaLetter: return "Letter";
                case PageMediaSizeName.NorthAmericaLegal: return "Legal";
                // For other values GetName returns the enum name rather than throwing; GetSize is
                // the lookup that throws.
                default: return mediaSizeName.ToString();
            }
        }

        private static PageSize GetSize(PageMediaSizeName mediaSizeName)
        {
            switch (mediaSizeName)
            {
                case PageMediaSizeName.ISOA3: return PageSize.FromMillimetres(297, 420);
                case PageMediaSizeName.ISOA4: return PageSize.FromMillimetres(210, 297);
                case PageMediaSizeName.ISOA5: return PageSize.FromMillimetres(148, 210);
                // The North American sizes are given in inches times 96, so Letter is 816 × 1056
                // pixels and Legal is 816 × 1344.
                case PageMediaSizeName.NorthAmericaLetter: return new PageSize(8.5 * 96, 11 * 96);
                case PageMediaSizeName.NorthAmericaLegal: return new PageSize(8.5 * 96, 14 * 96);
                default: throw new ArgumentOutOfRangeException(nameof(mediaSizeName));
            }
        }
    }
}
