/*
 * Damper data variant: its Activator creates a new default instance during deserialization, and
 * Width, Height and Depth each return -1.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components.Damper;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Damper
{
    [Serializable()]
    public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
    {
        public class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
        {
            /// <summary>
            /// Ignores its argument; each call yields a new Data.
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
    }
}
