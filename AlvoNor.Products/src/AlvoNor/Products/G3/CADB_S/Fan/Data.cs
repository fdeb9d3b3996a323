/*
 * Fan component data whose Width, Height and Depth are fixed at -1.0 whatever the state, so no
 * size is derived from a shape or specification. The nested Activator creates a bare instance
 * during deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.CADB_S.Fan
{
    /// <summary>
    /// Product specification data.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
    {
        #region Properties

        public override double Width
        {
            get { return -1.0; }
        }

        public override double Height
        {
            get { return -1.0; }
        }

        public override double Depth
        {
            get { return -1.0; }
        }

        #endregion Properties

        #region Nested Types
        
        public class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        #endregion Nested Types
    }
}
