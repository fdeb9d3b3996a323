using System.Collections.Concurrent;
using LorsaRa.Common.PropertyDefinitions;

namespace LorsaRa.Common.Collections
{
    /// <summary>
    /// A key of a value held in <see cref="DynamicProperties"/>: registered once by name and owner
    /// type, with its value type, default value and metadata. A property may hold a separate
    /// value per context (see <see cref="ForContext"/>).
    /// </summary>
    public class DynamicProperty : IProperty
    {
        /// <summary>How a value is carried over when its <see cref="DynamicProperties"/> are cloned.</summary>
        public enum CloneBehaviorModes
        {
            /// <summary>Cloneable values are cloned, others copied.</summary>
            Clone,
            /// <summary>The value is copied as it is, without cloning.</summary>
            None,
            /// <summary>The value is not carried over.</summary>
            Ignore,
        }

        private static readonly ConcurrentDictionary<(Type OwnerType, string Name), DynamicProperty> _registered = new();

        /// <summary>Separates the name of a context variant from its context: "Name@Context".</summary>
        public const string ContextSeparator = "@";

        private readonly ConcurrentDictionary<string, DynamicProperty> _contextProperties;
        private RegisteredProperty _property;

        private DynamicProperty(string name, Type ownerType, Type valueType, object defaultValue, bool hasDefaultValue, bool isSerializable, Func<object, object> coerceValue)
        {
            Name = name;
            OwnerType = ownerType;
            PropertyValueType = valueType;
            DefaultValue = defaultValue;
            HasDefaultValue = hasDefaultValue;
            IsSerializable = isSerializable;
            CoerceValue = coerceValue;
            Metadata = new MetadataCollection();
            DefaultContextProperty = this;
            _contextProperties = new ConcurrentDictionary<string, DynamicProperty>();
        }

        /// <summary>
        /// An unregistered property of <see cref="DynamicProperties"/> holding
        /// <paramref name="valueType"/> values; <paramref name="defaultValue"/> gives the default
        /// (the default of the type when null).
        /// </summary>
        public DynamicProperty(string name, Type valueType, Func<object> defaultValue = null)
            : this(name, typeof(DynamicProperties), valueType,
                   defaultValue != null ? defaultValue() : (valueType.IsValueType ? Activator.CreateInstance(valueType) : null),
                   true, false, null)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(name, nameof(name));
        }

        private DynamicProperty(DynamicProperty defaultContextProperty, string context)
        {
            Name = defaultContextProperty.Name + ContextSeparator + context;
            OwnerType = defaultContextProperty.OwnerType;
            PropertyValueType = defaultContextProperty.PropertyValueType;
            DefaultValue = defaultContextProperty.DefaultValue;
            HasDefaultValue = defaultContextProperty.HasDefaultValue;
            IsSerializable = defaultContextProperty.IsSerializable;
            CoerceValue = defaultContextProperty.CoerceValue;
            Metadata = new MetadataCollection(defaultContextProperty.Metadata);
            DefaultContextProperty = defaultContextProperty;
            Context = context;
        }

        #region Registration

        /// <summary>
        /// Registers a property of <see cref="DynamicProperties"/>; <paramref name="isSerializable"/>
        /// says whether its values are stored in documents, <paramref name="isEnabled"/> whether
        /// editors let it be edited (<see cref="Metadata.IsEnabled"/>).
        /// </summary>
        public static DynamicProperty Register<T>(string name, T defaultValue, bool isSerializable = false, Func<object, object> coerceValue = null, bool isEnabled = true)
        {
            var property = Register(name, typeof(DynamicProperties), typeof(T), defaultValue, true, isSerializable, coerceValue);
            if (!isEnabled)
            {
                Common.Metadata.IsEnabled[property.Metadata] = false;
            }
            return property;
        }

        /// <summary>
        /// Registers a property of owners of <paramref name="ownerType"/> (of
        /// <see cref="DynamicProperties"/> when null) whose default is that of <typeparamref name="T"/>.
        /// </summary>
        public static DynamicProperty Register<T>(string name, Type ownerType)
        {
            return Register(name, ownerType ?? typeof(DynamicProperties), typeof(T), default(T), true, false, null);
        }

        /// <summary>Registers a property of owners of <paramref name="ownerType"/>.</summary>
        public static DynamicProperty Register<T>(string name, Type ownerType, T defaultValue, bool isSerializable = false, Func<object, object> coerceValue = null)
        {
            return Register(name, ownerType, typeof(T), defaultValue, true, isSerializable, coerceValue);
        }

        /// <summary>
        /// Registers a property with no default value: an owner that never set it does not
        /// <see cref="DynamicProperties.Contains"/> it. Nothing reads <paramref name="flag"/>; it is
        /// taken as callers pass it.
        /// </summary>
        public static DynamicProperty RegisterUnset<T>(string name, Type ownerType, bool isReadOnly = false, bool isSerializable = false, Func<object, object> coerceValue = null, bool flag = false)
        {
            var property = Register(name, ownerType, typeof(T), default(T), false, isSerializable, coerceValue);
            if (isReadOnly)
            {
                Common.Metadata.IsReadOnly[property.Metadata] = true;
            }
            return property;
        }

        private static DynamicProperty Register(string name, Type ownerType, Type valueType, object defaultValue, bool hasDefaultValue, bool isSerializable, Func<object, object> coerceValue)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(name, nameof(name));
            ownerType ??= typeof(DynamicProperties);
            var property = new DynamicProperty(name, ownerType, valueType, defaultValue, hasDefaultValue, isSerializable, coerceValue);
            var registered = _registered.GetOrAdd((ownerType, name), property);
            if (!ReferenceEquals(registered, property))
            {
                if (registered.IsPlaceholder)
                {
                    // A document was read before the code registered the property: the
                    // registration completes the placeholder made for it.
                    registered.PropertyValueType = valueType;
                    registered.DefaultValue = defaultValue;
                    registered.HasDefaultValue = hasDefaultValue;
                    registered.IsSerializable = isSerializable;
                    registered.CoerceValue = coerceValue;
                    registered.IsPlaceholder = false;
                }
                else if (registered.PropertyValueType != valueType)
                {
                    throw new ArgumentException($"A dynamic property {name} of {ownerType} is registered already with the value type {registered.PropertyValueType}.", nameof(name));
                }
            }
            return registered;
        }

        /// <summary>
        /// The property registered under <paramref name="name"/> for <paramref name="ownerType"/>
        /// or one of its base types. When none is and <paramref name="throwIfNotFound"/> is false,
        /// a placeholder is registered that a later registration completes.
        /// </summary>
        public static DynamicProperty FromName(string name, Type ownerType, bool throwIfNotFound = true, bool searchBaseTypes = true)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(name, nameof(name));
            ownerType ??= typeof(DynamicProperties);
            for (Type t = ownerType; t != null; t = searchBaseTypes ? t.BaseType : null)
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                if (_registered.TryGetValue((t, name), out var property))
                {
                    return property;
                }
            }
            if (_registered.TryGetValue((typeof(DynamicProperties), name), out var shared))
            {
                return shared;
            }
            if (throwIfNotFound)
            {
                throw new KeyNotFoundException($"No dynamic property {name} is registered for {ownerType}.");
            }
            var placeholder = new DynamicProperty(name, ownerType, typeof(object), null, false, true, null) { IsPlaceholder = true };
            return _registered.GetOrAdd((ownerType, name), placeholder);
        }

        /// <summary>
        /// A coercion that refuses values that do not stand to <paramref name="limit"/> as
        /// <paramref name="comparisonOperator"/> says.
        /// </summary>
        public static Func<object, object> CoerceWriteValidate<T>(T limit, ComparisonOperators comparisonOperator)
            where T : IComparable<T>
        {
            return value =>
            {
                T typed = (T)TypeHelper.ConvertTo(value, typeof(T));
                ValidationHelper.ValidateArgument(typed, limit, comparisonOperator, nameof(value));
                return typed;
            };
        }

        #endregion

        /// <summary>Name of the property.</summary>
        public string Name { get; }

        /// <summary>Type of the owners the property is registered for.</summary>
        public Type OwnerType { get; }

        /// <summary>Type of the values.</summary>
        public Type PropertyValueType { get; private set; }

        /// <summary>Value of owners that did not set one.</summary>
        public object DefaultValue { get; private set; }

        /// <summary>False for a property registered with <see cref="RegisterUnset{T}"/>.</summary>
        public bool HasDefaultValue { get; private set; }

        /// <summary>True when values are stored in documents.</summary>
        public bool IsSerializable
        {
            get => SerializeValue;
            private set => SerializeValue = value;
        }

        /// <summary>True when values are stored in documents; can be turned off after registration.</summary>
        public bool SerializeValue { get; set; }

        /// <summary>Applied to each value before it is set; may throw to refuse it.</summary>
        public Func<object, object> CoerceValue { get; private set; }

        /// <summary>How values are carried over when the properties are cloned.</summary>
        public CloneBehaviorModes CloneBehavior
        {
            get => _cloneBehavior ?? (ReferenceEquals(DefaultContextProperty, this) ? CloneBehaviorModes.Clone : DefaultContextProperty.CloneBehavior);
            set => _cloneBehavior = value;
        }

        private CloneBehaviorModes? _cloneBehavior;

        internal bool IsPlaceholder { get; private set; }

        /// <summary>
        /// Clones a value when the owning <see cref="DynamicProperties"/> are cloned, instead of the
        /// value's own clone (unless <see cref="CloneBehavior"/> is Ignore).
        /// </summary>
        public Func<object, object> CloneValueMethod
        {
            get => _cloneValueMethod ?? (ReferenceEquals(DefaultContextProperty, this) ? null : DefaultContextProperty.CloneValueMethod);
            set => _cloneValueMethod = value;
        }

        private Func<object, object> _cloneValueMethod;

        /// <summary>
        /// Raised, with the <see cref="DynamicProperties"/> as sender, whenever a value of this
        /// property (or of one of its context variants) changes anywhere.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        internal void RaiseValueChanged(DynamicProperties sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(sender, e);
            if (!ReferenceEquals(DefaultContextProperty, this))
            {
                DefaultContextProperty.PropertyChanged?.Invoke(sender, e);
            }
        }

        /// <summary>The value on <paramref name="owner"/>, typed as the stored value.</summary>
        public dynamic Value(IHaveDynamicProperties owner)
        {
            ValidationHelper.ValidateNonNullArgument(owner, nameof(owner));
            return owner.DP.GetValue(this);
        }

        /// <summary>Metadata of the property.</summary>
        public MetadataCollection Metadata { get; }

        /// <summary>The context this property holds values for; null for the context-independent property.</summary>
        public string Context { get; }

        /// <summary>The context-independent property this one is a context variant of (itself when independent).</summary>
        public DynamicProperty DefaultContextProperty { get; }

        /// <summary>True for the property that holds one value for all contexts.</summary>
        public bool IsContextIndependent => Context == null;

        /// <summary>True for the property of the default context, i.e. the context-independent one.</summary>
        public bool HasDefaultContext => Context == null;

        /// <summary>
        /// The variant of this property that holds values for <paramref name="context"/>; the
        /// context-independent property when <paramref name="context"/> is null.
        /// </summary>
        public DynamicProperty ForContext(string context)
        {
            var root = DefaultContextProperty;
            if (context == null)
            {
                return root;
            }
            return root._contextProperties.GetOrAdd(context, c => new DynamicProperty(root, c));
        }

        /// <summary>The variant of this property for the context with id <paramref name="context"/>.</summary>
        public DynamicProperty ForContext(Contexts.IContext<string> context) => ForContext(context?.Id);

        /// <summary>
        /// This property as an <see cref="IProperty"/> of owners that hold dynamic properties
        /// (<see cref="IHaveDynamicProperties"/> or <see cref="DynamicProperties"/> themselves).
        /// </summary>
        public RegisteredProperty Property => _property ??= new RegisteredProperty(this);

        /// <summary>Checks and coerces a value to be set.</summary>
        internal object Coerce(object value)
        {
            if (CoerceValue != null)
            {
                value = CoerceValue(value);
            }
            if (value != null && PropertyValueType != typeof(object) && !PropertyValueType.IsInstanceOfType(value))
            {
                value = TypeHelper.ConvertTo(value, PropertyValueType);
            }
            if (value == null && PropertyValueType.IsValueType && Nullable.GetUnderlyingType(PropertyValueType) == null)
            {
                throw new ArgumentNullException(nameof(value), $"The dynamic property {Name} holds {PropertyValueType} values.");
            }
            return value;
        }

        public override string ToString() => Name;

        #region IProperty

        string IProperty.Id => Property.Id;

        string IProperty.Path => Property.Path;

        string IProperty.ObservingPath => Property.ObservingPath;

        bool IProperty.IsValidOwner(object owner) => Property.IsValidOwner(owner);

        Type IProperty.ValueType(object owner) => PropertyValueType;

        object IProperty.DefaultValue(object owner) => DefaultValue;

        bool IProperty.IsReadOnly(object owner) => Property.IsReadOnly(owner);

        bool IProperty.TryGetValue(object owner, out object value) => Property.TryGetValue(owner, out value);

        object IProperty.GetValue(object owner) => Property.GetValue(owner);

        void IProperty.SetValue(object owner, object value) => ((IProperty)Property).SetValue(owner, value);

        IProperty IProperty.CloneWithForcedMetadata(MetadataCollection metadata) => Property.CloneWithForcedMetadata(metadata);

        object IProperty.this[object owner, string context]
        {
            get => Property[owner, context];
            set => Property[owner, context] = value;
        }

        #endregion

        /// <summary>
        /// This dynamic property as an <see cref="IProperty"/>: reads and writes the value in the
        /// owner's <see cref="DynamicProperties"/>.
        /// </summary>
        public class RegisteredProperty : PropertyDefinitions.RegisteredProperty
        {
            public RegisteredProperty(DynamicProperty property)
                : base(property)
            {
            }

            public override string Path => Property.Name;

            protected override IProperty InContext(string context)
            {
                return context == null ? this : Property.ForContext(context).Property;
            }

            public override string ObservingPath => "DP." + Property.Name;

            private static DynamicProperties PropertiesOf(object owner)
            {
                return owner as DynamicProperties ?? (owner as IHaveDynamicProperties)?.DP;
            }

            public override bool IsValidOwner(object owner) => PropertiesOf(owner) != null;

            protected override Type GetOwnerType() => Property.OwnerType;

            protected override Type GetValueType(object owner) => Property.PropertyValueType;

            protected override object GetDefaultValue(object owner) => Property.DefaultValue;

            protected override bool GetIsReadOnly(object owner) => false;

            protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
            {
                var properties = PropertiesOf(owner);
                if (properties != null && properties.TryGetValue(Property, out value))
                {
                    return true;
                }
                if (throwExceptionIfNotFound && (properties == null || !Property.HasDefaultValue))
                {
                    throw new KeyNotFoundException($"The owner holds no value of {Property}.");
                }
                value = Property.DefaultValue;
                return Property.HasDefaultValue;
            }

            protected override void SetValue(object owner, object value)
            {
                var properties = PropertiesOf(owner) ?? throw new ArgumentException("The owner holds no dynamic properties.", nameof(owner));
                properties.SetValue(Property, value);
            }

            /// <summary>
            /// Reads the registered property of files of version 4 and older, which stored it by
            /// its name and owner type name.
            /// </summary>
            public class ActivatorForVersion4 : XML.IObjectActivator
            {
                public bool CanFillProperties => false;

                public object CreateObject(XML.IDeserializationData data)
                {
                    string name = data.GetPropertyValue<string>("Name");
                    Type ownerType = XML.Helper.ResolveType(data.GetPropertyValue<string>("OwnerType", null)) ?? typeof(DynamicProperties);
                    string context = data.GetPropertyValue<string>("Context", null);
                    return FromName(name, ownerType, false).ForContext(context).Property;
                }

                public void FillProperties(XML.IDeserializationData data, object item) => throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// An object that holds <see cref="DynamicProperties"/>.
    /// </summary>
    public interface IHaveDynamicProperties
    {
        DynamicProperties DP { get; }
    }
}
