namespace LorsaRa.Common
{
    /// <summary>
    /// The shared metadata keys of properties: how a property is named, grouped, formatted and
    /// edited. Each key is one instance, so every lookup uses the same key.
    /// </summary>
    public static class Metadata
    {
        /// <summary>Display name of the property.</summary>
        /// <remarks>A text or an <see cref="Collections.IMultiCulture{T}"/> of texts.</remarks>
        public static readonly IMetadataKey<string, object> Name = new StringMetadataKey<object>(nameof(Name));

        /// <summary>Group the property is shown in: a text, a multi-culture text or any group object.</summary>
        public static readonly IMetadataKey<string, object> Group = new StringMetadataKey<object>(nameof(Group));

        /// <summary>The property cannot be set.</summary>
        public static readonly IMetadataKey<string, bool> IsReadOnly = new StringMetadataKey<bool>(nameof(IsReadOnly), false);

        /// <summary>The value object itself cannot be edited (its sub-properties are read-only).</summary>
        public static readonly IMetadataKey<string, bool> IsReadOnlyValue = new StringMetadataKey<bool>(nameof(IsReadOnlyValue), false);

        /// <summary>The value can be read but not replaced through an editor.</summary>
        public static readonly IMetadataKey<string, bool> IsReadOnlyValueAccess = new StringMetadataKey<bool>(nameof(IsReadOnlyValueAccess), false);

        /// <summary>The property is enabled for editing.</summary>
        public static readonly IMetadataKey<string, bool> IsEnabled = new StringMetadataKey<bool>(nameof(IsEnabled), true);

        /// <summary>The quality (unit) the value is stored in.</summary>
        public static readonly IMetadataKey<string, Qualities.IQuality> Quality = new StringMetadataKey<Qualities.IQuality>(nameof(Quality));

        /// <summary>The quality (unit) the value is shown in.</summary>
        public static readonly IMetadataKey<string, Qualities.IQuality> DisplayQuality = new StringMetadataKey<Qualities.IQuality>(nameof(DisplayQuality));

        /// <summary>Number format string, e.g. "F1".</summary>
        public static readonly IMetadataKey<string, string> NumberFormat = new StringMetadataKey<string>(nameof(NumberFormat));

        /// <summary>Step of an up/down change of a number.</summary>
        public static readonly IMetadataKey<string, double> StepChange = new StringMetadataKey<double>(nameof(StepChange), 1.0);

        /// <summary>Validator of a new value.</summary>
        public static readonly IMetadataKey<string, MVVM.Validation.IValueValidator> ValueValidator = new StringMetadataKey<MVVM.Validation.IValueValidator>(nameof(ValueValidator));

        /// <summary>Delay in milliseconds before an edited value is written back.</summary>
        public static readonly IMetadataKey<string, int> BindingDelay = new StringMetadataKey<int>(nameof(BindingDelay), 0);

        /// <summary>Path used to sort values of the property.</summary>
        public static readonly IMetadataKey<string, string> SortPath = new StringMetadataKey<string>(nameof(SortPath));

        /// <summary>Values of the property can be sorted.</summary>
        public static readonly IMetadataKey<string, bool> IsSortable = new StringMetadataKey<bool>(nameof(IsSortable), true);

        /// <summary>Input mask of a text value.</summary>
        public static readonly IMetadataKey<string, string> Mask = new StringMetadataKey<string>(nameof(Mask));

        /// <summary>Makes the service that suggests values of the property.</summary>
        public static readonly IMetadataKey<string, PropertyDefinitions.IPropertyValueSuggestionsServiceFactory> SuggestionsServiceFactory = new StringMetadataKey<PropertyDefinitions.IPropertyValueSuggestionsServiceFactory>(nameof(SuggestionsServiceFactory));

        /// <summary>Largest number of suggestions offered.</summary>
        public static readonly IMetadataKey<string, int> SuggestionsLimit = new StringMetadataKey<int>(nameof(SuggestionsLimit), 10);
    }

    /// <summary>
    /// The metadata keys whose values depend on the type of the owners.
    /// </summary>
    public static class Metadata<T>
    {
        /// <summary>The condition that filters the owners by the property's value.</summary>
        public static readonly IMetadataKey<string, Conditions.ICondition<T>> Condition = new StringMetadataKey<Conditions.ICondition<T>>(nameof(Condition));
    }

    /// <summary>
    /// Shortcuts that read and set the common metadata values of a property.
    /// </summary>
    public static class MetadataCollectionHelper
    {
        /// <summary>The display name.</summary>
        public static object Name(this MetadataCollection metadata) => Metadata.Name[metadata];

        /// <summary>Sets the display name; returns the collection.</summary>
        public static MetadataCollection Name(this MetadataCollection metadata, object name) => Set(metadata, Metadata.Name, name);

        /// <summary>The group.</summary>
        public static object Group(this MetadataCollection metadata) => Metadata.Group[metadata];

        /// <summary>Sets the group; returns the collection.</summary>
        public static MetadataCollection Group(this MetadataCollection metadata, object group) => Set(metadata, Metadata.Group, group);

        /// <summary>The number format.</summary>
        public static string NumberFormat(this MetadataCollection metadata) => Metadata.NumberFormat[metadata];

        /// <summary>Sets the number format; returns the collection.</summary>
        public static MetadataCollection NumberFormat(this MetadataCollection metadata, string format) => Set(metadata, Metadata.NumberFormat, format);

        /// <summary>The quality the value is stored in.</summary>
        public static Qualities.IQuality Quality(this MetadataCollection metadata) => Metadata.Quality[metadata];

        /// <summary>Sets the quality the value is stored in; returns the collection.</summary>
        public static MetadataCollection Quality(this MetadataCollection metadata, Qualities.IQuality quality) => Set(metadata, Metadata.Quality, quality);

        /// <summary>The quality the value is shown in.</summary>
        public static Qualities.IQuality DisplayQuality(this MetadataCollection metadata) => Metadata.DisplayQuality[metadata];

        /// <summary>Sets the quality the value is shown in; returns the collection.</summary>
        public static MetadataCollection DisplayQuality(this MetadataCollection metadata, Qualities.IQuality quality) => Set(metadata, Metadata.DisplayQuality, quality);

        /// <summary>True when the property cannot be set.</summary>
        public static bool IsReadOnly(this MetadataCollection metadata) => Metadata.IsReadOnly[metadata];

        /// <summary>Sets whether the property cannot be set; returns the collection.</summary>
        public static MetadataCollection IsReadOnly(this MetadataCollection metadata, bool isReadOnly) => Set(metadata, Metadata.IsReadOnly, isReadOnly);

        private static MetadataCollection Set<TValue>(MetadataCollection metadata, IMetadataKey<string, TValue> key, TValue value)
        {
            key.SetValue(metadata, value);
            return metadata;
        }
    }
}
