/*
 * Holds data for the EHR325 filter component: Depth, Height and Width all return -1, and
 * CreateShapeDescription returns null. The Activator creates empty instances when deserializing.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Units;
using AlvoNor.Products.Properties;
using LorsaRa.Products.HVAC;

namespace AlvoNor.Products.G3.EHR325.Filter
{
    public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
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
        /// Not an override of any base member; it returns null on every call.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        #region De-Serialization

        public class Activator : LorsaRa.Products.HVAC.Components.Filter.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Data();
            }
        }

        #endregion
    }
}
