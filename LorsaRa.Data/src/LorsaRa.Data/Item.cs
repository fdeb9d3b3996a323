using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

namespace LorsaRa.Data
{
    /// <summary>
    /// Base of the stored items: an object with an identifier and dynamic properties that reports
    /// its changes, lists its properties and stores itself.
    /// </summary>
    public abstract class Item : NotifyPropertyChange, ISerializable, IHaveAvailableProperties, IHaveDynamicProperties
    {
        #region Definitions

        public static readonly IProperty IdProperty;

        static Item()
        {
            IdProperty = new ReflectionProperty(typeof(Item), nameof(Id));
            Metadata.Name[IdProperty.Metadata] = new ResourceValue<string>("Item_Id");
        }

        #endregion

        #region Fields

        private Guid _id;
        private DynamicProperties _dp;

        #endregion

        #region Properties

        public Guid Id
        {
            get => _id;
            set => SetValue(nameof(Id), _id != value, value, ref _id, false);
        }

        /// <summary>
        /// The dynamic properties of the item, made on first use; their changes are reported as
        /// "DP.Property".
        /// </summary>
        public DynamicProperties DP
        {
            get
            {
                if (_dp == null)
                {
                    _dp = new DynamicProperties();
                    RegisterSubChange(true, _dp, nameof(DP));
                }
                return _dp;
            }
        }

        /// <summary>
        /// The value of a dynamic property; setting it reports the change.
        /// </summary>
        public object this[DynamicProperty property]
        {
            get => DP[property];
            set => DP[property] = value;
        }

        public virtual IEnumerable<IProperty> AvailableProperties
        {
            get { yield return IdProperty; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when there is no item.
        /// </summary>
        public static bool IsNull(Item item)
        {
            return item == null;
        }

        /// <summary>
        /// True when there is an item.
        /// </summary>
        public static bool IsNotNull(Item item)
        {
            return item != null;
        }

        /// <summary>
        /// The value of a dynamic property as <typeparamref name="T"/>.
        /// </summary>
        public T Value<T>(DynamicProperty property)
        {
            return DP.Value<T>(property);
        }

        /// <summary>
        /// Sets the value of a dynamic property without reporting the change.
        /// </summary>
        public void SetValueFast(DynamicProperty property, object value)
        {
            DP.SetValueFast(property, value);
        }

        public virtual void Serialize(ISerializationData data)
        {
            data.AddValueType(Id, nameof(Id));
            if (_dp != null && _dp.Count > 0)
            {
                data.AddReferenceType(_dp, nameof(DP));
            }
        }

        /// <summary>
        /// The copy gets its own copy of the dynamic properties.
        /// </summary>
        protected override object DoClone(object context)
        {
            Item clone = (Item)base.DoClone(context);
            clone._dp = _dp == null ? null : _dp.CloneWithContext(context);
            clone.RegisterSubChange(true, clone._dp, nameof(DP));
            return clone;
        }

        #endregion

        #region Class Activator

        /// <summary>
        /// Builds an item back: <see cref="CreateObject"/> makes it and <see cref="FillProperties"/>
        /// sets the stored values.
        /// </summary>
        public abstract class Activator : IObjectActivator
        {
            public virtual bool CanFillProperties => true;

            public abstract object CreateObject(IDeserializationData data);

            public virtual void FillProperties(IDeserializationData data, object item)
            {
                Item target = (Item)item;
                target.Id = data.GetPropertyValue(nameof(Id), Guid.Empty);
                data.GetPropertyValue<DynamicProperties>(nameof(DP), null)?.CopyTo(target.DP);
            }
        }

        #endregion
    }
}
