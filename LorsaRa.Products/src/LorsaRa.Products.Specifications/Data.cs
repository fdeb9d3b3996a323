using LorsaRa.Common;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// Base of the data of specifications: it reports its changes (and those of the objects it
    /// registers) to the specification that holds it, lists its properties, stores and clones
    /// itself.
    /// </summary>
    public abstract class Data : NotifyPropertyChange, ISerializable, IHaveAvailableProperties
    {
        #region Properties

        /// <summary>The specification that holds the data, or null.</summary>
        public ISpecification Specification { get; set; }

        /// <summary>The properties of the data shown to the user; none by default.</summary>
        public virtual IEnumerable<IProperty> AvailableProperties => Enumerable.Empty<IProperty>();

        #endregion

        #region Methods

        /// <summary>
        /// Sets <paramref name="field"/> and reports the change when the value differs from the
        /// field's.
        /// </summary>
        protected bool SetValue<T>(string propertyName, T value, ref T field, bool registerSubChange = true)
        {
            return SetValue(propertyName, !EqualityComparer<T>.Default.Equals(value, field), value, ref field, registerSubChange);
        }

        /// <summary>Starts or stops passing on the changes of <paramref name="sub"/> as changes of <paramref name="data"/>.</summary>
        public new void RegisterSubChange(bool register, object sub, object data) => base.RegisterSubChange(register, sub, data);

        public virtual void Serialize(ISerializationData data)
        {
        }

        /// <summary>The copy belongs to no specification until one takes it.</summary>
        protected override object DoClone(object context)
        {
            var clone = (Data)base.DoClone(context);
            clone.Specification = null;
            return clone;
        }

        #endregion

        #region Class Activator

        /// <summary>Builds data back; a subclass creates it and reads its values.</summary>
        public abstract class Activator : IObjectActivator
        {
            public virtual bool CanFillProperties => true;

            public abstract object CreateObject(IDeserializationData data);

            public virtual void FillProperties(IDeserializationData data, object item)
            {
            }
        }

        #endregion
    }
}
