/*
 * Pressure sensor specification that keeps the base name and appearance. It refreshes its price
 * list key from its type each time it is set to an owner, before the base logic runs.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Sensor.Pressure;
using LorsaRa.Products.Specifications;
using System;
using System.Xml.Serialization;

namespace AlvoNor.Products.G9.Sensor.Pressure
{
    public class Specification : LorsaRa.Products.HVAC.Components.Sensor.Pressure.Specification, ISpecification
    {
		
		public void UpdateTypeAndPriceListKey()
		{
            Helper.SetPriceListKeyFromType(this);
        }
		protected override bool SetToOwner(bool updateAppearances)
		{
            // Runs first so the base SetToOwner sees the current key.
            UpdateTypeAndPriceListKey();
			return base.SetToOwner(updateAppearances);
        }
		public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
