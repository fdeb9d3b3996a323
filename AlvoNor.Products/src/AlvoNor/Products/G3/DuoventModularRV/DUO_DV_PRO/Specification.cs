/*
 * Specification for the transformation piece. It ties the custom Data to two air-port contexts
 * with fixed identifiers, to the 3D and schema factories, and to a pressure state kept per
 * context. SetToOwner refreshes the price-list key before the base update runs, so Reverse and
 * other updates keep the key current. SetupPorts either only sets up the owner's ports or connects
 * them and copies the pressure state onto the resulting connection.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.XML;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows;
using LorsaRa.Common.Collections;
using AlvoNor.Products.Properties;
using LorsaRa.Math;
using LorsaRa.Modelling;
using SpecCommon = LorsaRa.Products.HVAC.Components.Specification;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;

namespace AlvoNor.Products.G3.DuoventModularRV.DUO_DV_PRO;
/// <summary>
/// CUSTOM
/// </summary>
public class Specification : SpecCommon, ISpecification, IReversibleSpecification
{
	#region Specification

	/// <summary>
	/// The fixed GUIDs give the ports stable identities across sessions; PortContexts yields input
	/// first, then output.
	/// </summary>
	public static readonly MultiCultureContext<Guid> AirInputPortContext =
		new MultiCultureContext<Guid>(Guid.Parse("{FF49CB93-56CD-48B9-8361-81CF8F67961E}"),
		new ResourceValue<string>(nameof(Resources.AirInputPort_Name)));

	public static readonly MultiCultureContext<Guid> AirOutputPortContext =
		new MultiCultureContext<Guid>(Guid.Parse("{1FC52D97-5D3C-4687-BFE2-2E7521AF7F68}"),
		new ResourceValue<string>(nameof(Resources.AirOutputPort_Name)));

	public override string Name => Resources.TransformationPiece;

	public new Data Data
	{
		get => base.Data as Data;
		set => base.Data = value;
	}

	/// <summary>
	///  Gets or sets the maximal permitted pressure at this port.
	/// </summary>
	/// <value>The pressure at this port.</value>
	public double PressureState
	{
		// The getter reads only the state stored under the null context.
		get => LorsaRa.Physics.Flows.Helper.State(this, null);
		set
		{
			// The setter writes the value under every context and then under the null context, so
			// the getter returns what was just set.
			if (Contexts is not null)
			{
				foreach (var context in Contexts)
				{
					LorsaRa.Physics.Flows.Helper.SetState(this, context.Id, value);
				}
			}

			LorsaRa.Physics.Flows.Helper.SetState(this, null, value);
		}
	}

	protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
	{
		get
		{
			yield return AirInputPortContext;
			yield return AirOutputPortContext;
		}
	}
	#endregion

	#region IReversibleSpecification

	/// <summary>
	/// Reverse toggles the flag, so calling it twice undoes the swap.
	/// </summary>
	public void Reverse()
	{
		// Calls SetToOwner afterwards so the price-list key and, by default, the appearances are
		// rebuilt with the new orientation.
		Data.InputOutputSwapped = !Data.InputOutputSwapped;

		SetToOwner();
	}
	#endregion

	public void UpdateTypeAndPriceListKey()
	{
		Helper.SetPriceListKeyFromType(this);
	}

	#region 3D Model

	protected override IProductAppearanceFactory CreateModel3DFactory()
	{
		return new Model3DFactory(this);
	}
	#endregion

	#region Command queue

	protected override bool IsSetRequired(EventArgs args, string propertyName)
	{
		// A property name ending in "DP.State" always forces a set; every other name, null
		// included, defers to the base.
		return propertyName is not null && propertyName.EndsWith("DP.State") ? true : base.IsSetRequired(args, propertyName);
	}
	#endregion

	#region Updaters

	protected override bool SetToOwner(bool updateAppearances = true)
	{
		UpdateTypeAndPriceListKey();

		return base.SetToOwner(updateAppearances);
	}
	#endregion

	protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
	{
		return new SchemaSymbolFactory(this);
	}

	/// <summary>
	/// Uses ports[0] and ports[1], so at least two ports are required.
	/// </summary>
	protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
	{
		if (ownerPorts)
		{
			LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], Data.Air);
		}
		else
		{
			// When Contexts is set, the connection gets the state of each context; otherwise it
			// gets only the null-context state.
			LorsaRa.Common.Connections.Connection inputPipe = LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], Data.Air, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);

			if (Contexts is not null)
			{
				foreach (var context in Contexts)
				{
					inputPipe.SetPressureState(context.Id, LorsaRa.Physics.Flows.Helper.State(this, context.Id));
				}
			}
			else
			{
				inputPipe.SetPressureState(null, LorsaRa.Physics.Flows.Helper.State(this, null));
			}
		}
	}

	public class Activator : ContextualSpecification.Activator
	{
		public override object CreateObject(IDeserializationData data)
		{
			return new Specification();
		}
	}
}
