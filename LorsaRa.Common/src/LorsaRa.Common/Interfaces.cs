using System.ComponentModel;

namespace LorsaRa.Common
{
    /// <summary>An object with a name.</summary>
    public interface IName
    {
        string Name { get; }
    }

    /// <summary>An object with a name and a description.</summary>
    public interface INameDescription : IName
    {
        string Description { get; }
    }

    /// <summary>A name and a description.</summary>
    public class NameDescription : INameDescription
    {
        public NameDescription(string name, string description = null)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; }

        public string Description { get; }

        public override string ToString() => Name;
    }

    /// <summary>An object that holds a value.</summary>
    public interface IValue<T>
    {
        T Value { get; }
    }

    /// <summary>An object whose value can be set.</summary>
    public interface IValueWritable<T> : IValue<T>
    {
        new T Value { get; set; }
    }

    /// <summary>An object with an identifier.</summary>
    public interface IId<T>
    {
        T Id { get; }
    }

    /// <summary>An object whose identifier can be set.</summary>
    public interface IIdWritable<T> : IId<T>
    {
        new T Id { get; set; }
    }

    /// <summary>An object that belongs to an owner.</summary>
    public interface IOwner<T>
    {
        T Owner { get; }
    }

    /// <summary>An object whose owner can be set.</summary>
    public interface IOwnerWritable<T> : IOwner<T>
    {
        new T Owner { get; set; }
    }

    /// <summary>An object that can take over the state of another object of its type.</summary>
    public interface IMutable
    {
        void SetFrom(object source);
    }

    /// <summary>An object that registers weak change listeners on the values it provides for.</summary>
    public interface IRegisterWeakEventProvider
    {
        void RegisterWeakEvent(INotifyPropertyChanged value);

        void UnRegisterWeakEvent(INotifyPropertyChanged value);
    }

    /// <summary>An item and how many of it.</summary>
    public interface IItemQuantity<TItem, TQuantity>
    {
        TItem Item { get; }

        TQuantity Quantity { get; }
    }

    /// <summary>An item and a quantity that can be changed.</summary>
    public interface IItemQuantityWritable<TItem, TQuantity> : IItemQuantity<TItem, TQuantity>
    {
        new TQuantity Quantity { get; set; }
    }

    /// <summary>
    /// An item and how many of it; while anyone listens, changes of the item are passed on as
    /// "Item.Property".
    /// </summary>
    public class ItemQuantity<TItem, TQuantity> : IItemQuantity<TItem, TQuantity>, INotifyPropertyChanged
    {
        /// <summary>The property of the item.</summary>
        public static readonly PropertyDefinitions.IProperty ItemProperty = PropertyDefinitions.Helper.PropertyOf<ItemQuantity<TItem, TQuantity>>(nameof(Item), false);

        /// <summary>The property of the quantity.</summary>
        public static readonly PropertyDefinitions.IProperty QuantityProperty = PropertyDefinitions.Helper.PropertyOf<ItemQuantity<TItem, TQuantity>>(nameof(Quantity), false);

        public ItemQuantity(TItem item, TQuantity quantity)
        {
            Item = item;
            Quantity = quantity;
        }

        public TItem Item { get; }

        public TQuantity Quantity { get; }

        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                if (_propertyChanged == null && Item is INotifyPropertyChanged item)
                {
                    item.PropertyChanged += OnItemPropertyChanged;
                }
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
                if (_propertyChanged == null && Item is INotifyPropertyChanged item)
                {
                    item.PropertyChanged -= OnItemPropertyChanged;
                }
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _propertyChanged?.Invoke(this, new Events.PropertyChangedEventArgs(string.IsNullOrEmpty(e.PropertyName) ? nameof(Item) : nameof(Item) + "." + e.PropertyName, e));
        }

        public override string ToString() => $"{Quantity} × {Item}";
    }

    /// <summary>An item and how many of it, as a double.</summary>
    public class ItemQuantity<TItem> : ItemQuantity<TItem, double>
    {
        public ItemQuantity(TItem item, double quantity = 1.0)
            : base(item, quantity)
        {
        }
    }

    /// <summary>An item and a quantity that can be changed.</summary>
    public class ItemQuantityWritable<TItem, TQuantity> : IItemQuantityWritable<TItem, TQuantity>
    {
        public ItemQuantityWritable(TItem item, TQuantity quantity)
        {
            Item = item;
            Quantity = quantity;
        }

        public TItem Item { get; }

        public TQuantity Quantity { get; set; }

        public override string ToString() => $"{Quantity} × {Item}";
    }

    /// <summary>A list of items with quantities.</summary>
    public class ItemQuantityList<TItem, TQuantity> : List<IItemQuantity<TItem, TQuantity>>
    {
    }
}

namespace LorsaRa.Common
{
    /// <summary>An address with a display name.</summary>
    public interface INamedUri
    {
        string Name { get; }

        IUri Uri { get; }
    }

    /// <summary>An address with a display name, e.g. a product's data sheet.</summary>
    public class NamedUri : INamedUri, XML.ISerializable
    {
        /// <summary>The property of the name.</summary>
        public static readonly PropertyDefinitions.IProperty NameProperty = PropertyDefinitions.Helper.PropertyOf<NamedUri>(nameof(Name), false);

        /// <summary>The property of the address.</summary>
        public static readonly PropertyDefinitions.IProperty UriProperty = PropertyDefinitions.Helper.PropertyOf<NamedUri>(nameof(Uri), false);

        public NamedUri(string name, IUri uri)
        {
            Name = name;
            Uri = uri;
        }

        public string Name { get; }

        public IUri Uri { get; }

        public override string ToString() => Name ?? Uri?.Value?.ToString();

        public void Serialize(XML.ISerializationData data)
        {
            data.Add(Name, nameof(Name));
            data.AddReferenceType(Uri, nameof(Uri));
        }

        /// <summary>Builds a <see cref="NamedUri"/> back.</summary>
        public class Activator : XML.IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(XML.IDeserializationData data)
            {
                return new NamedUri(data.GetPropertyValue<string>(nameof(Name), null), data.GetPropertyValue<IUri>(nameof(Uri), null));
            }

            public void FillProperties(XML.IDeserializationData data, object item) => throw new NotSupportedException();
        }
    }

    /// <summary>An item that can be selected.</summary>
    public interface ISelected
    {
        bool IsSelected { get; }
    }

    /// <summary>An item whose selection can be changed.</summary>
    public interface ISelectedWritable : ISelected
    {
        new bool IsSelected { get; set; }
    }

    /// <summary>
    /// Thrown when a value of the enum <typeparamref name="T"/> is not one the code handles.
    /// </summary>
    public class EnumOutOfRangeException<T> : ArgumentOutOfRangeException
        where T : struct, Enum
    {
        public EnumOutOfRangeException(string paramName, T value)
            : base(paramName, value, $"{value} is not a handled value of {typeof(T).Name}.")
        {
        }
    }
}
