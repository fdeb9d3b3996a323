/*
 * Defines containments, which are sets that answer whether a value belongs to them. The kinds are
 * intervals with open or closed bounds, fixed lists of values, a tolerance band around a double,
 * and owner-based containments that read one value from the owner and test it against an inner
 * containment. The dynamic-property version reads that value from DynamicProperties. Interval
 * ordering uses Comparer<T>.Default, and interval equality uses EqualityComparer<T>.Default. Every
 * concrete type writes itself through ISerializable and has a nested Activator. The Activator
 * rebuilds the object only through CreateObject and a constructor, since CanFillProperties is
 * false and FillProperties throws.
 */
using System.Collections;
using System.Globalization;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Containments
{
    /// <summary>
    /// A set of values that tells whether it contains a value.
    /// </summary>
    public interface IContainment<in T>
    {
        bool Contains(T value);
    }

    /// <summary>
    /// The values between two bounds, each included or not.
    /// </summary>
    public interface IInterval<T> : IContainment<T>
    {
        T FromValue { get; }

        T ToValue { get; }

        bool IncludingFrom { get; }

        bool IncludingTo { get; }
    }

    /// <summary>
    /// An interval whose bounds can be changed.
    /// </summary>
    public interface IIntervalWritable<T> : IInterval<T>
    {
        /// <summary>
        /// The bounds are redeclared with setters, so a writable interval also serves wherever the
        /// read-only IInterval is expected.
        /// </summary>
        new T FromValue { get; set; }

        new T ToValue { get; set; }

        new bool IncludingFrom { get; set; }

        new bool IncludingTo { get; set; }
    }

    /// <summary>
    /// The values between <see cref="FromValue"/> and <see cref="ToValue"/>; each bound is
    /// included or not. An interval made read-only refuses changes.
    /// </summary>
    public class Interval<T> : IIntervalWritable<T>, ICloneable, ISerializable
    {
        /// <summary>
        /// The bound fields change only through Set, which throws when the interval is not
        /// writable.
        /// </summary>
        private T _fromValue;
        private T _toValue;
        private bool _includingFrom;
        private bool _includingTo;

        public Interval(T fromValue, bool includingFrom, T toValue, bool includingTo, bool isReadOnly = false)
        {
            _fromValue = fromValue;
            _includingFrom = includingFrom;
            _toValue = toValue;
            _includingTo = includingTo;
            IsWritable = !isReadOnly;
        }

        /// <summary>The interval of all values: from the smallest to the largest value of <typeparamref name="T"/>, both included.</summary>
        public static Interval<T> Full
        {
            get
            {
                // Public static fields of T are looked up by name, with infinities preferred over
                // MinValue/MaxValue so that double gets ±∞. A type with none of these fields gets
                // default for both bounds. The result is read-only.
                object min = Bound("NegativeInfinity") ?? Bound("MinValue");
                object max = Bound("PositiveInfinity") ?? Bound("MaxValue");
                return new Interval<T>(min is T from ? from : default, true, max is T to ? to : default, true, true);
            }
        }

        private static object Bound(string name)
        {
            var field = typeof(T).GetField(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            // The field must be of type T exactly; a field of another type is ignored.
            // GetValue(null) reads the static field.
            return field != null && field.FieldType == typeof(T) ? field.GetValue(null) : null;
        }

        /// <summary>False for an interval that refuses changes.</summary>
        public bool IsWritable { get; }

        public T FromValue
        {
            get => _fromValue;
            // Every property setter goes through Set, so the writable check covers single-bound
            // changes too.
            set => Set(value, _includingFrom, _toValue, _includingTo);
        }

        public T ToValue
        {
            get => _toValue;
            set => Set(_fromValue, _includingFrom, value, _includingTo);
        }

        public bool IncludingFrom
        {
            get => _includingFrom;
            set => Set(_fromValue, value, _toValue, _includingTo);
        }

        public bool IncludingTo
        {
            get => _includingTo;
            set => Set(_fromValue, _includingFrom, _toValue, value);
        }

        /// <summary>True when the interval holds no value.</summary>
        public bool IsEmpty
        {
            get
            {
                // From greater than to is always empty. Equal bounds hold a value only when both
                // are included: <1; 1> holds 1, but (1; 1> is empty.
                int c = Comparer<T>.Default.Compare(_fromValue, _toValue);
                return c > 0 || c == 0 && !(_includingFrom && _includingTo);
            }
        }

        /// <summary>Sets both bounds.</summary>
        public void Set(T fromValue, bool includingFrom, T toValue, bool includingTo)
        {
            if (!IsWritable)
            {
                throw new InvalidOperationException("The interval cannot be changed.");
            }
            _fromValue = fromValue;
            _includingFrom = includingFrom;
            _toValue = toValue;
            _includingTo = includingTo;
        }

        /// <summary>Sets both bounds, keeping whether they are included.</summary>
        public void Set(T fromValue, T toValue) => Set(fromValue, _includingFrom, toValue, _includingTo);

        public bool Contains(T value)
        {
            // Example: (0; 5> contains 5 but not 0.
            int from = Comparer<T>.Default.Compare(value, _fromValue);
            int to = Comparer<T>.Default.Compare(value, _toValue);
            return (from > 0 || from == 0 && _includingFrom) && (to < 0 || to == 0 && _includingTo);
        }

        /// <summary>A writable copy.</summary>
        public Interval<T> Clone() => new Interval<T>(_fromValue, _includingFrom, _toValue, _includingTo, false);

        object ICloneable.Clone() => Clone();

        public override string ToString()
        {
            // Included bounds print as angle brackets and excluded ones as parentheses, e.g. "<0;
            // 5)".
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}; {2}{3}", _includingFrom ? "<" : "(", _fromValue, _toValue, _includingTo ? ">" : ")");
        }

        public override bool Equals(object obj)
        {
            // Any IInterval<T> can be equal to this one. IsWritable is ignored, so a read-only
            // interval equals its writable clone. GetHashCode combines the same four fields.
            return obj is IInterval<T> other
                && EqualityComparer<T>.Default.Equals(_fromValue, other.FromValue) && EqualityComparer<T>.Default.Equals(_toValue, other.ToValue)
                && _includingFrom == other.IncludingFrom && _includingTo == other.IncludingTo;
        }

        public override int GetHashCode() => HashCode.Combine(_fromValue, _toValue, _includingFrom, _includingTo);

        public virtual void Serialize(ISerializationData data)
        {
            data.AddValueType(_fromValue, nameof(FromValue));
            data.AddValueType(_includingFrom, nameof(IncludingFrom));
            data.AddValueType(_toValue, nameof(ToValue));
            data.AddValueType(_includingTo, nameof(IncludingTo));
            // IsWritable is stored so the activator can restore a read-only interval as read-only.
            data.AddValueType(IsWritable, nameof(IsWritable));
        }

        /// <summary>Builds an <see cref="Interval{T}"/> back.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public virtual object CreateObject(IDeserializationData data)
            {
                // Missing inclusion flags and a missing IsWritable default to true. The stored
                // IsWritable is negated because the constructor takes isReadOnly.
                return new Interval<T>(data.GetPropertyValue<T>(nameof(FromValue)), data.GetPropertyValue(nameof(IncludingFrom), true),
                                       data.GetPropertyValue<T>(nameof(ToValue)), data.GetPropertyValue(nameof(IncludingTo), true),
                                       !data.GetPropertyValue(nameof(IsWritable), true));
            }

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// An interval of doubles.
    /// </summary>
    public class DoubleInterval : Interval<double>
    {
        public DoubleInterval(double fromValue, bool includingFrom, double toValue, bool includingTo, bool isReadOnly = false)
            : base(fromValue, includingFrom, toValue, includingTo, isReadOnly)
        {
        }

        /// <summary>The values from <paramref name="fromValue"/> up (an interval open towards infinity).</summary>
        public DoubleInterval(double fromValue, bool includingFrom, bool includingTo)
            : base(fromValue, includingFrom, double.PositiveInfinity, includingTo)
        {
        }

        /// <summary>All doubles.</summary>
        public static new DoubleInterval Full => new DoubleInterval(double.NegativeInfinity, true, double.PositiveInfinity, true, true);

        /// <summary>Builds a <see cref="DoubleInterval"/> back.</summary>
        public new class Activator : Interval<double>.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                // The base activator yields a plain Interval<double>. Its bounds are copied into a
                // DoubleInterval so the restored object keeps the derived type.
                var interval = (Interval<double>)base.CreateObject(data);
                return new DoubleInterval(interval.FromValue, interval.IncludingFrom, interval.ToValue, interval.IncludingTo, !interval.IsWritable);
            }
        }
    }

    /// <summary>
    /// The values of a list.
    /// </summary>
    public class EnumerableContainment<T> : IContainment<T>, IEnumerable<T>, ISerializable
    {
        private readonly T[] _values;

        public EnumerableContainment(IEnumerable<T> values)
        {
            // ToArray takes a snapshot, so later changes to the passed sequence do not affect the
            // containment. A null sequence gives an empty set.
            _values = values?.ToArray() ?? Array.Empty<T>();
        }

        public EnumerableContainment(params T[] values)
            : this((IEnumerable<T>)values)
        {
        }

        public bool Contains(T value) => _values.Contains(value);

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_values).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Example: values 1, 2, 3 print as "{1; 2; 3}".
        /// </summary>
        public override string ToString() => "{" + string.Join("; ", _values) + "}";

        public void Serialize(ISerializationData data)
        {
            data.AddArray(_values, "Values");
        }

        /// <summary>Builds an <see cref="EnumerableContainment{T}"/> back.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            /// <summary>
            /// Missing Values data gives an empty containment.
            /// </summary>
            public object CreateObject(IDeserializationData data) => new EnumerableContainment<T>(data.GetPropertyValue<T[]>("Values", Array.Empty<T>()));

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The doubles within <see cref="Tolerance"/> of <see cref="Value"/>.
    /// </summary>
    public class DoubleToleranceContainment : IContainment<double>, ISerializable
    {
        public DoubleToleranceContainment(double value, double tolerance)
        {
            Value = value;
            // A negative tolerance acts as its absolute value: value 10 with tolerance −0.5
            // contains 9.5 through 10.5, both ends included.
            Tolerance = System.Math.Abs(tolerance);
        }

        public double Value { get; }

        public double Tolerance { get; }

        public bool Contains(double value) => System.Math.Abs(value - Value) <= Tolerance;

        public void Serialize(ISerializationData data)
        {
            data.AddValueType(Value, nameof(Value));
            data.AddValueType(Tolerance, nameof(Tolerance));
        }

        /// <summary>Builds a <see cref="DoubleToleranceContainment"/> back.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data) => new DoubleToleranceContainment(data.GetPropertyValue<double>(nameof(Value)), data.GetPropertyValue<double>(nameof(Tolerance)));

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Contains the owners whose value (see <see cref="GetValue"/>) lies in <see cref="Containment"/>.
    /// </summary>
    public abstract class ContainmentWithContainment<TOwner, T> : IContainment<TOwner>
    {
        protected ContainmentWithContainment(IContainment<T> containment)
        {
            ValidationHelper.ValidateNonNullArgument(containment, nameof(containment));
            Containment = containment;
        }

        /// <summary>The containment the owner's value must lie in.</summary>
        public IContainment<T> Containment { get; }

        /// <summary>Reads the owner's value; false when it holds none.</summary>
        protected abstract bool TryGetValue(TOwner owner, out T value);

        public bool Contains(TOwner owner)
        {
            // A null owner, or an owner with no value, is never contained. The inner containment
            // is asked only after a value was read.
            return owner != null && TryGetValue(owner, out T value) && Containment.Contains(value);
        }
    }

    /// <summary>
    /// Contains the owners whose value of a dynamic property lies in the containment.
    /// </summary>
    public class PropertyValueContainment<TOwner, T> : ContainmentWithContainment<TOwner, T>, ISerializable
    {
        public PropertyValueContainment(DynamicProperty property, IContainment<T> containment)
            : base(containment)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            Property = property;
        }

        /// <summary>The property whose value is tested.</summary>
        public DynamicProperty Property { get; }

        protected override bool TryGetValue(TOwner owner, out T value)
        {
            // The owner may itself be a DynamicProperties, or expose one through DP. Anything else
            // yields no value.
            var properties = owner as DynamicProperties ?? (owner as IHaveDynamicProperties)?.DP;
            // A property that is not set but has a default value still counts, so the owner is
            // tested with the value Value<T> returns for it.
            if (properties != null && (properties.Contains(Property) || Property.HasDefaultValue))
            {
                value = properties.Value<T>(Property);
                return true;
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Example output: "Width ∈ &lt;0; 10&gt;".
        /// </summary>
        public override string ToString() => Property.Name + " ∈ " + Containment;

        /// <summary>Stores the property by its name and owner type, as <see cref="DynamicProperties"/> does.</summary>
        public void Serialize(ISerializationData data)
        {
            // The property is written as its name and owner type text, and the activator looks it
            // up again from these.
            data.Add(Property.Name, "Property");
            data.Add(Property.OwnerType.ToString(), "OwnerType");
            data.AddReferenceType(Containment, nameof(Containment));
        }

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                // When the owner type is missing or resolves to null, DynamicProperties is used as
                // the owner type.
                Type ownerType = XML.Helper.ResolveType(data.GetPropertyValue<string>("OwnerType", null)) ?? typeof(DynamicProperties);
                var property = DynamicProperty.FromName(data.GetPropertyValue<string>("Property"), ownerType, false);
                return new PropertyValueContainment<TOwner, T>(property, data.GetPropertyValue<IContainment<T>>(nameof(Containment)));
            }

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }
    }
}
