namespace LorsaRa.Common.PropertyDefinitions
{
    /// <summary>
    /// Base of the properties: subclasses say how the value is read, written and typed.
    /// </summary>
    public abstract class PropertyBase : IProperty
    {
        private MetadataCollection _metadata;

        protected PropertyBase(MetadataCollection metadata, string name)
        {
            ValidationHelper.ValidateNonNullArgument(name, nameof(name));
            _metadata = metadata ?? new MetadataCollection();
            Name = name;
        }

        public string Name { get; }

        public virtual string Path => Name;

        public virtual string ObservingPath => Path;

        public string Id => (OwnerType?.FullName ?? string.Empty) + ":" + Path;

        public Type OwnerType => GetOwnerType();

        public MetadataCollection Metadata => _metadata;

        /// <summary>Type of the owners.</summary>
        protected abstract Type GetOwnerType();

        /// <summary>Type of the value on <paramref name="owner"/>.</summary>
        protected abstract Type GetValueType(object owner);

        /// <summary>The value used when <paramref name="owner"/> holds none.</summary>
        protected abstract object GetDefaultValue(object owner);

        /// <summary>True when the value cannot be set on <paramref name="owner"/>.</summary>
        protected abstract bool GetIsReadOnly(object owner);

        /// <summary>
        /// Reads the value; when <paramref name="owner"/> holds none, returns false or throws as
        /// <paramref name="throwExceptionIfNotFound"/> says.
        /// </summary>
        protected abstract bool GetValue(object owner, out object value, bool throwExceptionIfNotFound);

        /// <summary>Writes the value.</summary>
        protected abstract void SetValue(object owner, object value);

        public virtual bool IsValidOwner(object owner)
        {
            Type ownerType = OwnerType;
            return owner != null && (ownerType == null || ownerType.IsInstanceOfType(owner));
        }

        public Type ValueType(object owner) => GetValueType(owner);

        public object DefaultValue(object owner) => GetDefaultValue(owner);

        public bool IsReadOnly(object owner) => IsReadOnlyByMetadata(owner) || GetIsReadOnly(owner);

        private bool IsReadOnlyByMetadata(object owner) => Common.Metadata.IsReadOnly.GetValue(_metadata, owner);

        public bool TryGetValue(object owner, out object value)
        {
            if (!IsValidOwner(owner))
            {
                value = null;
                return false;
            }
            return GetValue(owner, out value, false);
        }

        public object GetValue(object owner)
        {
            if (!IsValidOwner(owner))
            {
                throw new ArgumentException($"{owner?.GetType().ToString() ?? "null"} is not an owner of the property {Name}.", nameof(owner));
            }
            GetValue(owner, out object value, true);
            return value;
        }

        void IProperty.SetValue(object owner, object value)
        {
            if (!IsValidOwner(owner))
            {
                throw new ArgumentException($"{owner?.GetType().ToString() ?? "null"} is not an owner of the property {Name}.", nameof(owner));
            }
            if (GetIsReadOnly(owner))
            {
                throw new InvalidOperationException($"The property {Name} is read-only.");
            }
            SetValue(owner, value);
        }

        public object this[object owner, string context = null]
        {
            get
            {
                var property = InContext(context);
                return property.TryGetValue(owner, out object value) ? value : property.DefaultValue(owner);
            }
            set => InContext(context).SetValue(owner, value);
        }

        /// <summary>The value of <paramref name="owner"/>, or <paramref name="defaultValue"/> when it has none (as AlvoNor.Core reads flow limits).</summary>
        public object this[object owner, object defaultValue] => TryGetValue(owner, out object value) ? value : defaultValue;

        /// <summary>The property that reads and writes the values of <paramref name="context"/>; this one by default.</summary>
        protected virtual IProperty InContext(string context) => this;

        public IProperty CloneWithForcedMetadata(MetadataCollection metadata)
        {
            var clone = (PropertyBase)MemberwiseClone();
            clone._metadata = metadata ?? new MetadataCollection();
            return clone;
        }

        public override string ToString() => Path;
    }

    /// <summary>
    /// A property of owners of one type, written by subclasses.
    /// </summary>
    public abstract class Property : PropertyBase
    {
        private readonly Type _ownerType;
        private readonly string _path;

        protected Property(string name, string path, Type type, MetadataCollection metadata = null)
            : base(metadata, name)
        {
            _path = path;
            _ownerType = type;
        }

        protected Property(string name, Type type)
            : this(name, null, type, null)
        {
        }

        public override string Path => _path ?? Name;

        protected override Type GetOwnerType() => _ownerType;
    }

    /// <summary>
    /// A placeholder property with no value: it keeps a place (and metadata) in a list of
    /// properties where an owner has nothing to show.
    /// </summary>
    public class EmptyProperty : PropertyBase
    {
        /// <summary>A shared empty property.</summary>
        public static readonly EmptyProperty Instance = new EmptyProperty();

        public EmptyProperty()
            : this(new MetadataCollection())
        {
        }

        public EmptyProperty(MetadataCollection metadata)
            : base(metadata, nameof(EmptyProperty))
        {
        }

        /// <summary>An empty property named <paramref name="name"/>, with metadata of its own.</summary>
        public EmptyProperty(string name)
            : base(new MetadataCollection(), name)
        {
        }

        public override bool IsValidOwner(object owner) => true;

        protected override Type GetOwnerType() => typeof(object);

        protected override Type GetValueType(object owner) => typeof(object);

        protected override object GetDefaultValue(object owner) => null;

        protected override bool GetIsReadOnly(object owner) => true;

        protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
        {
            value = null;
            return true;
        }

        protected override void SetValue(object owner, object value) => throw new NotSupportedException();
    }
}
