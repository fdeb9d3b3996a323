using System;

namespace LorsaRa.Common
{
    /// <summary>
    /// A value made by a factory the first time it is read.
    /// </summary>
    public class LazyValue<T> : IValue<T>
    {
        private readonly Lazy<T> _value;

        public LazyValue(Func<T> factory)
        {
            _value = new Lazy<T>(factory);
        }

        public T Value => _value.Value;
    }
}
