using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using System;

namespace AlvoNor.Products.G3.DOMEO210FL.Recuperator
{
    /// <summary>
    /// Definition for class Data which is a type of specification for the <c>DOMEO 210 FL</c>.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
    {
        /// <summary>
        /// The depth [m] of this recuperator.
        /// </summary>
        public override double Depth
        {
            // −1 for all three dimensions, so this component gives no size of its own.
            get { return -1d; }
        }
        /// <summary>
        /// The height [m] of this recuperator.
        /// </summary>
        public override double Height
        {
            get { return -1d; }
        }
        /// <summary>
        /// The width [m] of this recuperator.
        /// </summary>
        public override double Width
        {
            get { return -1d; }
        }

        /// <summary>
        /// Gets the type of the recuperator.
        /// </summary>
        public override LorsaRa.Products.HVAC.Components.Recuperator.Type Type
        {
            get 
            { 
                // This unit always reports a counter-flow recuperator, whatever the data.
                return LorsaRa.Products.HVAC.Components.Recuperator.Type.CounterFlow; 
            }
        }

        #region public methods
        /// <summary>
        /// Always returns null; no shape is supplied for this component.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        #endregion public methods

        /// <summary>
        /// The activator classused to create an object of the <see cref="Data"/> based on the serializet dats.
        /// </summary>
        public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator 
        {
            /// <summary>
            /// Creates an object of the <see cref="Data"/> based on the serializet dats.
            /// </summary>
            /// <param name="data">The deserialization data.</param>
            /// <returns>The new object.</returns>
            public override object CreateObject(IDeserializationData data)
            {
                 return new Data();
            }
        }
    }
}
