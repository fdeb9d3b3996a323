using System;
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.DOMEO210FL.Filter
{
    /// <summary>
    ///  Expanded filter specification class.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification
    {
        #region Protected Methods

        /// <inheritdoc />
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // Returns no 3D model factory, so the filter has no model of its own inside the unit.
            return null;
        }

        #endregion Protected Methods
        /// <summary>
        /// Defines an activator used to create and deserialize instances of <see cref="Specification" />.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
        {
            #region Public Methods

            /// <inheritdoc />
            public override object CreateObject(IDeserializationData data)
            {
                // Created empty; the base activator fills the rest when loading.
                return new Specification();
            }

            #endregion Public Methods
        }
    }
}
