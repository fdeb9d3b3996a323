namespace LorsaRa.Common.PropertyDefinitions
{
    /// <summary>
    /// Describes one property of owner objects: how to read and write its value on an owner, its
    /// value type and its metadata (name, group, format ...).
    /// </summary>
    public interface IProperty
    {
        /// <summary>Name of the property.</summary>
        string Name { get; }

        /// <summary>Identifier: the owner type and the path.</summary>
        string Id { get; }

        /// <summary>Path from the owner to the value, e.g. "Data.Width" for a sub-property.</summary>
        string Path { get; }

        /// <summary>Path whose change notifications announce a change of the value.</summary>
        string ObservingPath { get; }

        /// <summary>Type of the owners.</summary>
        Type OwnerType { get; }

        /// <summary>Metadata of the property.</summary>
        MetadataCollection Metadata { get; }

        /// <summary>True when the property can be read on <paramref name="owner"/>.</summary>
        bool IsValidOwner(object owner);

        /// <summary>Type of the value on <paramref name="owner"/> (on any owner when null).</summary>
        Type ValueType(object owner);

        /// <summary>The value used when <paramref name="owner"/> holds none.</summary>
        object DefaultValue(object owner);

        /// <summary>True when the value cannot be set on <paramref name="owner"/>.</summary>
        bool IsReadOnly(object owner);

        /// <summary>Reads the value; false when <paramref name="owner"/> holds none.</summary>
        bool TryGetValue(object owner, out object value);

        /// <summary>Reads the value; throws when <paramref name="owner"/> is not a valid owner.</summary>
        object GetValue(object owner);

        /// <summary>Writes the value; throws when the property is read-only.</summary>
        void SetValue(object owner, object value);

        /// <summary>
        /// The value on <paramref name="owner"/> in <paramref name="context"/> (null: the
        /// context-independent value); properties without contexts ignore the context.
        /// </summary>
        object this[object owner, string context = null] { get; set; }

        /// <summary>A copy of this property that uses <paramref name="metadata"/> instead of its own.</summary>
        IProperty CloneWithForcedMetadata(MetadataCollection metadata);
    }

    /// <summary>
    /// An object that lists the properties it offers for editing and display.
    /// </summary>
    public interface IHaveAvailableProperties
    {
        IEnumerable<IProperty> AvailableProperties { get; }
    }
}
