namespace LorsaRa.Common.PropertyDefinitions
{
    /// <summary>
    /// Gives the properties to show for an item.
    /// </summary>
    public interface IPropertyProvider
    {
        /// <summary>True when the provider gives properties for <paramref name="item"/>.</summary>
        bool IsValid(object item);

        /// <summary>The properties of <paramref name="item"/>.</summary>
        IEnumerable<IProperty> PropertiesOf(object item);

        /// <summary>Raised when the properties given for items have changed and must be asked again.</summary>
        event EventHandler NeedDoPropertiesOf;

        /// <summary>Tells listeners that the properties must be asked again.</summary>
        void OnNeedDoPropertiesOf();
    }

    /// <summary>
    /// Makes the service that suggests values of a property on an owner.
    /// </summary>
    public interface IPropertyValueSuggestionsServiceFactory
    {
        Collections.ISuggestionsService Create(IProperty property, object owner, int limit);
    }

    /// <summary>
    /// Base of the property providers.
    /// </summary>
    public abstract class PropertyProvider : IPropertyProvider
    {
        public event EventHandler NeedDoPropertiesOf;

        public bool IsValid(object item) => item != null && DoIsValid(item);

        public IEnumerable<IProperty> PropertiesOf(object item)
        {
            var properties = new List<IProperty>();
            if (IsValid(item))
            {
                DoPropertiesOf(item, properties);
            }
            return properties;
        }

        /// <summary>Tells listeners that the properties must be asked again.</summary>
        public void OnNeedDoPropertiesOf()
        {
            NeedDoPropertiesOf?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>True when the provider gives properties for <paramref name="item"/>.</summary>
        protected abstract bool DoIsValid(object item);

        /// <summary>Adds the properties of <paramref name="item"/> to <paramref name="properties"/>.</summary>
        protected abstract void DoPropertiesOf(object item, List<IProperty> properties);
    }

    /// <summary>
    /// Gives the properties that items list in <see cref="IHaveAvailableProperties.AvailableProperties"/>.
    /// </summary>
    public class AvailablePropertiesProvider : PropertyProvider
    {
        public static readonly AvailablePropertiesProvider Instance = new AvailablePropertiesProvider();

        protected override bool DoIsValid(object item) => item is IHaveAvailableProperties;

        protected override void DoPropertiesOf(object item, List<IProperty> properties)
        {
            properties.AddRange(((IHaveAvailableProperties)item).AvailableProperties ?? Enumerable.Empty<IProperty>());
        }
    }

    /// <summary>
    /// Gives the available properties of items without those in <see cref="FilteredProperties"/>.
    /// </summary>
    public class FilteredAvailablePropertiesProvider : AvailablePropertiesProvider
    {
        private IEnumerable<IProperty> _filteredProperties = Array.Empty<IProperty>();

        /// <summary>The properties left out; setting them asks listeners to ask for the properties again.</summary>
        public IEnumerable<IProperty> FilteredProperties
        {
            get => _filteredProperties;
            set
            {
                _filteredProperties = value?.ToArray() ?? Array.Empty<IProperty>();
                OnNeedDoPropertiesOf();
            }
        }

        protected override void DoPropertiesOf(object item, List<IProperty> properties)
        {
            var filtered = new HashSet<IProperty>(_filteredProperties);
            properties.AddRange((((IHaveAvailableProperties)item).AvailableProperties ?? Enumerable.Empty<IProperty>()).Where(p => !filtered.Contains(p)));
        }
    }
}
