/*
 * A general-purpose compound unit whose connections between parts can carry a flow connection tag.
 * CreateConnectionData chooses that tag. CreateConnection attaches reactors and spreads the tag
 * through neighbouring connections. UpdateComponentConnections narrows the valid flow along each
 * input-to-output path. The appearance factories are created lazily and reset on clone, and the
 * nested ConnectionData stores and serializes the tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Math.Connections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Conditions;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Physics.Flows.Intervals;
using LorsaRa.Products;
using LorsaRa.Products.Connections;
using LorsaRa.Products.Specifications;

namespace LorsaRa.Products.HVAC.Units.Universal
{
	public class Specification : UniversalCompoundSpecification
	{
		/// <summary>
		/// A tag is chosen only when the input port has an outgoing flow connection and the output
		/// port has an incoming one. The checks run in order: a recuperator on the input side uses
		/// the input port's tag, a recuperator on the output side uses the output port's tag, then
		/// an output product inside this compound uses the output port's tag, and otherwise the
		/// input port's tag is used. A null tag falls back to the base data, which has no tag.
		/// </summary>
		public override UniversalCompoundSpecificationData.ConnectionData CreateConnectionData(
			Product inputProduct, IConnectionPort inputProductPort, Product outputProduct, IConnectionPort outputProductPort)
		{
			string flowConnectionTag = null;
			if (inputProductPort.OutputConnections.Any(c => c.HasReactorOfType<FlowConnectionReactor>()))
			{
				if (outputProductPort.InputConnections.Any(c => c.HasReactorOfType<FlowConnectionReactor>()))
				{
					if ((inputProduct.Specification is Components.Recuperator.Specification) || (inputProduct.Specification is Recuperator.Specification))
					{
						flowConnectionTag = inputProductPort.Connections.FirstFlowConnectionTag();
					}
					else if ((outputProduct.Specification is Components.Recuperator.Specification) || (outputProduct.Specification is Recuperator.Specification))
					{
						flowConnectionTag = outputProductPort.Connections.FirstFlowConnectionTag();
					}
					else if (Data.ProductContent.Contains(outputProduct))
					{
						flowConnectionTag = outputProductPort.Connections.FirstFlowConnectionTag();
					}
					else
						flowConnectionTag = inputProductPort.Connections.FirstFlowConnectionTag();
				}
			}
			if (flowConnectionTag != null)
				return new ConnectionData(inputProduct, inputProductPort, outputProduct, outputProductPort, flowConnectionTag);
			return base.CreateConnectionData(inputProduct, inputProductPort, outputProduct, outputProductPort);
		}

		#region IModelled

		/// <summary>
		/// Each factory is built on first access around this specification and cleared in DoClone,
		/// so a clone builds its own factories instead of sharing the source's.
		/// </summary>
		private Model3DFactory _model3DFactory;
		private SchemaSymbolFactory _schemaSymbolFactory;

		public Model3DFactory Model3DFactory
		{
			get
			{
				if (_model3DFactory == null)
					_model3DFactory = CreateModel3DFactory() as Model3DFactory;
				return _model3DFactory;
			}
		}

		public SchemaSymbolFactory SchemaSymbolFactory
		{
			get
			{
				if (_schemaSymbolFactory == null)
					_schemaSymbolFactory = CreateSchemaSymbolFactory() as SchemaSymbolFactory;
				return _schemaSymbolFactory;
			}
		}

		protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
		{
			get
			{
				yield return Model3DFactory;
				yield return SchemaSymbolFactory;
			}
		}

		protected virtual IProductAppearanceFactory CreateModel3DFactory()
		{
			return new Model3DFactory(this);
		}

		protected virtual IProductAppearanceFactory CreateSchemaSymbolFactory()
		{
			return new SchemaSymbolFactory(this);
		}
		#endregion

		/// <summary>
		/// The tag is applied only for this class's ConnectionData, which is also the only kind
		/// that receives a FlowConnectionReactor.
		/// </summary>
		protected override IConnection CreateConnection(UniversalCompoundSpecificationData.ConnectionData connectionData)
		{
			List<IConnectionReactor> reactors = new List<IConnectionReactor>();
			SetupConnectionReactor(reactors, connectionData);
			Connection connection = this.Connect(connectionData.InputProductPort, connectionData.OutputProductPort, reactors.ToArray());
			if (connectionData is ConnectionData)
			{
				var flowConnectionTag = (connectionData as ConnectionData).FlowConnectionTag;
				SetFlowConnectionTag(connection, flowConnectionTag);
			}

			return connection;
		}

		protected void SetupConnectionReactor(List<IConnectionReactor> reactors, UniversalCompoundSpecificationData.ConnectionData connectionData)
		{
			// Other connection data gets only region, schema symbol and 3D reactors, with no flow
			// reactor.
			if (connectionData is ConnectionData)
			{
				reactors.Add(new FlowConnectionReactor());
			}
			reactors.Add(new RegionConnectionReactor());
			reactors.Add(new SchemaSymbolConnectionReactor());
			reactors.Add(new Model3DConnectionReactor());
		}

		protected override void UpdateComponentConnections()
		{
			base.UpdateComponentConnections();

			IList<IConnectionPort> ports = Helper.Ports(Owner);
			if (ports.IsNullOrEmpty())
				return;

			// For each path, the valid flow intervals at both ends of every connection are
			// collected, nulls and duplicates are dropped, and each interval is folded into the
			// result with Intersects. If no connection has a valid flow, both ends of the path are
			// set to null.
			List<ConnectionPath> paths = new List<ConnectionPath>();
            Helper.FindInputsAndOutputs(ports, paths, null);
			foreach (ConnectionPath p in paths)
			{
				IFlowInterval interval = null;
				foreach (IFlowInterval i in p.Connections
												.SelectMany(c => c.Input.GetValidFlow().ToEnumerable().Concat(new IFlowInterval[] { c.Output.GetValidFlow() })).NonNull().Distinct())
				{
					if (interval == null)
					{
						interval = i;
					}
					else
						interval = i.Intersects(interval);
				}
				p.Input.SetValidFlow(interval);
				p.Output.SetValidFlow(interval);
			}
		}

		protected override object DoClone(object context)
		{
			Specification spec = base.DoClone(context) as Specification;
			// The cloned factories would still reference the source specification, so they are
			// cleared and rebuilt around the clone on first access.
			spec._model3DFactory = null;
			spec._schemaSymbolFactory = null;
			return spec;
		}

		/// <summary>
		/// Sets the tag on this connection, then recurses into the input connections of its output
		/// port and the output connections of its input port. The early return on an equal tag
		/// stops the recursion when it loops back to connections that are already tagged.
		/// </summary>
		private static void SetFlowConnectionTag(IConnection connection, string tag)
		{
			if (string.Equals(connection.FlowConnectionTag(), tag))
				return;
			connection.SetFlowConnectionTagFast(tag);
			var inputConnections = connection.Output.InputConnections;
			if (inputConnections != null)
			{
				foreach (var c in inputConnections)
				{
					SetFlowConnectionTag(c, tag);
				}
			}
			var outputConnections = connection.Input.OutputConnections;
			if (outputConnections != null)
			{
				foreach (var c in outputConnections)
				{
					SetFlowConnectionTag(c, tag);
				}
			}
		}

		public class Activator : LorsaRa.Products.Specifications.CompoundSpecificationWithPorts.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				// Only an empty specification is created here, and its contents are filled by the
				// inherited activator.
				return new Specification();
			}
		}

		/// <summary>
		/// Adds a flow connection tag to the base connection data, and CreateConnection uses its
		/// type to decide on the flow reactor and the tag.
		/// </summary>
		public class ConnectionData : UniversalCompoundSpecificationData.ConnectionData
		{
			private string _flowConnectionTag;
			public ConnectionData(Product product, string flowConnectionTag)
				: base(product)
			{
				this._flowConnectionTag = flowConnectionTag;
			}
			public ConnectionData(Product inputProduct, IConnectionPort inputProductPort,
				Product outputProduct, IConnectionPort outputProductPort,
				string flowConnectionTag)
				: base(inputProduct, inputProductPort, outputProduct, outputProductPort)
			{
				_flowConnectionTag = flowConnectionTag;
			}
			public ConnectionData(Product inputProduct, Guid inputProductPortID,
				Product outputProduct, Guid outputProductPortID, string flowConnectionTag)
				: base(inputProduct, inputProductPortID, outputProduct, outputProductPortID)
			{
				this._flowConnectionTag = flowConnectionTag;
			}
			public override string FlowConnectionTag
			{
				get
				{
					return _flowConnectionTag;
				}
			}
			public override void Serialize(LorsaRa.Common.XML.ISerializationData data)
			{
				base.Serialize(data);
				// The activator below reads the tag back under the same key. A missing tag becomes
				// null, but missing port ids fail the Guid unboxing casts.
				data.AddReferenceType<string>(_flowConnectionTag, "FlowConnectionTag");
			}
			public class Activator : UniversalCompoundSpecificationData.ConnectionData.Activator
			{
				public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
				{
					return new ConnectionData(data.GetPropertyValue("InputProduct") as Product,
						(Guid)data.GetPropertyValue("InputProductPortId"),
						data.GetPropertyValue("OutputProduct") as Product,
						(Guid)data.GetPropertyValue("OutputProductPortId"),
						data.GetPropertyValue("FlowConnectionTag") as string);
				}
			}
		}
	}
}
