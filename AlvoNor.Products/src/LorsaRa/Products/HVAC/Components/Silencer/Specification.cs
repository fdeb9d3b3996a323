/*
 * Defines a silencer with a single air flow. Two port contexts fix the port order, and SetupPorts
 * binds ports 0 and 1 to the data's Air pressure data. For internal ports, SetupPorts also
 * connects them and seeds their pressure state. Later changes to the state property are pushed to
 * the first connection entering port 0, and the schematic symbol comes from the silencer's own
 * factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Specifications;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using AlvoNor.Products.Properties;

using Helper = AlvoNor.Products.Helper;
using Flows = LorsaRa.Products.Specifications.Flows;
using PhysicsHelper = LorsaRa.Physics.Flows.Helper;

namespace LorsaRa.Products.HVAC.Components.Silencer
{
	/// <summary>
	/// Abstract silencer with one air flow: port 0 is input and port 1 is output.
	/// </summary>
	public abstract class Specification : Components.Specification
	{
		public override string
			Name
		{
			get
			{
				return Resources.Silencer;
			}
		}

		public Data
			Data
		{
			get
			{
				// The cast yields null for data of another type.
				return base.Data as Data;
			}
			set
			{
				base.Data = value;
			}
		}

		/// <summary>
		/// Input is yielded first and output second in PortContexts, and SetupPorts treats ports[0]
		/// as input and ports[1] as output, so the two orders must agree.
		/// </summary>
		public static readonly MultiCultureContext<Guid> AirInputPortContext = new MultiCultureContext<Guid>(new Guid("{D63B524A-A74A-460A-9ED4-5A27403CBDC8}"), new ResourceValue<string>("AirInputPort_Name"));
		public static readonly MultiCultureContext<Guid> AirOutputPortContext = new MultiCultureContext<Guid>(new Guid("{3D70F186-63FA-4CDA-8202-5BA72072BAD1}"), new ResourceValue<string>("AirOutputPort_Name"));

		protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
		{
			get
			{
				yield return AirInputPortContext;
				yield return AirOutputPortContext;
			}
		}

		protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
		{
			// Owner ports are only set up from the Air data; internal ports are also connected
			// under the air inlet flow tag, and the new connection receives its pressure state.
			if (ownerPorts)
			{
				Flows.Helper.SetupPorts(this, ports[0], ports[1], Data.Air);
			}
			else
			{
				Connection airConnection = Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], Data.Air, PhysicsHelper.AirInletFlowConditionTag);

				// Pressure state is seeded per context; without contexts, a single state is set
				// with a null context id.
				if (Contexts != null)
				{
					foreach (IContext<string> context in Contexts)
					{
						Processor.SetPressureState(airConnection, context.Id, PhysicsHelper.State(this, context.Id));
					}
				}
				else
				{
					Processor.SetPressureState(airConnection, null, PhysicsHelper.State(this, null));
				}
			}
		}

		protected override void ValidateData(object data)
		{
			base.ValidateData(data);

			ValidationHelper.ValidateArgument<Data>(data, "Data", true);
		}

		protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
		{
			base.DoOnPropertyChanged(property, newValue, oldValue);

			// Only changes to the state property reach the flow; they are applied to port 0's
			// first input connection, so that port must be connected or First throws.
			if (property.DefaultContextProperty == PhysicsHelper.StateProperty)
			{
				// The unboxing cast throws unless newValue is a boxed double.
				double state = (double)newValue;

				IConnection upPipeConnection = Ports[0].InputConnections.First();

				Processor.SetPressureState(upPipeConnection, property.Context, state);
			}
		}

		protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
		{
			// Called through the base's lazily cached SchemaSymbolFactory property, so it runs
			// once per specification, and again on a clone after the cache is cleared.
			return new SchemaSymbolFactory(this);
		}
	}
}
