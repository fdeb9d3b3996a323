/*
 * Direct evaporator data variant whose Activator builds a default instance on deserialization; all
 * three size properties return -1, and CreateShapeDescription returns null.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.DirectEvaporator
{
    [Serializable()]
    public class Data : LorsaRa.Products.HVAC.Components.DirectEvaporator.Data
    {
        public class Activator : LorsaRa.Products.HVAC.Components.DirectEvaporator.Data.Activator
        {
            /// <summary>
            /// Ignores the deserialization data; every call returns a new Data.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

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
        /// Not marked override; it builds nothing and returns null.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }
    }
}
