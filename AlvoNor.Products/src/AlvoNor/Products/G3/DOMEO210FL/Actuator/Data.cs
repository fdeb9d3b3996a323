/*
 * Actuator data for this product that reports -1 for width, height and depth and switches off
 * port-region handling: NeedToUpdatePortRegions returns false for every name and UpdatePortRegions
 * does nothing. The nested Activator builds instances with the parameterless constructor.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;

namespace AlvoNor.Products.G3.DOMEO210FL.Actuator
{
    /// <summary>
    /// The data of a <see cref="Specification" />.
    /// </summary>
    public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
    {
        #region Public Properties

        /// <inheritdoc />
        public override double Depth
        {
            // No shape is consulted; Height and Width below return the same fixed -1.
            get { return -1; }
        }

        /// <inheritdoc />
        public override double Height
        {
            get { return -1; }
        }

        /// <inheritdoc />
        public override double Width
        {
            get { return -1; }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <inheritdoc />
        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            // Returning false for every property name means no property change leads to
            // UpdatePortRegions, whose body is empty anyway.
            return false;
        }

        /// <inheritdoc />
        public override void UpdatePortRegions()
        {
        }

        #endregion Protected Methods

        /// <summary>
        /// Defines an activator used to create and deserialize instances of <see cref="Data" />.
        /// </summary>
        public new class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
        {
            #region Public Methods

            /// <inheritdoc />
            public override object CreateObject(IDeserializationData data)
            {
                // Nothing is filled here; the inherited activator logic supplies any further
                // state.
                return new Data();
            }

            #endregion Public Methods
        }
    }
}
