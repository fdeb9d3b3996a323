/*
 * Holds the shaft port's data for actuators and keeps its regions in step with the shape from the
 * components' base data. UpdatePortRegions, which derived classes implement along with the
 * dimensions, runs after a new shape, after a port-moving change inside the current shape, and
 * after each deserialization. Cloning registers the clone's copy of the port data, and
 * deserialization unregisters the old object before registering the new one, so changes are
 * reported under ShaftPortData.
 */
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

namespace LorsaRa.Products.Electrical.Components.Actuator
{
    /// <summary>
    /// Base of the data of actuators: the shape (<see cref="Components.Data"/>), the shaft port
    /// and the overall dimensions (negative when unknown).
    /// </summary>
    public abstract class Data : Components.Data
    {
        #region Fields

        /// <summary>
        /// Starts non-null so the constructor can register it and deserialization has a fallback
        /// when no port data is stored.
        /// </summary>
        private PortData _shaftPortData = new PortData();

        #endregion

        #region Constructors

        protected Data()
        {
            RegisterSubChange(true, _shaftPortData, nameof(ShaftPortData));
        }

        #endregion

        #region Properties

        /// <summary>The data of the shaft port.</summary>
        public PortData ShaftPortData
        {
            get => _shaftPortData;
            set => SetValue(nameof(ShaftPortData), !ReferenceEquals(value, _shaftPortData), value, ref _shaftPortData, true);
        }

        /// <summary>
        /// Negative means unknown, and Specification.SetToOwner then leaves the owner's dimension
        /// as it is.
        /// </summary>
        public abstract double Width { get; }

        public abstract double Height { get; }

        public abstract double Depth { get; }

        #endregion

        #region Methods

        /// <summary>Sets the region of the shaft port from the shape.</summary>
        public abstract void UpdatePortRegions();

        /// <summary>True when a change of the shape's property <paramref name="propertyName"/> moves the ports.</summary>
        protected abstract bool NeedToUpdatePortRegions(string propertyName);

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
            if (propertyName == nameof(ShapeDescription))
            {
                UpdatePortRegions();
            }
        }

        protected override void OnSubChanged(object sender, EventArgs e, object data)
        {
            base.OnSubChanged(sender, e, data);
            // Only changes inside the current shape count, and only those the derived class says
            // move the ports, so shape edits that don't move the ports skip the recomputation.
            if (ReferenceEquals(sender, ShapeDescription) && NeedToUpdatePortRegions(LorsaRa.Common.Events.Helper.PropertyName(e)))
            {
                UpdatePortRegions();
            }
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddReferenceType(_shaftPortData, nameof(ShaftPortData));
        }

        protected override object DoClone(object context)
        {
            var clone = (Data)base.DoClone(context);
            clone._shaftPortData = LorsaRa.Common.Helper.CloneWithContext(_shaftPortData, context);
            clone.RegisterSubChange(true, clone._shaftPortData, nameof(ShaftPortData));
            return clone;
        }

        #endregion

        #region Class Activator

        public new abstract class Activator : Components.Data.Activator
        {
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                var target = (Data)item;
                // Unregister the constructor's port data before replacing it, so the discarded
                // object no longer reports changes to this item. If no PortData was stored, the
                // same object is registered again.
                target.RegisterSubChange(false, target._shaftPortData, nameof(ShaftPortData));
                target._shaftPortData = data.GetPropertyValue(nameof(ShaftPortData), null) as PortData ?? target._shaftPortData;
                target.RegisterSubChange(true, target._shaftPortData, nameof(ShaftPortData));
                // The base filling has already read the shape, so the port regions are recomputed
                // from it here.
                target.UpdatePortRegions();
            }
        }

        #endregion
    }
}
