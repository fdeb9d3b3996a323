/*
 * Adds a shape description to the specification data of electrical components. It lists the shape
 * as an extra available property and writes it as a reference under its own name. Clones and
 * deserialized items each get their own registered shape. Actuator.Data listens both for this
 * property being replaced and for changes inside the shape, and recomputes port regions from them.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;

namespace LorsaRa.Products.Electrical.Components
{
    /// <summary>
    /// Base of the data of electrical components: the shape that gives the component's size
    /// (see <see cref="Actuator.Data"/>).
    /// </summary>
    public abstract class Data : Specifications.Data
    {
        #region Definitions

        public static readonly IProperty ShapeDescriptionProperty = PropertyHelper.PropertyOf<Data>(nameof(ShapeDescription), false, true, new ResourceValue<string>("Data_ShapeDescription"));

        #endregion

        #region Fields

        /// <summary>
        /// Null until it is set or read, and the activator also leaves it null when no shape is
        /// stored.
        /// </summary>
        private ShapeDescription _shapeDescription;

        #endregion

        #region Properties

        /// <summary>The shape whose dimensions give the component's size.</summary>
        public ShapeDescription ShapeDescription
        {
            get => _shapeDescription;
            set => SetValue(nameof(ShapeDescription), !ReferenceEquals(value, _shapeDescription), value, ref _shapeDescription, true);
        }

        /// <summary>
        /// Appends the shape to the base's properties so it is listed alongside them.
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties => base.AvailableProperties.Concat(new[] { ShapeDescriptionProperty });

        #endregion

        #region Methods

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddReferenceType(_shapeDescription, nameof(ShapeDescription));
        }

        protected override object DoClone(object context)
        {
            var clone = (Data)base.DoClone(context);
            // The clone gets a copy made with the same context and listens to it, so edits to the
            // clone's shape are reported by the clone.
            clone._shapeDescription = LorsaRa.Common.Helper.CloneWithContext(_shapeDescription, context);
            clone.RegisterSubChange(true, clone._shapeDescription, nameof(ShapeDescription));
            return clone;
        }

        #endregion

        #region Class Activator

        public new abstract class Activator : Specifications.Data.Activator
        {
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                var target = (Data)item;
                // Unhook the current shape before replacing it. Unlike the shaft port data there
                // is no fallback, so a missing or mistyped value clears the shape.
                target.RegisterSubChange(false, target._shapeDescription, nameof(ShapeDescription));
                target._shapeDescription = data.GetPropertyValue(nameof(ShapeDescription), null) as ShapeDescription;
                target.RegisterSubChange(true, target._shapeDescription, nameof(ShapeDescription));
            }
        }

        #endregion
    }
}
