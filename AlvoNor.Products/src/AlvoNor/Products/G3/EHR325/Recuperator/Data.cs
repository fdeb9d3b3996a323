/*
 * Holds data for the EHR325 heat exchanger component: each dimension returns -1, there is no shape
 * description, and the exchanger type is fixed at counter-flow.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Units;
using AlvoNor.Products.Properties;
using LorsaRa.Products.HVAC;
using Type = LorsaRa.Products.HVAC.Components.Recuperator.Type;

namespace AlvoNor.Products.G3.EHR325.Recuperator
{
    public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
    {
        public override double Depth
        {
            get { return -1; }
        }

        public override double Height
        {
            get { return -1; }
        }

        public override double Width
        {
            get { return -1; }
        }

        /// <summary>
        /// Fixed regardless of any other setting, so the exchanger type cannot be changed through
        /// this data.
        /// </summary>
        public override Type Type
        {
            get { return Type.CounterFlow; }
        }

        /// <summary>
        /// Not an override of any base member; it returns null on every call.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        #region De-Serialization
        public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
            #endregion
        }
    }
}
