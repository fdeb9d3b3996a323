namespace LorsaRa.Common.Events
{
    /// <summary>
    /// A property change that carries the old and the new value. A change of a property of a
    /// sub-object is passed on with the name "Sub.Property" and the sub-object's arguments in
    /// <see cref="InnerArguments"/> (read with <see cref="Helper.SubArguments"/>).
    /// </summary>
    public class PropertyChangedEventArgs : System.ComponentModel.PropertyChangedEventArgs
    {
        public PropertyChangedEventArgs(string propertyName)
            : base(propertyName)
        {
        }

        public PropertyChangedEventArgs(string propertyName, object newValue, object oldValue)
            : base(propertyName)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }

        /// <summary>A change of a sub-object's property, passed on by its owner.</summary>
        public PropertyChangedEventArgs(string propertyName, EventArgs subArguments)
            : base(propertyName)
        {
            InnerArguments = subArguments;
            if (subArguments is PropertyChangedEventArgs sub)
            {
                NewValue = sub.NewValue;
                OldValue = sub.OldValue;
            }
        }

        /// <summary>The value after the change.</summary>
        public object NewValue { get; }

        /// <summary>The value before the change.</summary>
        public object OldValue { get; }

        /// <summary>The arguments of the sub-object's change, or null for a direct change.</summary>
        public EventArgs InnerArguments { get; }
    }

    /// <summary>
    /// Carries one value.
    /// </summary>
    public class ValueEventArgs<T> : EventArgs
    {
        public ValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    /// <summary>
    /// An item of an indexed collection was replaced, added or removed; named "Item[Int32]" for
    /// an int index, as indexers are named.
    /// </summary>
    public class IndexedItemsChangedEventArgs<TIndex> : PropertyChangedEventArgs
    {
        public IndexedItemsChangedEventArgs(TIndex index, object newValue, object oldValue)
            : base("Item[" + typeof(TIndex).Name + "]", newValue, oldValue)
        {
            Index = index;
        }

        /// <summary>Index of the changed item.</summary>
        public TIndex Index { get; }
    }
}
