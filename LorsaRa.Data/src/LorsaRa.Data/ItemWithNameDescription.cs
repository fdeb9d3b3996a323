/*
 * Gives an item two multi-culture texts, a name and a description. They are exposed both as normal
 * properties and as reflection-based property descriptors whose display names are resource keys.
 * The setters go through the base SetValue along with a flag telling whether the value really
 * changed. Saving writes both texts after the base data; loading reads them back, and a missing
 * text becomes null.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

namespace LorsaRa.Data
{
    /// <summary>
    /// An item with a name and a description, both multi-culture texts.
    /// </summary>
    public abstract class ItemWithNameDescription : Item
    {
        #region Definitions

        /// <summary>
        /// Built once in the static constructor and appended in AvailableProperties, so every
        /// subclass lists the name and the description after the base item's properties.
        /// </summary>
        public static readonly IProperty NameProperty;

        public static readonly IProperty DescriptionProperty;

        static ItemWithNameDescription()
        {
            NameProperty = new ReflectionProperty(typeof(ItemWithNameDescription), nameof(Name));
            // The display name is stored as a resource key to be resolved later, not as fixed
            // text.
            Metadata.Name[NameProperty.Metadata] = new ResourceValue<string>("Item_Name");
            DescriptionProperty = new ReflectionProperty(typeof(ItemWithNameDescription), nameof(Description));
            Metadata.Name[DescriptionProperty.Metadata] = new ResourceValue<string>("Item_Description");
        }

        #endregion

        #region Fields

        private IMultiCulture<string> _name;
        private IMultiCulture<string> _description;

        #endregion

        #region Properties

        public IMultiCulture<string> Name
        {
            get => _name;
            // The static object Equals also handles either value being null, so setting null over
            // null reports no change.
            set => SetValue(nameof(Name), !Equals(_name, value), value, ref _name);
        }

        public IMultiCulture<string> Description
        {
            get => _description;
            set => SetValue(nameof(Description), !Equals(_description, value), value, ref _description);
        }

        public override IEnumerable<IProperty> AvailableProperties
        {
            // Concatenation keeps the base properties first and adds the name and the description
            // in that order.
            get { return base.AvailableProperties.Concat(new[] { NameProperty, DescriptionProperty }); }
        }

        #endregion

        #region Methods

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddReferenceType(Name, nameof(Name));
            data.AddReferenceType(Description, nameof(Description));
        }

        public override string ToString()
        {
            // Falls back to the base text when there is no name or when its current-culture text
            // is null.
            return Name?.Current ?? base.ToString();
        }

        #endregion

        #region Class Activator

        public new abstract class Activator : Item.Activator
        {
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                ItemWithNameDescription target = (ItemWithNameDescription)item;
                // A text that was not stored becomes null and goes through the setter like any
                // other value.
                target.Name = data.GetPropertyValue<IMultiCulture<string>>(nameof(Name), null);
                target.Description = data.GetPropertyValue<IMultiCulture<string>>(nameof(Description), null);
            }
        }

        #endregion
    }
}
