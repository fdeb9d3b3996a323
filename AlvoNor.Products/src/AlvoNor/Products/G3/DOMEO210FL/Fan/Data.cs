using System;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;

namespace AlvoNor.Products.G3.DOMEO210FL.Fan
{
    /// <summary>
    /// The data of a <see cref="Specification" />.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
    {
        #region Public Properties

        /// <inheritdoc />
        public override double Width
        {
            // Returns -1 for every size, so the fan reports no dimensions of its own.
            get { return -1; }
        }

        /// <inheritdoc />
        public override double Height
        {
            get { return -1; }
        }

        /// <inheritdoc />
        public override double Depth
        {
            get { return -1; }
        }

        #endregion Public Properties

        #region Methods

        /// <summary>
        /// Creates the shape description.
        /// </summary>
        /// <returns><see cref="ShapeDescription"/>.</returns>
        public ShapeDescription CreateShapeDescription()
        {
            // Returns no shape description, so the fan carries no geometry.
            return null;
        }

        #endregion Methods

        /// <summary>
        /// Defines an activator used to create and deserialize instances of <see cref="Data" />.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
        {
            #region Public Methods

            /// <inheritdoc />
            public override object CreateObject(IDeserializationData data)
            {
                // Created empty; the base activator fills the rest when loading.
                return new Data();
            }

            #endregion Public Methods
        }
    }
}
