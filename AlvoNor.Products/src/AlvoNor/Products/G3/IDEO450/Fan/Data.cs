/*
 * Describes the IDEO 450 fan component's data: it reports -1 for width, height and depth and
 * builds no shape description. A nested activator creates instances during deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Recuperator;

namespace AlvoNor.Products.G3.IDEO450.Fan
{
    /// <summary>
    /// Represents a <see cref="Recuperator"/> <see cref="Unit"/>'s fan's data.
    /// </summary>
    public class Data
        : LorsaRa.Products.HVAC.Components.Fan.Data
    {
        #region Overriden properties

        public override double Width => -1;

        public override double Height => -1;

        public override double Depth => -1;
        #endregion

        /// <summary>
        /// Always returns null, so callers get no shape for this fan.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        #region Activator

        /// <summary>
        /// Represents an activator of <see cref="Data"/> class.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
        {
            #region Overriden methods
            /// <summary>
            /// Ignores the supplied deserialization data and returns a new default instance.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
            #endregion
        }

        #endregion
    }
}
