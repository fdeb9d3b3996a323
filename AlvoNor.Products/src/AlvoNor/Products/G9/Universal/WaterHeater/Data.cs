/*
 * Water mixing valve data for the water heater regulator, with all three dimensions fixed at zero,
 * plus an activator that creates a new instance during XML deserialization.
 */
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.WaterMixingValve;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G9.Universal.WaterHeater
{
    public class Data : LorsaRa.Products.HVAC.Components.WaterMixingValve.Data
    {
        /// <summary>
        /// Zero size, so this data occupies no space.
        /// </summary>
        public override double Depth => 0;
        public override double Height => 0;
        public override double Width => 0;
        public class Activator : LorsaRa.Products.HVAC.Components.WaterMixingValve.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Data();
        }
    }
}
