/*
 * Pressure sensor specification for the EDF sensor, with a name from resources and no 3D model,
 * schema symbol or ports. Each time it is set to an owner, it refreshes its price list key from
 * its type before the base class runs. The nested activator creates instances during XML
 * deserialization.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Sensor;
using LorsaRa.Products.HVAC.Components.Sensor.Pressure;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;

namespace AlvoNor.Products.G9.Sensor.EDF
{
    public class Specification : LorsaRa.Products.HVAC.Components.Sensor.Pressure.Specification, ISpecification
    {
        public override string Name => AlvoNor.Products.Properties.Resources.G9_EDF_Name;
		
		public void UpdateTypeAndPriceListKey()
		{
            // The shared helper derives the price list key from this specification's type.
            Helper.SetPriceListKeyFromType(this);
        }
		
        protected override bool SetToOwner(bool updateAppearances)
		{
            // Runs before the base call, so the base logic sees the updated key.
            UpdateTypeAndPriceListKey();
			return base.SetToOwner(updateAppearances);
        }
        /// <summary>
        /// Null means no 3D appearance is produced for this sensor.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return null;
        }

        /// <summary>
        /// Null, together with the empty SetupPorts, gives the sensor no connection ports.
        /// </summary>
        protected override IEnumerable<LorsaRa.Common.Contexts.MultiCultureContext<Guid>> PortContexts => null;
        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
        }
        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
