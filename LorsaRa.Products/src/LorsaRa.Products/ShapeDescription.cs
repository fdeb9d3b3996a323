using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;

namespace LorsaRa.Products
{
    /// <summary>
    /// Base of the descriptions of the shapes of products: a subclass holds the lettered
    /// dimensions (A, B, D1 ...) of a drawing, shown by the images in
    /// <see cref="ShapesAppearances"/>.
    /// </summary>
    public abstract class ShapeDescription : NotifyPropertyChange, ISerializable, IHaveAvailableProperties
    {
        #region Fields

        private ImageAppearance[] _shapesAppearances;

        #endregion

        #region Constructors

        protected ShapeDescription(params ImageAppearance[] shapesAppearances)
        {
            _shapesAppearances = shapesAppearances ?? Array.Empty<ImageAppearance>();
        }

        protected ShapeDescription(IEnumerable<ImageAppearance> shapesAppearances)
            : this(shapesAppearances?.ToArray())
        {
        }

        #endregion

        #region Properties

        /// <summary>The drawings whose letters the dimensions are.</summary>
        public ImageAppearance[] ShapesAppearances => _shapesAppearances;

        /// <summary>The dimensions shown to the user; none by default.</summary>
        public virtual IEnumerable<IProperty> AvailableProperties => Enumerable.Empty<IProperty>();

        #endregion

        #region Methods

        /// <summary>
        /// The property <paramref name="name"/> of the shapes <typeparamref name="T"/>: a length
        /// shown in millimetres under the dimensions group, named by its letter.
        /// </summary>
        public static IProperty CreateProperty<T>(string name)
            where T : ShapeDescription
        {
            var property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<T>(name, true, false, new InvariantValue<string>(name));
            Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Dimensions;
            return property;
        }

        /// <summary>
        /// Sets <paramref name="field"/> and reports the change when the value differs from the
        /// field's.
        /// </summary>
        protected bool SetValue<T>(string propertyName, T value, ref T field, bool registerSubChange = true)
        {
            return SetValue(propertyName, !EqualityComparer<T>.Default.Equals(value, field), value, ref field, registerSubChange);
        }

        public virtual void Serialize(ISerializationData data)
        {
            if (_shapesAppearances.Length > 0)
            {
                data.AddArray(_shapesAppearances, nameof(ShapesAppearances), true, SerializationType.Reference);
            }
        }

        protected override object DoClone(object context)
        {
            var clone = (ShapeDescription)base.DoClone(context);
            // The images are catalogue data shared by all copies.
            clone._shapesAppearances = _shapesAppearances;
            return clone;
        }

        #endregion

        #region Class Activator

        /// <summary>
        /// Builds a shape back; a subclass creates it and reads its dimensions after the base.
        /// </summary>
        public abstract class Activator : IObjectActivator
        {
            public virtual bool CanFillProperties => true;

            public abstract object CreateObject(IDeserializationData data);

            public virtual void FillProperties(IDeserializationData data, object item)
            {
                var shape = (ShapeDescription)item;
                if (data.GetPropertyValue(nameof(ShapesAppearances), null) is System.Collections.IEnumerable appearances)
                {
                    shape._shapesAppearances = appearances.OfType<ImageAppearance>().ToArray();
                }
            }
        }

        #endregion
    }
}
