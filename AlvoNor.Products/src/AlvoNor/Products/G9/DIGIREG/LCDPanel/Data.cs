/*
 * Gives the LCD panel its own data type, reusing the thermal sensor data unchanged; its nested
 * activator creates an empty instance during deserialization.
 */
using System;
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Sensor.Thermal;

namespace AlvoNor.Products.G9.DIGIREG.LCDPanel
{
    public class Data : LorsaRa.Products.HVAC.Components.Sensor.Thermal.Data
    {
        public class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
