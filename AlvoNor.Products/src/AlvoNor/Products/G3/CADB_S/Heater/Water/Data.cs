/*
 * Water heater component data whose Width, Height and Depth return the fixed value -1.0 in every
 * state, rather than anything derived from a shape. The nested Activator supplies a new, empty
 * instance when the deserializer requests this type.
 */
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.CADB_S.Heater.Water
{
    /// <summary>
    /// Product specification data.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Water.Data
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

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        #endregion Nested Types
    }
}
