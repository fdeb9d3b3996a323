/*
 * Describes the IDEO 450 recuperator's data: dimensions of -1, a counter-flow recuperator type and
 * no shape description. A nested activator creates a default instance during deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Units;

namespace AlvoNor.Products.G3.IDEO450.Recuperator
{
    /// <summary>
    /// Represents the recuperator's data.
    /// </summary>
    public class Data
        : LorsaRa.Products.HVAC.Components.Recuperator.Data
    {
        #region Overriden properties
        /// <summary>
        /// Depth, height and width all return the fixed value -1 instead of a size.
        /// </summary>
        public override double Depth => -1;

        public override double Height => -1;

        public override double Width => -1;


        /// <summary>
        /// Gets the type of this recuperator.
        /// </summary>
        public override LorsaRa.Products.HVAC.Components.Recuperator.Type Type => LorsaRa.Products.HVAC.Components.Recuperator.Type.CounterFlow;
        #endregion
        #region Public methods

        /// <summary>
        /// Always null; no shape is produced for this recuperator.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }
        #endregion
        #region Activator

        /// <summary>
        /// Represents an activator of <see cref="Data"/> class.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
        {
            #region Overriden methods
            public override object CreateObject(IDeserializationData data)
            {
                // The deserialization data is not read; a new default instance is returned.
                return new Data();
            }
            #endregion
        }

        #endregion
    }
}
