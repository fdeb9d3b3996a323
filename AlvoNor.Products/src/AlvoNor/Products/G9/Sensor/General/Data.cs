/*
 * Generic sensor data with fixed dimensions, plus a nested activator that builds this type when
 * saved data is read back.
 */
using LorsaRa.Data;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Sensor;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G9;
using System;

namespace AlvoNor.Products.G9.Sensor.General
{
    /// <summary>
    /// Generic sensor data; all three dimensions report -1 rather than 0.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Data
    {
        public override double Width => -1;
        public override double Height => -1;
        public override double Depth => -1;
        public class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            /// <summary>
            /// The data argument is not read, so each instance starts from this class's defaults.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Data();
        }
    }
}
