using LorsaRa.Common.XML;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.IDEO450.Filter
{
    /// <summary>
    /// Represents the Filter unit's data.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
    {
        #region Overriden properties
        /// <summary>
        /// -1 for every size means this filter has no dimensions of its own.
        /// </summary>
        public override double Depth => -1;

        public override double Height => -1;

        public override double Width => -1;
        #endregion

        /// <summary>
        /// Always returns null; the filter has no shape.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        /// <summary>
        /// Represents an activator of <see cref="Data"/> class.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Data.Activator
        {
            #region Overriden methods

            /// <summary>
            /// When overridden in a derived class, creates a new instance of the class determined
            /// by the system.
            /// </summary>
            /// <param name="data">The data to deserialize the object from.</param>
            /// <returns> A new instance of the class determined by the system. </returns>
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
            #endregion
        }
    }
}
