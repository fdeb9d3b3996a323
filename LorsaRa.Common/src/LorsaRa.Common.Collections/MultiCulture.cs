using System.Globalization;
using System.Resources;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Collections
{
    /// <summary>
    /// A value that differs by culture, such as a translated text.
    /// </summary>
    public interface IMultiCulture<T> : IValue<T>
    {
        /// <summary>The value for the current UI culture.</summary>
        T Current { get; }

        /// <summary>
        /// The value for <paramref name="culture"/>: that culture's, else its parent cultures',
        /// else the invariant one, else the default of <typeparamref name="T"/>.
        /// </summary>
        T GetValue(CultureInfo culture);

        /// <summary>True when a value is held for exactly <paramref name="culture"/>.</summary>
        bool HasValue(CultureInfo culture);
    }

    /// <summary>
    /// Values set per culture; a culture without a value falls back to its parent cultures and
    /// then to the invariant culture.
    /// </summary>
    public class MultiCulture<T> : IMultiCulture<T>, ISerializable, ICloneable
    {
        private readonly Dictionary<string, T> _values = new();

        public MultiCulture()
        {
        }

        /// <summary>A multi-culture value holding <paramref name="invariantValue"/> for the invariant culture.</summary>
        public MultiCulture(T invariantValue)
        {
            _values[string.Empty] = invariantValue;
        }

        /// <summary>
        /// Values for which this predicate is true count as not set (e.g. empty texts); shared by
        /// all multi-culture values of <typeparamref name="T"/>. When null, only null counts as not set.
        /// </summary>
        public static Func<T, bool> IsDefaultPredicate { get; set; }

        /// <summary>The cultures that hold a value.</summary>
        public IEnumerable<CultureInfo> Cultures => _values.Keys.Select(CultureInfo.GetCultureInfo);

        /// <summary>The value held for exactly <paramref name="culture"/>; setting default removes it.</summary>
        public T this[CultureInfo culture]
        {
            get => _values.TryGetValue(Key(culture), out T value) ? value : default;
            set => Set(culture, value);
        }

        public T Current => GetValue(CultureInfo.CurrentUICulture);

        public T Value => GetValue(CultureInfo.InvariantCulture);

        public T GetValue(CultureInfo culture)
        {
            for (CultureInfo c = culture ?? CultureInfo.InvariantCulture; ; c = c.Parent)
            {
                if (_values.TryGetValue(c.Name, out T value) && !IsDefault(value))
                {
                    return value;
                }
                if (c.Name.Length == 0)
                {
                    return default;
                }
            }
        }

        public bool HasValue(CultureInfo culture) => _values.TryGetValue(Key(culture), out T value) && !IsDefault(value);

        /// <summary>Sets the value for <paramref name="culture"/> (the invariant culture when null).</summary>
        public void Set(CultureInfo culture, T value)
        {
            _values[Key(culture)] = value;
        }

        /// <summary>Removes the value of <paramref name="culture"/>.</summary>
        public bool Remove(CultureInfo culture) => _values.Remove(Key(culture));

        private static string Key(CultureInfo culture) => (culture ?? CultureInfo.InvariantCulture).Name;

        private bool IsDefault(T value)
        {
            var isDefault = IsDefaultPredicate;
            if (isDefault != null)
            {
                return isDefault(value);
            }
            return value is null;
        }

        public object Clone()
        {
            var clone = new MultiCulture<T>();
            foreach (var pair in _values)
            {
                clone._values[pair.Key] = pair.Value;
            }
            return clone;
        }

        public override string ToString() => Current?.ToString() ?? string.Empty;

        public override bool Equals(object obj)
        {
            return obj is MultiCulture<T> other
                && other._values.Count == _values.Count
                && _values.All(p => other._values.TryGetValue(p.Key, out T v) && EqualityComparer<T>.Default.Equals(v, p.Value));
        }

        public override int GetHashCode() => _values.Count;

        public void Serialize(ISerializationData data)
        {
            data.AddArray(_values.Keys.ToArray(), "Cultures");
            data.AddArray(_values.Values.ToArray(), "Values");
        }

        /// <summary>Builds a <see cref="MultiCulture{T}"/> back.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            public object CreateObject(IDeserializationData data) => new MultiCulture<T>();

            public void FillProperties(IDeserializationData data, object item)
            {
                var multiCulture = (MultiCulture<T>)item;
                string[] cultures = data.GetPropertyValue<string[]>("Cultures", Array.Empty<string>());
                T[] values = data.GetPropertyValue<T[]>("Values", Array.Empty<T>());
                for (int i = 0; i < cultures.Length && i < values.Length; i++)
                {
                    multiCulture._values[cultures[i]] = values[i];
                }
            }
        }
    }

    /// <summary>
    /// A value that is the same in every culture.
    /// </summary>
    public class InvariantValue<T> : IMultiCulture<T>, ISerializable
    {
        public InvariantValue(T value)
        {
            Invariant = value;
        }

        /// <summary>The value.</summary>
        public T Invariant { get; }

        public T Current => Invariant;

        public T Value => Invariant;

        public T GetValue(CultureInfo culture) => Invariant;

        public bool HasValue(CultureInfo culture) => culture == null || culture.Name.Length == 0;

        public override string ToString() => Invariant?.ToString() ?? string.Empty;

        public override bool Equals(object obj) => obj is InvariantValue<T> other && EqualityComparer<T>.Default.Equals(Invariant, other.Invariant);

        public override int GetHashCode() => Invariant?.GetHashCode() ?? 0;

        public void Serialize(ISerializationData data)
        {
            data.Add(Invariant, "Value");
        }

        /// <summary>Builds an <see cref="InvariantValue{T}"/> back.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data) => new InvariantValue<T>(data.GetPropertyValue<T>("Value", default));

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A value read by name from the registered resource sets in the asked culture.
    /// </summary>
    public class ResourceValue<T> : IMultiCulture<T>, ISerializable
    {
        private static readonly List<ResourceManager> _resourceManagers = new();

        public ResourceValue(string name)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(name, nameof(name));
            Name = name;
        }

        /// <summary>Name of the resource.</summary>
        public string Name { get; }

        /// <summary>Adds a resource set that values are looked up in; the sets added last are asked first.</summary>
        public static void AddResourceSet(ResourceManager resourceManager)
        {
            ValidationHelper.ValidateNonNullArgument(resourceManager, nameof(resourceManager));
            lock (_resourceManagers)
            {
                if (!_resourceManagers.Contains(resourceManager))
                {
                    _resourceManagers.Insert(0, resourceManager);
                }
            }
        }

        /// <summary>
        /// The resource of <paramref name="name"/> in <paramref name="culture"/> (the current UI
        /// culture when null), or the default of <typeparamref name="T"/> when no set holds it.
        /// </summary>
        public static T GetValue(string name, CultureInfo culture = null)
        {
            culture ??= CultureInfo.CurrentUICulture;
            ResourceManager[] managers;
            lock (_resourceManagers)
            {
                managers = _resourceManagers.ToArray();
            }
            foreach (var manager in managers)
            {
                object value;
                try
                {
                    value = manager.GetObject(name, culture);
                }
                catch (MissingManifestResourceException)
                {
                    continue;
                }
                if (value is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T Current => GetValue(Name, CultureInfo.CurrentUICulture);

        public T Value => GetValue(Name, CultureInfo.InvariantCulture);

        public T GetValue(CultureInfo culture) => GetValue(Name, culture);

        public bool HasValue(CultureInfo culture) => GetValue(Name, culture) is not null;

        public override string ToString() => Current?.ToString() ?? Name;

        public override bool Equals(object obj) => obj is ResourceValue<T> other && other.Name == Name;

        public override int GetHashCode() => Name.GetHashCode();

        public void Serialize(ISerializationData data)
        {
            data.AddReferenceType(Name, "Name");
        }

        /// <summary>Builds a <see cref="ResourceValue{T}"/> back.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data) => new ResourceValue<T>(data.GetPropertyValue<string>("Name"));

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }
    }
}
