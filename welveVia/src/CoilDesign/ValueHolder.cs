namespace CoilDesign
{
    /// <summary>
    /// Wraps one catalogue row so that a query can hand it on as an object.
    /// </summary>
    internal class ValueHolder<T>
    {
        internal ValueHolder(T value)
        {
            Value = value;
        }

        internal T Value { get; set; }
    }
}
