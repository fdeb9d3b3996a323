/*
 * Filter component data whose Depth, Height and Width always return -1.0, independent of any shape
 * or specification. The nested Activator returns a new instance when the deserializer asks for
 * this type, and nothing is read from the data at that step.
 */
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.CADB_S.Filter
{
    /// <summary>
    /// Product specification data.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
    {
        #region Properties

        public override double Depth
        {
            get { return -1.0; }
        }

        public override double Height
        {
            get { return -1.0; }
        }

        public override double Width
        {
            get { return -1.0; }
        }

        #endregion Properties

        #region Nested Types

        public class Activator : LorsaRa.Products.HVAC.Components.Filter.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        #endregion Nested Types
    }
}
