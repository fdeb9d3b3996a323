namespace LorsaRa.Common
{
    /// <summary>
    /// Compares two values for equality.
    /// </summary>
    public delegate bool EqualityComparison<in T>(T x, T y);

    /// <summary>
    /// Builds comparers from delegates.
    /// </summary>
    public static class ComparisonHelper
    {
        /// <summary>A comparer that calls <paramref name="comparison"/>.</summary>
        public static IComparer<T> ToComparer<T>(Comparison<T> comparison)
        {
            ValidationHelper.ValidateNonNullArgument(comparison, nameof(comparison));
            return Comparer<T>.Create(comparison);
        }

        /// <summary>
        /// An equality comparer that calls <paramref name="equals"/>; <paramref name="getHashCode"/>
        /// may be null, then all values hash alike so that only <paramref name="equals"/> decides.
        /// </summary>
        public static IEqualityComparer<T> ToEqualityComparer<T>(EqualityComparison<T> equals, Func<T, int> getHashCode = null)
        {
            ValidationHelper.ValidateNonNullArgument(equals, nameof(equals));
            return new DelegateEqualityComparer<T>((a, b) => equals(a, b), getHashCode);
        }

        private sealed class DelegateEqualityComparer<T> : IEqualityComparer<T>
        {
            private readonly Func<T, T, bool> _equals;
            private readonly Func<T, int> _getHashCode;

            public DelegateEqualityComparer(Func<T, T, bool> equals, Func<T, int> getHashCode)
            {
                _equals = equals;
                _getHashCode = getHashCode;
            }

            public bool Equals(T x, T y) => _equals(x, y);

            public int GetHashCode(T obj) => _getHashCode == null ? 0 : _getHashCode(obj);
        }
    }
}
