/*
 * Pressure sensor data type for the EDF sensor, adding only an activator that creates it when XML
 * is deserialized.
 */
using LorsaRa.Products.HVAC.Components.Sensor.Pressure;
using AlvoNor.Products.G9;
using System;

namespace AlvoNor.Products.G9.Sensor.EDF
{
    public class Data : LorsaRa.Products.HVAC.Components.Sensor.Pressure.Data
    {
        public class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            /// <summary>
            /// Ignores the deserialization data and returns a new empty instance; the caller fills
            /// it afterwards.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Data();
        }
    }
}
