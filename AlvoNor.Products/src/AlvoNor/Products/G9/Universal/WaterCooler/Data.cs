/*
 * Regulator data type for the water cooler, with an activator from the water mixing valve family
 * that creates a new instance during XML deserialization.
 */
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.WaterMixingValve;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G9.Universal.WaterCooler
{
    public class Data : LorsaRa.Products.Regulators.Data
    {
        public class Activator : LorsaRa.Products.HVAC.Components.WaterMixingValve.Data.Activator
        {
            /// <summary>
            /// Returns a new empty instance and ignores the deserialization data.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Data();
        }
    }
}
