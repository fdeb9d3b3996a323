namespace LorsaRa.Common
{
    /// <summary>
    /// The metadata values of one property, by key, owner type and context. A collection may have
    /// a parent whose values apply where this one sets none.
    /// </summary>
    public class MetadataCollection
    {
        private readonly Dictionary<(object Key, Type OwnerType, object Context), object> _values = new();

        public MetadataCollection()
        {
        }

        /// <summary>A collection whose lookups fall back to <paramref name="parent"/>.</summary>
        public MetadataCollection(MetadataCollection parent)
        {
            Parent = parent;
        }

        /// <summary>The collection asked when this one holds no value.</summary>
        public MetadataCollection Parent { get; }

        /// <summary>Number of values set in this collection (not counting the parent's).</summary>
        public int Count => _values.Count;

        /// <summary>
        /// The value of <paramref name="key"/> for all owners and contexts; null when none is set.
        /// Setting stores it for all owners and contexts.
        /// </summary>
        public object this[IMetadataKey key]
        {
            get => TryGetValue(key, null, null, out object value) ? value : null;
            set => Set(key, null, null, value);
        }

        /// <summary>
        /// The value, for all owners and contexts, of the key named <paramref name="keyName"/>;
        /// null when none is set.
        /// </summary>
        public object GetValue(string keyName)
        {
            foreach (var pair in _values)
            {
                if (pair.Key.Item2 == null && pair.Key.Item3 == null && (pair.Key.Item1 as IMetadataKey)?.Name == keyName)
                {
                    return pair.Value;
                }
            }
            return Parent?.GetValue(keyName);
        }

        /// <summary>Raised when a value is set or removed.</summary>
        public event EventHandler Changed;

        internal void Set(object key, Type ownerType, object context, object value)
        {
            _values[(key, ownerType, context)] = value;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        internal bool Remove(object key, Type ownerType, object context)
        {
            bool removed = _values.Remove((key, ownerType, context));
            if (removed)
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
            return removed;
        }

        /// <summary>
        /// Looks the value up: first for the owner type and then each base type and interface,
        /// each first in the context and then for all contexts; then for all owners; then in the
        /// parent.
        /// </summary>
        internal bool TryGetValue(object key, Type ownerType, object context, out object value)
        {
            for (Type t = ownerType; t != null; t = t.BaseType)
            {
                if (TryGetLocal(key, t, context, out value))
                {
                    return true;
                }
            }
            if (ownerType != null)
            {
                foreach (Type i in ownerType.GetInterfaces())
                {
                    if (TryGetLocal(key, i, context, out value))
                    {
                        return true;
                    }
                }
            }
            if (TryGetLocal(key, null, context, out value))
            {
                return true;
            }
            if (Parent != null)
            {
                return Parent.TryGetValue(key, ownerType, context, out value);
            }
            return false;
        }

        private bool TryGetLocal(object key, Type ownerType, object context, out object value)
        {
            if (context != null && _values.TryGetValue((key, ownerType, context), out value))
            {
                return true;
            }
            return _values.TryGetValue((key, ownerType, null), out value);
        }

        /// <summary>A copy holding the same values and the same parent.</summary>
        public MetadataCollection Clone()
        {
            var clone = new MetadataCollection(Parent);
            foreach (var pair in _values)
            {
                clone._values[pair.Key] = pair.Value;
            }
            return clone;
        }

        /// <summary>A copy holding this collection's values and its parent's, with no parent.</summary>
        public MetadataCollection Flatten()
        {
            var clone = Parent == null ? new MetadataCollection() : Parent.Flatten();
            foreach (var pair in _values)
            {
                clone._values[pair.Key] = pair.Value;
            }
            return clone;
        }
    }
}
