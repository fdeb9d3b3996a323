using System.Collections;
using System.ComponentModel;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Collections
{
    /// <summary>
    /// Values by <see cref="DynamicProperty"/>. Setting a value reports the change with the old
    /// and the new value; a value that reports changes itself has them passed on as
    /// "Property.SubProperty".
    /// </summary>
    public class DynamicProperties : NotifyPropertyChange, ISerializable, IHaveDynamicProperties, IEnumerable<KeyValuePair<DynamicProperty, object>>
    {
        private Dictionary<DynamicProperty, object> _values = new();

        /// <summary>
        /// A change of the value of one dynamic property.
        /// </summary>
        public class PropertyChangedEventArgs : Events.PropertyChangedEventArgs
        {
            public PropertyChangedEventArgs(DynamicProperty property, object newValue, object oldValue)
                : base(property?.Name, newValue, oldValue)
            {
                Property = property;
            }

            /// <summary>The property whose value changed.</summary>
            public DynamicProperty Property { get; }
        }

        /// <summary>These properties themselves.</summary>
        public DynamicProperties DP => this;

        /// <summary>
        /// The value of the held property named <paramref name="name"/> (a context variant is
        /// named "Name@Context"); null when none is held.
        /// </summary>
        public object this[string name]
        {
            get
            {
                foreach (var pair in _values)
                {
                    if (pair.Key.Name == name)
                    {
                        return pair.Value;
                    }
                }
                return null;
            }
        }

        /// <summary>The properties that hold a value.</summary>
        public IEnumerable<DynamicProperty> Properties => _values.Keys;

        /// <summary>Number of properties that hold a value.</summary>
        public int Count => _values.Count;

        /// <summary>The value of <paramref name="property"/>; setting it reports the change.</summary>
        public object this[DynamicProperty property]
        {
            get => GetValue(property);
            set => SetValue(property, value);
        }

        /// <summary>True when <paramref name="property"/> holds a value set on this object.</summary>
        public bool Contains(DynamicProperty property) => property != null && _values.ContainsKey(property);

        /// <summary>As <see cref="Contains"/>.</summary>
        public bool ContainsKey(DynamicProperty property) => Contains(property);

        /// <summary>Reads the value set on this object.</summary>
        public bool TryGetValue(DynamicProperty property, out object value)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            return _values.TryGetValue(property, out value);
        }

        /// <summary>
        /// The value of <paramref name="property"/>: the one set here, else the property's default
        /// value; throws for a property registered without a default that was never set.
        /// </summary>
        public object GetValue(DynamicProperty property)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            if (_values.TryGetValue(property, out object value))
            {
                return value;
            }
            if (!property.HasDefaultValue)
            {
                throw new KeyNotFoundException($"No value of {property} is set.");
            }
            return property.DefaultValue;
        }

        /// <summary>
        /// The value of <paramref name="property"/>; for a property that holds none (set here or
        /// by default), null, or an exception when <paramref name="throwIfNotSet"/> is set.
        /// </summary>
        public object GetValue(DynamicProperty property, bool throwIfNotSet)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            if (_values.TryGetValue(property, out object value))
            {
                return value;
            }
            if (property.HasDefaultValue)
            {
                return property.DefaultValue;
            }
            if (throwIfNotSet)
            {
                throw new KeyNotFoundException($"No value of {property} is set.");
            }
            return null;
        }

        /// <summary>The value of <paramref name="property"/> as <typeparamref name="T"/>.</summary>
        public T Value<T>(DynamicProperty property)
        {
            object value = GetValue(property);
            return value is T t ? t : (T)TypeHelper.ConvertTo(value, typeof(T));
        }

        /// <summary>
        /// The value of <paramref name="property"/> as <typeparamref name="T"/>, or
        /// <paramref name="defaultValue"/> when it holds none (nor a default value).
        /// </summary>
        public T ValueOrDefault<T>(DynamicProperty property, T defaultValue)
        {
            object value = GetValue(property, false);
            if (value == null)
            {
                return defaultValue;
            }
            return value is T t ? t : (T)TypeHelper.ConvertTo(value, typeof(T));
        }

        /// <summary>Sets the value and reports the change when it differs from the old one.</summary>
        public void SetValue(DynamicProperty property, object value)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            value = property.Coerce(value);
            bool had = _values.TryGetValue(property, out object oldValue);
            if (!had)
            {
                oldValue = property.HasDefaultValue ? property.DefaultValue : null;
            }
            if (had && Equals(oldValue, value))
            {
                return;
            }
            RegisterSubChange(false, oldValue, property);
            _values[property] = value;
            RegisterSubChange(true, value, property);
            if (!had && Equals(oldValue, value))
            {
                return;
            }
            OnDynamicPropertyChanged(property, value, oldValue);
        }

        /// <summary>Sets the value without reporting the change.</summary>
        public void SetValueFast(DynamicProperty property, object value)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            value = property.Coerce(value);
            if (_values.TryGetValue(property, out object oldValue))
            {
                RegisterSubChange(false, oldValue, property);
            }
            _values[property] = value;
            RegisterSubChange(true, value, property);
        }

        /// <summary>Removes the value set here and reports the change to the default.</summary>
        public bool ClearValue(DynamicProperty property)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            if (!_values.Remove(property, out object oldValue))
            {
                return false;
            }
            RegisterSubChange(false, oldValue, property);
            object newValue = property.HasDefaultValue ? property.DefaultValue : null;
            if (!Equals(oldValue, newValue))
            {
                OnDynamicPropertyChanged(property, newValue, oldValue);
            }
            return true;
        }

        /// <summary>Removes the value set here without reporting the change.</summary>
        public bool ClearValueFast(DynamicProperty property)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            if (_values.Remove(property, out object oldValue))
            {
                RegisterSubChange(false, oldValue, property);
                return true;
            }
            return false;
        }

        /// <summary>Sets every value held here on <paramref name="target"/>.</summary>
        public void CopyTo(DynamicProperties target) => CopyTo(target, false, null);

        /// <summary>
        /// Sets the values held here that <paramref name="filter"/> accepts (all when null) on
        /// <paramref name="target"/>; with <paramref name="fast"/> the target does not report the changes.
        /// </summary>
        public void CopyTo(DynamicProperties target, bool fast, Func<DynamicProperty, bool> filter = null)
        {
            ValidationHelper.ValidateNonNullArgument(target, nameof(target));
            foreach (var pair in _values.ToArray())
            {
                if (filter != null && !filter(pair.Key))
                {
                    continue;
                }
                if (fast)
                {
                    target.SetValueFast(pair.Key, pair.Value);
                }
                else
                {
                    target.SetValue(pair.Key, pair.Value);
                }
            }
        }

        private void OnDynamicPropertyChanged(DynamicProperty property, object newValue, object oldValue)
        {
            if (SuppressingChangeNotifications)
            {
                OnPropertyChanged(property.Name);
                return;
            }
            DoOnPropertyChanged(property, newValue, oldValue);
        }

        /// <summary>Called for each change of a value; the base reports it.</summary>
        protected virtual void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
        {
            var e = new PropertyChangedEventArgs(property, newValue, oldValue);
            DoOnPropertyChanged(e);
            property.RaiseValueChanged(this, e);
        }

        protected override void OnSubChanged(object sender, EventArgs e, object data)
        {
            string subName = Events.Helper.PropertyName(e);
            string name = data is DynamicProperty p ? p.Name : data?.ToString();
            if (!string.IsNullOrEmpty(subName))
            {
                name += "." + subName;
            }
            OnPropertyChanged(new Events.PropertyChangedEventArgs(name, e));
        }

        /// <summary>
        /// A copy whose values are carried over as each property's
        /// <see cref="DynamicProperty.CloneBehavior"/> says.
        /// </summary>
        protected override object DoClone(object context)
        {
            var clone = (DynamicProperties)base.DoClone(context);
            clone._values = new Dictionary<DynamicProperty, object>();
            foreach (var pair in _values)
            {
                object value = pair.Value;
                var behavior = pair.Key.CloneBehavior;
                if (behavior == DynamicProperty.CloneBehaviorModes.Ignore)
                {
                    continue;
                }
                if (pair.Key.CloneValueMethod != null)
                {
                    value = pair.Key.CloneValueMethod(value);
                }
                else if (behavior == DynamicProperty.CloneBehaviorModes.Clone)
                {
                    value = Common.Helper.CloneWithContext(value, context);
                }
                clone._values[pair.Key] = value;
                clone.RegisterSubChange(true, value, pair.Key);
            }
            return clone;
        }

        public IEnumerator<KeyValuePair<DynamicProperty, object>> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Stores the values of the serializable properties.</summary>
        public virtual void Serialize(ISerializationData data)
        {
            var stored = _values.Where(p => p.Key.IsSerializable).ToArray();
            data.AddArray(stored.Select(p => p.Key.DefaultContextProperty.Name).ToArray(), "Names");
            data.AddArray(stored.Select(p => p.Key.OwnerType.ToString()).ToArray(), "OwnerTypes");
            data.AddArray(stored.Select(p => p.Key.Context).ToArray(), "Contexts");
            data.AddArray(stored.Select(p => p.Value).ToArray(), "Values");
        }

        /// <summary>Builds <see cref="DynamicProperties"/> back.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            public virtual object CreateObject(IDeserializationData data) => new DynamicProperties();

            public virtual void FillProperties(IDeserializationData data, object item)
            {
                var properties = (DynamicProperties)item;
                string[] names = data.GetPropertyValue<string[]>("Names", Array.Empty<string>());
                string[] ownerTypes = data.GetPropertyValue<string[]>("OwnerTypes", Array.Empty<string>());
                string[] contexts = data.GetPropertyValue<string[]>("Contexts", Array.Empty<string>());
                object[] values = data.GetPropertyValue<object[]>("Values", Array.Empty<object>());
                for (int i = 0; i < names.Length && i < values.Length; i++)
                {
                    Type ownerType = i < ownerTypes.Length ? XML.Helper.ResolveType(ownerTypes[i]) : null;
                    var property = DynamicProperty.FromName(names[i], ownerType ?? typeof(DynamicProperties), false);
                    property = property.ForContext(i < contexts.Length ? contexts[i] : null);
                    properties.SetValueFast(property, values[i]);
                }
            }
        }
    }
}
