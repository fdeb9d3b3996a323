using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Filter;

namespace AlvoNor.Products.G3.DOMEO210FL.Filter
{
    /// <summary>
    /// Definition for <c>Data</c> object of the DOMEO 210 FL specification.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
    {
        /// <summary>
        /// Gets the depth [m] of the unit. 
        /// </summary>
        public override double Depth
        {
            // −1 for all filter dimensions, so the filter gives no size of its own.
            get { return -1d; }
        }
        /// <summary>
        /// Gets the height [m] of the unit. 
        /// </summary>
        public override double Height
        {
            get { return -1d; }
        }
        /// <summary>
        /// Gets the width [m] of the unit.
        /// </summary>
        public override double Width
        {
            get { return -1d; }
        }
        #region public methods

        /// <summary>
        /// Always returns null; the filter supplies no shape.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }
        #endregion public methods


        /// <summary>
        /// Activator class sused to deserialize a <see cref="Data"/> object.
        /// </summary>
        public class Activator : LorsaRa.Products.HVAC.Components.Filter.Data.Activator 
        {
            /// <summary>
            /// Creates a <see cref="Data"/> object of the <paramref name="data"/> deserialization data.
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
