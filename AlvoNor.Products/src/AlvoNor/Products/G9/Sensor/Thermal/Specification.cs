/*
 * Thermal sensor specification that keeps the base behaviour. It refreshes its price list key from
 * its type on every SetToOwner call, before delegating to the base class.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Sensor;
using LorsaRa.Products.HVAC.Components.Sensor.Thermal;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G9.Sensor.Thermal
{
    public class Specification : LorsaRa.Products.HVAC.Components.Sensor.Thermal.Specification, ISpecification
    {
		
		public void UpdateTypeAndPriceListKey()
		{
            Helper.SetPriceListKeyFromType(this);
        }

		protected override bool SetToOwner(bool updateAppearances)
		{
            // Runs before the base call so the key is current when ownership is applied.
            UpdateTypeAndPriceListKey();
			return base.SetToOwner(updateAppearances);
        }

		public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
