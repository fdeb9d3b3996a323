/*
 * Specification for a reversible two-port transformation piece in the air path, with one input and
 * one output port context. Reverse flips the data's swapped flag and pushes to the owner, and
 * every SetToOwner first refreshes the type and price list key. SetupPorts either only prepares
 * the owner's ports, or connects the piece's own ports and copies its pressure state into the new
 * connection. PressureState reads the null-context state and writes to every context as well as to
 * the null context.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using AlvoNor.Products.Properties;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;

namespace AlvoNor.Products.G3.DuoventModularDV.DUO_DV_PRO
{
	public class Specification : LorsaRa.Products.HVAC.Components.Specification, ISpecification, IReversibleSpecification
	{
		public class Activator : ContextualSpecification.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Specification();
			}
		}
		/// <summary>
		/// Fixed GUIDs identify the two port contexts, and PortContexts yields them input first,
		/// output second.
		/// </summary>
		public static readonly MultiCultureContext<Guid> AirInputPortContext = new MultiCultureContext<Guid>(new Guid("{FF49CB93-56CD-48B9-8361-81CF8F67961E}"), new ResourceValue<string>("AirInputPort_Name"));

		public static readonly MultiCultureContext<Guid> AirOutputPortContext = new MultiCultureContext<Guid>(new Guid("{1FC52D97-5D3C-4687-BFE2-2E7521AF7F68}"), new ResourceValue<string>("AirOutputPort_Name"));

		public new Data Data
		{
			get
			{
				return base.Data as Data;
			}
			set
			{
				base.Data = value;
			}
		}

        public double PressureState
        {
            get
            {
                return LorsaRa.Physics.Flows.Helper.State(this, null);
            }
            // Writes the value to each context id and then to the null context, so reading it back
            // through the getter returns the value just set even when contexts exist.
            set
            {
                if (Contexts is not null)
                {
                    foreach (var c in Contexts)
                    {
                        LorsaRa.Physics.Flows.Helper.SetState(this, c.Id, value);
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

		public override string Name
		{
			get
			{
				return Resources.TransformationPiece;
			}
		}

		/// <summary>
		/// Reversing only toggles whether the ports are swapped and then pushes to the owner, which also
		/// refreshes the type and price list key.
		/// </summary>
		public void Reverse()
		{
			Data.InputOutputSwapped = !Data.InputOutputSwapped;
			SetToOwner(updateAppearances: true);
		}

		public void UpdateTypeAndPriceListKey()
		{
			Helper.SetPriceListKeyFromType(this);
		}

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return new Model3DFactory(this);
		}

		/// <summary>
		/// A property name ending in DP.State, such as Air.DP.State, always forces a set; any other
		/// name defers to the base rule.
		/// </summary>
		protected override bool IsSetRequired(EventArgs args, string propertyName)
		{
			if (propertyName != null && propertyName.EndsWith("DP.State"))
			{
				return true;
			}
			return base.IsSetRequired(args, propertyName);
		}

		/// <summary>
		/// The key is refreshed before the base push, so the owner receives the updated type and
		/// price list key.
		/// </summary>
		protected override bool SetToOwner(bool updateAppearances = true)
		{
			UpdateTypeAndPriceListKey();
			return base.SetToOwner(updateAppearances);
		}

		protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
		{
			return new SchemaSymbolFactory(this);
		}

		protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
		{
			if (ownerPorts)
			{
				LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], Data.Air);
				return;
			}
			// A non-owner setup links the two ports into a connection tagged with the air inlet
			// flow condition, then copies the pressure state for each context, or only the
			// null-context state when Contexts is null.
			var connection = LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], Data.Air, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);

            if (Contexts is not null)
            {
                foreach (var c in Contexts)
                {
                    connection.SetPressureState(c.Id, LorsaRa.Physics.Flows.Helper.State(this, c.Id));
                }
            }
            else
                connection.SetPressureState(null, LorsaRa.Physics.Flows.Helper.State(this, null));
		}
	}
}
