using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LorsaRa.Common.WPF
{
    /// <summary>
    /// The metadata keys of properties that only a WPF view uses: how a value is bound, checked,
    /// converted and shown.
    /// </summary>
    public static class Metadata
    {
        /// <summary>Rule that checks a value typed in an editor.</summary>
        public static readonly IMetadataKey<string, ValidationRule> ValidationRule = new StringMetadataKey<ValidationRule>(nameof(ValidationRule));

        /// <summary>Converter between the stored value and the value shown and edited.</summary>
        public static readonly IMetadataKey<string, IValueConverter> ValueConverter = new StringMetadataKey<IValueConverter>(nameof(ValueConverter));

        /// <summary>Template that shows the value.</summary>
        public static readonly IMetadataKey<string, DataTemplate> ViewerTemplate = new StringMetadataKey<DataTemplate>(nameof(ViewerTemplate));

        /// <summary>Template that edits the value in place.</summary>
        public static readonly IMetadataKey<string, DataTemplate> EditorTemplate = new StringMetadataKey<DataTemplate>(nameof(EditorTemplate));

        /// <summary>Template that edits the value by assigning a new one.</summary>
        public static readonly IMetadataKey<string, DataTemplate> AssigningEditorTemplate = new StringMetadataKey<DataTemplate>(nameof(AssigningEditorTemplate));

        /// <summary>Template of the suggested values.</summary>
        public static readonly IMetadataKey<string, DataTemplate> SuggestionsTemplate = new StringMetadataKey<DataTemplate>(nameof(SuggestionsTemplate));

        /// <summary>Resources copied to the control that shows the property.</summary>
        public static readonly IMetadataKey<string, ResourceDictionary> Resources = new StringMetadataKey<ResourceDictionary>(nameof(Resources));

        /// <summary>Binding used for the value instead of one built from the property's path.</summary>
        public static readonly IMetadataKey<string, BindingBase> ValueBinding = new StringMetadataKey<BindingBase>(nameof(ValueBinding));
    }
}
