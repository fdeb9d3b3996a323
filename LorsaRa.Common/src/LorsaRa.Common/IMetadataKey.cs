namespace LorsaRa.Common
{
    /// <summary>
    /// A key of a value stored in a <see cref="MetadataCollection"/>. A value may be set for all
    /// owners, for one owner type (and its subtypes) and for one context.
    /// </summary>
    public interface IMetadataKey
    {
        /// <summary>Name of the key.</summary>
        string Name { get; }
    }

    /// <inheritdoc cref="IMetadataKey"/>
    public interface IMetadataKey<TContext, TValue> : IMetadataKey
    {
        /// <summary>Name of the key.</summary>
        new string Name { get; }

        /// <summary>Value returned when the collection holds none for the key.</summary>
        TValue DefaultValue { get; }

        /// <summary>The value for all owners and contexts.</summary>
        TValue this[MetadataCollection metadata] { get; set; }

        /// <summary>The value for <paramref name="owner"/> (by its type) in <paramref name="context"/>.</summary>
        TValue GetValue(MetadataCollection metadata, object owner = null, TContext context = default);

        /// <summary>The value for owners of <paramref name="ownerType"/> in <paramref name="context"/>.</summary>
        TValue GetValueForType(MetadataCollection metadata, Type ownerType = null, TContext context = default);

        /// <summary>
        /// Sets the value for owners of <paramref name="ownerType"/> (all when null) in
        /// <paramref name="context"/> (all when null).
        /// </summary>
        void SetValue(MetadataCollection metadata, TValue value, Type ownerType = null, TContext context = default);

        /// <summary>Removes the value set for <paramref name="ownerType"/> and <paramref name="context"/>.</summary>
        bool ClearValue(MetadataCollection metadata, Type ownerType = null, TContext context = default);
    }

    /// <summary>
    /// Base of the metadata keys: stores and looks up values in a <see cref="MetadataCollection"/>.
    /// </summary>
    public class MetadataKey<TContext, TValue> : IMetadataKey<TContext, TValue>
    {
        public MetadataKey(string name, TValue defaultValue = default)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(name, nameof(name));
            Name = name;
            DefaultValue = defaultValue;
        }

        public string Name { get; }

        public TValue DefaultValue { get; }

        public TValue this[MetadataCollection metadata]
        {
            get => GetValueForType(metadata, null, default);
            set => SetValue(metadata, value, null, default);
        }

        public TValue GetValue(MetadataCollection metadata, object owner = null, TContext context = default)
        {
            return GetValueForType(metadata, owner?.GetType(), context);
        }

        public TValue GetValueForType(MetadataCollection metadata, Type ownerType = null, TContext context = default)
        {
            if (metadata != null && metadata.TryGetValue(this, ownerType, context, out object value))
            {
                return (TValue)value;
            }
            return DefaultValue;
        }

        public void SetValue(MetadataCollection metadata, TValue value, Type ownerType = null, TContext context = default)
        {
            ValidationHelper.ValidateNonNullArgument(metadata, nameof(metadata));
            metadata.Set(this, ownerType, context, value);
        }

        public bool ClearValue(MetadataCollection metadata, Type ownerType = null, TContext context = default)
        {
            ValidationHelper.ValidateNonNullArgument(metadata, nameof(metadata));
            return metadata.Remove(this, ownerType, context);
        }

        public override string ToString() => Name;
    }

    /// <summary>
    /// A metadata key whose values can be restricted to string contexts.
    /// </summary>
    public class StringMetadataKey<TValue> : MetadataKey<string, TValue>
    {
        public StringMetadataKey(string name, TValue defaultValue = default)
            : base(name, defaultValue)
        {
        }
    }
}
