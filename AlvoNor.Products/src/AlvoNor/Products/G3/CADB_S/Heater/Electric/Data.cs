/*
 * Electric heater component data whose Width, Height and Depth are constant -1.0 values, so size
 * never depends on a shape, specification or any other state. The nested Activator only creates a
 * bare instance and reads nothing from the data it receives.
 */
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.CADB_S.Heater.Electric
{
    /// <summary>
    /// Product specification data.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Electric.Data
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

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        #endregion Nested Types
    }
}
