/*
 * Holds data for the EHR325 fan component, with every dimension fixed at -1 and no shape
 * description. The Activator only creates empty instances during deserialization.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Units;
using AlvoNor.Products.Properties;
using LorsaRa.Products.HVAC;

namespace AlvoNor.Products.G3.EHR325.Fan
{
    public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
    {
        public override double Width
        {
            get { return -1; }
        }

        public override double Height
        {
            get { return -1; }
        }

        public override double Depth
        {
            get { return -1; }
        }

        /// <summary>
        /// A plain public method, not an override, that returns null on every call.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        #region De-Serialization
        public class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
            #endregion
        }
    }
}
