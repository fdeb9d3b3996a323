namespace LorsaRa.Common
{
    /// <summary>
    /// Argument checks that throw the matching <see cref="ArgumentException"/>.
    /// </summary>
    public static class ValidationHelper
    {
        /// <summary>Throws <see cref="ArgumentNullException"/> when <paramref name="value"/> is null.</summary>
        public static void ValidateNonNullArgument(this object value, [System.Runtime.CompilerServices.CallerArgumentExpression(nameof(value))] string name = null)
        {
            if (value is null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>Throws when the string is null or empty.</summary>
        public static void ValidateNonNullOrEmptyArgument(this string value, [System.Runtime.CompilerServices.CallerArgumentExpression(nameof(value))] string name = null)
        {
            if (value is null)
            {
                throw new ArgumentNullException(name);
            }
            if (value.Length == 0)
            {
                throw new ArgumentException("The value must not be empty.", name);
            }
        }

        /// <summary>Throws when the collection is null or empty.</summary>
        public static void ValidateNonNullOrEmptyArgument<T>(this IEnumerable<T> value, string name)
        {
            if (value is null)
            {
                throw new ArgumentNullException(name);
            }
            if (!value.Any())
            {
                throw new ArgumentException("The collection must not be empty.", name);
            }
        }

        /// <summary>
        /// Throws when <paramref name="value"/> does not stand to <paramref name="limit"/> as
        /// <paramref name="comparisonOperator"/> says.
        /// </summary>
        public static void ValidateArgument<T>(this T value, T limit, ComparisonOperators comparisonOperator, string name)
            where T : IComparable<T>
        {
            if (!comparisonOperator.Compare(value, limit))
            {
                throw new ArgumentOutOfRangeException(name, value, $"The value must be {comparisonOperator} {limit}.");
            }
        }

        /// <summary>
        /// Throws when <paramref name="value"/> is not of type <typeparamref name="T"/>; null passes
        /// only when <paramref name="allowNull"/> is set.
        /// </summary>
        public static void ValidateArgument<T>(this object value, string name, bool allowNull = false)
        {
            if (value is null)
            {
                if (!allowNull)
                {
                    throw new ArgumentNullException(name);
                }
                return;
            }
            if (!(value is T))
            {
                throw new ArgumentException($"The value must be of type {typeof(T)}, not {value.GetType()}.", name);
            }
        }

        /// <summary>Throws when <paramref name="value"/> differs from <paramref name="expected"/>.</summary>
        public static void ValidateArgument<T>(T value, T expected)
        {
            if (!EqualityComparer<T>.Default.Equals(value, expected))
            {
                throw new ArgumentException($"The value {value} was expected to be {expected}.");
            }
        }

        /// <summary>Throws when <paramref name="condition"/> is false.</summary>
        public static void ValidateArgument(bool condition, string name, string message = null)
        {
            if (!condition)
            {
                throw new ArgumentException(message ?? "The argument is not valid.", name);
            }
        }
    }
}
