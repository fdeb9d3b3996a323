namespace LorsaRa.Common
{
    /// <summary>
    /// How the results of several conditions are combined.
    /// </summary>
    public enum LogicalMultaryOperators
    {
        /// <summary>All must hold.</summary>
        And,
        /// <summary>At least one must hold.</summary>
        Or,
    }

    /// <summary>
    /// How a value is compared with a limit. Several names mean the same comparison.
    /// </summary>
    public enum ComparisonOperators
    {
        Equal,
        NotEqual,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual,
        /// <summary>Same as <see cref="GreaterThanOrEqual"/>.</summary>
        NotLess = GreaterThanOrEqual,
        /// <summary>Same as <see cref="GreaterThanOrEqual"/>.</summary>
        GreaterOrEquals = GreaterThanOrEqual,
        /// <summary>Same as <see cref="LessThanOrEqual"/>.</summary>
        NotGreater = LessThanOrEqual,
    }

    /// <summary>
    /// Positions of a point relative to a rectangle.
    /// </summary>
    public enum RelativePositions
    {
        TopLeft,
        Top,
        TopRight,
        MiddleLeft,
        Center,
        MiddleRight,
        BottomLeft,
        Bottom,
        BottomRight,
        /// <summary>Same as <see cref="Top"/>.</summary>
        TopCenter = Top,
        /// <summary>Same as <see cref="Bottom"/>.</summary>
        BottomCenter = Bottom,
        /// <summary>Same as <see cref="MiddleLeft"/>.</summary>
        Left = MiddleLeft,
        /// <summary>Same as <see cref="MiddleRight"/>.</summary>
        Right = MiddleRight,
    }

    /// <summary>
    /// Helpers for <see cref="ComparisonOperators"/>.
    /// </summary>
    public static class ComparisonOperatorsHelper
    {
        /// <summary>
        /// True when <paramref name="value"/> stands to <paramref name="limit"/> as the operator says.
        /// </summary>
        public static bool Compare<T>(this ComparisonOperators comparisonOperator, T value, T limit)
            where T : IComparable<T>
        {
            int c = value.CompareTo(limit);
            switch (comparisonOperator)
            {
                case ComparisonOperators.Equal: return c == 0;
                case ComparisonOperators.NotEqual: return c != 0;
                case ComparisonOperators.LessThan: return c < 0;
                case ComparisonOperators.LessThanOrEqual: return c <= 0;
                case ComparisonOperators.GreaterThan: return c > 0;
                case ComparisonOperators.GreaterThanOrEqual: return c >= 0;
                default: throw new ArgumentOutOfRangeException(nameof(comparisonOperator));
            }
        }
    }
}
