using System;
using System.Collections.Generic;

namespace AlvoNor.Service.Common
{
    /// <summary>
    /// Orders items by the key that the selector takes from each, using the key's default
    /// ordering.
    /// </summary>
    public class Comparer<T> : IComparer<T>
    {
        private readonly Func<T, object> _keySelector;

        public Comparer(Func<T, object> keySelector)
        {
            _keySelector = keySelector;
        }

        public int Compare(T x, T y)
        {
            return System.Collections.Comparer.Default.Compare(_keySelector(x), _keySelector(y));
        }
    }

    /// <summary>
    /// Treats items as equal when the selector takes equal keys from them; the hash is the key's.
    /// </summary>
    public class EqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, object> _keySelector;

        public EqualityComparer(Func<T, object> keySelector)
        {
            _keySelector = keySelector;
        }

        public bool Equals(T x, T y)
        {
            return object.Equals(_keySelector(x), _keySelector(y));
        }

        public int GetHashCode(T obj)
        {
            object key = _keySelector(obj);
            return key == null ? 0 : key.GetHashCode();
        }
    }
}
