/*
 * Describes a pressure sensor without connection ports or a 3D model: PortContexts is null,
 * SetupPorts does nothing, and only a schema symbol factory is created, which builds its node from
 * this specification's Data.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

using AlvoNor.Products.Properties;

namespace LorsaRa.Products.HVAC.Components.Sensor.Pressure
{
	public abstract class Specification : Components.Specification
    {
        public override string
            Name
        {
            get
            {
                return Resources.PressureSensor;
            }
        }

        public Data
            Data
        {
            get
            {
                // Null when the base data is not pressure sensor data; the schema symbol factory
                // then returns no node.
                return base.Data as Data;
            }
            set
            {
                base.Data = value;
            }
        }


        protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
        {
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return new SchemaSymbolFactory(this);
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
        {
            get 
            {
                return null;
            }
        }
    }
}
