/*
 * Thermal sensor data with no members of its own. Its Activator, taken from the component data
 * activator, creates an empty instance during deserialization.
 */
using System;

using LorsaRa.Common.XML;

using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Sensor.Thermal;

namespace AlvoNor.Products.G9.CORRIGO.LCDPanel
{
	public class Data : LorsaRa.Products.HVAC.Components.Sensor.Thermal.Data
	{
		public Data() {}

		public class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}
	}
}
