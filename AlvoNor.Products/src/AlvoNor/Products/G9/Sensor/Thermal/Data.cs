/*
 * Thermal sensor data subclass whose nested activator lets deserialization create this type
 * instead of the base thermal data.
 */
using LorsaRa.Data;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Sensor.Thermal;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G9;
using System;

namespace AlvoNor.Products.G9.Sensor.Thermal
{
    /// <summary>
    /// Thermal sensor data that adds only its own activator.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Sensor.Thermal.Data
    {
        public class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            /// <summary>
            /// The data argument is not read; a plain new instance is returned.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Data();
        }
    }
}
