/*
 * Defines a unit with a heater that links its filter, fan and heater in sequence. It tags the
 * connections between its first two ports as air inlet. When connections are updated, each port
 * whose connections carry that tag gets the data's input or output port data and a stable id.
 * Filter, heater and fan changes also count as needing a set.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Conditions;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics;
using LorsaRa.Products.Connections;
using AlvoNor.Service.Common;

namespace LorsaRa.Products.HVAC.Units.UnitWithHeater
{
	public abstract class Specification : LorsaRa.Products.HVAC.Units.Specification
	{
		#region properties

		/// <summary>
		/// Each fixed id is combined with Owner.Id through Add to give every owner stable port ids,
		/// so changing either value changes all derived ids.
		/// </summary>
		private static Guid _inputPortId = new Guid("{E3C12119-7DD2-4374-85A9-214B1E50A5B6}");
		private static Guid _outputPortId = new Guid("{435F78FF-7BA1-434E-884F-571D86365D6C}");

		#region Overrides of LorsaRa.Products.Specification
		public override string Name
		{
			get { return AlvoNor.Products.Properties.Resources.UnitWithHeater; }
		}
		#endregion

		public new UnitWithHeater.Data Data
		{
			get
			{
				return base.Data as UnitWithHeater.Data;
			}
			set
			{
				base.Data = value;
			}
		}

		/// <summary>
		/// The first port of each part is its input and the second is its output, so every part
		/// needs at least two ports for ElementAt(1).
		/// </summary>
		public Func<IEnumerable<IConnectionPort>, IConnectionPort> SelectInputPort
		{
			get
			{
				// Selects the input port
				return ports => ports.First();
			}
		}

		public Func<IEnumerable<IConnectionPort>, IConnectionPort> SelectOutputPort
		{
			get
			{
				// Selects the output port
				return ports => ports.ElementAt(1);
			}
		}

		#endregion

		#region IModelled

		protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
		{
			get
			{
				yield return Model3DFactory;
				yield return SchemaSymbolFactory;
			}
		}

		/// <summary>
		/// Creates the default instance of the schema symbol factory.
		/// </summary>
		/// <returns>Instance of schema symbol factory.</returns>
		protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
		{
			return new UnitWithHeater.SchemaSymbolFactory(this);
		}
		#endregion

		/// <summary>
		/// The part sequence is connected using the port selectors, and each connection gets a new
		/// reactor group that combines flow and schema symbol reactors.
		/// </summary>
		protected override void ConnectComponents(IList<IConnection> connections, IList<IConnectionPort> ports)
		{
			Helper.SequenceConnectProducts(Data.ProductContent, this,
				connections, ports,
				SelectInputPort, SelectOutputPort,
				() => new ConnectionReactorGroup(new FlowConnectionReactor(), new SchemaSymbolConnectionReactor()));

			// Only the connections between ports 0 and 1 get the air inlet tag, and
			// UpdateComponentConnections later matches ports on exactly this tag.
			if (ports.Count >= 2)
			{
				foreach(var connection in LorsaRa.Common.Connections.Helper.ConnectionsBetweenPorts(ports[0], ports[1]))
				{
					connection.SetFlowConnectionTagFast(Physics.Flows.Helper.AirInletFlowConditionTag);
				}
			}
		}

		protected override void UpdateComponentConnections()
		{
			base.UpdateComponentConnections();

			foreach (IConnectionPort port in Ports)
			{
				var connections = port.Connections;
				if (connections == null)
					continue;
				// The else belongs to the inner if: tagged ports that are not inputs become the
				// output, while untagged ports are left unchanged.
				if (string.Equals(connections.FirstFlowConnectionTag(), Physics.Flows.Helper.AirInletFlowConditionTag))
					if (Helper.IsInput(Owner, port))
					{
						port.SetupPort(Data.Input);
						((IIdWritable<Guid>)port).Id = Owner.Id.Add(_inputPortId);
					}
					else
					{
						port.SetupPort(Data.Output);
						((IIdWritable<Guid>)port).Id = Owner.Id.Add(_outputPortId);
					}
			}
		}

		/// <summary>
		/// A set is required if the base requires one, or if the changed path is the filter, heater
		/// or fan property.
		/// </summary>
		protected override bool IsSetRequired(EventArgs args, string propertyName)
		{
			return base.IsSetRequired(args, propertyName) ||
				propertyName == UnitWithHeater.Data.FilterProperty.ObservingPath ||
				propertyName == UnitWithHeater.Data.HeaterProperty.ObservingPath ||
				propertyName == UnitWithHeater.Data.FanProperty.ObservingPath;
		}
	}
}
