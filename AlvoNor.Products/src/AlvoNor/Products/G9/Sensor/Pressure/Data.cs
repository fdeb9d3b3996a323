/*
 * Pressure sensor data type whose activator creates a new instance during XML deserialization.
 */
using LorsaRa.Data;
using System;

namespace AlvoNor.Products.G9.Sensor.Pressure
{
	public class Data : LorsaRa.Products.HVAC.Components.Sensor.Pressure.Data
	{
        public class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Data();
        }
    }
}
