/*
 * Describes a roof component with one mount-point connection port: its name comes from resources,
 * Data views the base data as roof data, PortContexts announces the single port, and SetupPorts
 * configures a port from the data's mount-point port data.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.Properties;
using Product = LorsaRa.Products.Product;

namespace LorsaRa.Products.HVAC.Components.Roof
{
	public abstract class Specification : Components.Specification
	{
		public override string
			Name
		{
			get
			{
				return Resources.Roof;
			}
		}
		
		public Data
			Data
		{
			get
			{
				// The as cast yields null when the base data is not roof data.
				return base.Data as Data;
			}
			set
			{
				base.Data = value;
			}
		}

		public static readonly MultiCultureContext<Guid> MountPointPortContext = new MultiCultureContext<Guid>(new Guid("{6AE0AA62-CC62-4B6B-98BA-B8EA4A09C5CF}"), new ResourceValue<string>("MountPointPort_Name"));

		protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
		{
			get
			{	
				yield return MountPointPortContext;
			}
		}

		protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
		{
			// Only ports[0] is configured, from the mount-point port data, and ownerPorts is
			// ignored.
			Products.Specifications.Helper.SetupPort(ports[0], Data.MountPointPortData);
		}
	}
}
