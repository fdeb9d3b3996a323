/*
 * Deserializable water cooler data variant. Its nested Activator builds a new instance when stored
 * data is read, its Width, Height and Depth each return -1, and CreateShapeDescription returns
 * null.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components.Cooler.Water;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Cooler.Water
{
    [Serializable()]
    public class Data : LorsaRa.Products.HVAC.Components.Cooler.Water.Data
    {
        public class Activator : LorsaRa.Products.HVAC.Components.Cooler.Water.Data.Activator
        {
            /// <summary>
            /// Ignores the deserialization data; each call yields a new, default-constructed Data.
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

        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }       
    }
}
