using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF.PropertyDefinitions
{
    /// <summary>
    /// Structure is read only. Uses to specify Owner, Context when value were edited in UI.
    /// </summary>
    public struct DataTemplateInput
    {
        /// <param name="property">property to specify</param>
        /// <param name="owner">owner property</param>
        /// <param name="context">context where DataTemplate will be used. This value available as ShowMetadata.CurrentContext property.</param>
        /// <param name="showQuality">Used by <see cref="ShowMetadata"/> specify for selecting show metadata.</param>
        /// <param name="createBindingWithPath">True, If need bind value ti property.Path relative owner property. False, if need only pre set DataContext to owner, and others binding be make manually.</param>
        public DataTemplateInput(IProperty property, object owner, string context, bool showQuality, bool createBindingWithPath)
        {
            // Property is required because GetBindingPath reads Property.Path; owner and context
            // may be null.
            ValidationHelper.ValidateNonNullArgument(property, "property");
            Property = property;
            Owner = owner;
            Context = context;
            ShowQuality = showQuality;
            CreateBindingWithPath = createBindingWithPath;
        }

        /// <summary>
        /// Property for edit
        /// </summary>
        public IProperty Property
        {
            // Setters are private, so values are fixed once built; a default struct still leaves
            // Property null.
            get; private set;
        }

        /// <summary>
        /// Owner property for the specifying property.
        /// </summary>
        public object Owner
        {
            get; private set;
        }

        /// <summary>
        /// Context where <see cref="PropertyCellContentControl"/> used.
        /// Default context is "View" and "Manage"
        /// </summary>
        public string Context
        {
            get; private set;
        }

        /// <summary>
        /// Whether to invalidate value in <see cref="ShowMetadata"/> selecting.
        /// </summary>
        public bool ShowQuality
        {
            get; private set;
        }

        /// <summary>
        /// Whether to need binding property.Path relative owner. Property value availables as ContentControl.Content, and own DataContext is Owner;
        /// </summary>
        public bool CreateBindingWithPath
        {
            // When false, GetBindingPath gives null and bindings to the owner must be made by
            // hand.
            get; private set;
        }

        /// <summary>
        /// Get binding path for ControlCell. It returns Null if CreateBindingWithPath is False.
        /// </summary>
        /// <returns></returns>
        public string GetBindingPath()
        {
            // A null path means the caller binds to the whole owner rather than to a sub-property.
            if (CreateBindingWithPath)
            {
                return Property.Path;
            }
            else
            {
                return null;
            }
        }
    }
}
