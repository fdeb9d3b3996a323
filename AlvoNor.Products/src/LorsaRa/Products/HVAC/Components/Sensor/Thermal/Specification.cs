/*
 * Describes a thermal sensor without connection ports or a 3D model: PortContexts is null,
 * SetupPorts does nothing, the name comes from resources, and only a schema symbol factory is
 * created.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.Properties;

namespace LorsaRa.Products.HVAC.Components.Sensor.Thermal
{
	public abstract class Specification : Components.Specification
       {
		public override string
			Name
		{
			get
			{
				return Resources.ThermalSensor;
			}
		}

		public Data
			Data
		{
			get
			{
				// The as cast yields null when the base data is of another type.
				return base.Data as Data;
			}
			set
			{
				base.Data = value;
			}
		}

		protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
		{
			get 
			{
				return null;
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
	}
}
