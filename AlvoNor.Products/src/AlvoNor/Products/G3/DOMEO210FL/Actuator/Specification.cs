/*
 * Actuator specification that narrows Data to this namespace's Actuator Data type and supplies no
 * 3D appearance factory. Its Activator creates instances with the parameterless constructor.
 */
using System;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DOMEO210FL.Actuator
{
    /// <summary>
    /// Expanded actuator specification class.
    /// </summary>
    public class Specification : LorsaRa.Products.Electrical.Components.Actuator.Specification
    {
        #region Public Properties

        /// <inheritdoc />
        public new Data Data
        {
            // The as-cast returns null when the base holds data of another type; the setter stores
            // any value unchanged in the base.
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <inheritdoc />
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
        {
            // Null means no 3D model factory is available for this specification.
            return null;
        }

        #endregion Protected Methods

        /// <summary>
        /// Defines an activator used to create and deserialize instances of <see cref="Specification" />.
        /// </summary>
        public new class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            #region Public Methods

            /// <inheritdoc />
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }

            #endregion Public Methods
        }
    }
}
