/*
 * Generic sensor specification with a resource-based name and no 3D model, schema symbol, port
 * contexts or ports. Unlike the typed sensors, it derives from the plain HVAC component
 * specification and does not update a price list key. The nested activator creates instances
 * during XML deserialization.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Sensor;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;
using LorsaRa.Products.Properties;

namespace AlvoNor.Products.G9.Sensor.General
{
    public class Specification : LorsaRa.Products.HVAC.Components.Specification
    {
        public override string Name => AlvoNor.Products.Properties.Resources.Sensor;
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // Null means no 3D appearance factory.
            return null;
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            // Null means no schema symbol.
            return null;
        }

        protected override IEnumerable<LorsaRa.Common.Contexts.MultiCultureContext<Guid>> PortContexts => null;
        /// <summary>
        /// Left empty, so no ports are configured on owner or own ports.
        /// </summary>
        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
        }
        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
