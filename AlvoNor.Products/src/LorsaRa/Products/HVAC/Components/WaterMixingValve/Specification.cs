/*
 * Describes a water mixing valve with an inlet and an exhaust water flow, each through an input
 * and an output port, plus an optional pump product. The Pump setter checks a pump with the
 * abstract IsValidPump and shares this specification's Contexts with it, and SetToOwner puts that
 * pump into the owner's content in place of other pumps. When ports are connected, the two flow
 * connections depend on each other.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Pump;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using AlvoNor.Products.Properties;

using Helper = AlvoNor.Products.Helper;
using Flows = LorsaRa.Products.Specifications.Flows;
using PhysicsHelper = LorsaRa.Physics.Flows.Helper;

namespace LorsaRa.Products.HVAC.Components.WaterMixingValve
{
	public abstract class Specification : Components.Specification, Products.Regulators.ISpecification
	{
		public override string
			Name
		{
			get
			{
				return Resources.WaterMixingValve;
			}
		}

		public Data
			Data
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

		#region Pump [Property]

		private Product _pump;

		public Product
			Pump
		{
			get
			{
				return _pump;
			}
			set
			{
				// Reassigning the current product returns early, with no validation or
				// notification.
				if (value == _pump)
				{
					return;
				}

				Pump.Specification specification = null;

				if (!value.IsNull())
				{
					// A product whose specification is not a pump specification reaches
					// IsValidPump as null.
					specification = value.Specification as Pump.Specification;

					if (!IsValidPump(specification))
					{
						throw new InvalidOperationException("Pump is not usable with this specification");
					}
				}

				if (specification != null)
				{
					// The pump's specification takes this specification's Contexts before the
					// value is stored.
					specification.Contexts = Contexts;
				}

				SetValue("Pump", value, ref _pump, true);
			}
		}

		public abstract bool
			IsValidPump(Pump.Specification specification);

		public double GetState(string context)
		{
			// The state is 1 for every context.
			return 1;
		}

		public void SetState(string context, double state)
		{
		}

		#region RegulatedProduct [Property]

		/// <summary>
		/// A plain field: setting it raises no notification, Serialize does not write it, and
		/// clones start without it.
		/// </summary>
		Product _regulatedProduct;

		public Product
			RegulatedProduct
		{
			get
			{
				return _regulatedProduct;
			}
			set
			{
				_regulatedProduct = value;
			}
		}

		#endregion
		#endregion

		public static readonly MultiCultureContext<Guid> WaterInletInputPortContext = new MultiCultureContext<Guid>(new Guid("{086D2BD8-A210-488A-9211-6A1A0D0FA7E2}"), new ResourceValue<string>("WaterInputPort_Name"));
		public static readonly MultiCultureContext<Guid> WaterInletOutputPortContext = new MultiCultureContext<Guid>(new Guid("{A337EF21-58A5-4F11-AE28-7D2B2B1C5C98}"), new ResourceValue<string>("WaterOutputPort_Name"));
		public static readonly MultiCultureContext<Guid> WaterExhaustInputPortContext = new MultiCultureContext<Guid>(new Guid("{8057B8C4-802E-4B22-82D7-E122EC3DA1D0}"), new ResourceValue<string>("WaterInputPort_Name"));
		public static readonly MultiCultureContext<Guid> WaterExhaustOutputPortContext = new MultiCultureContext<Guid>(new Guid("{59CA92EC-9310-41DB-AEDF-4703FA906764}"), new ResourceValue<string>("WaterOutputPort_Name"));

		public override void Serialize(ISerializationData data)
		{
			base.Serialize(data);

			data.AddReferenceType(_pump, "Pump");
		}

		protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
		{
			get
			{
				// The order is fixed: SetupPorts reads ports 0 and 1 as the inlet pair and ports 2
				// and 3 as the exhaust pair.
				yield return WaterInletInputPortContext;
				yield return WaterInletOutputPortContext;
				yield return WaterExhaustInputPortContext;
				yield return WaterExhaustOutputPortContext;
			}
		}

		protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
		{
			if (ownerPorts)
			{
				Flows.Helper.SetupPorts(this, ports[0], ports[1], Data.InletData);
				Flows.Helper.SetupPorts(this, ports[2], ports[3], Data.ExhaustData);
			}
			else
			{
				Connection waterInletConnection = Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], Data.InletData, PhysicsHelper.WaterFlowConditionTag);
				Connection waterExhaustConnection = Flows.Helper.SetupAndConnectPorts(this, ports[2], ports[3], Data.ExhaustData, PhysicsHelper.WaterFlowConditionTag);

				// Each connection is registered as a dependent of the other, so the inlet and
				// exhaust water flows are linked both ways.
				waterInletConnection.AddDependent(waterExhaustConnection);
				waterExhaustConnection.AddDependent(waterInletConnection);
			}
		}

		protected override bool SetToOwner(bool updateAppearances)
		{
            base.SetToOwner(updateAppearances);

			// Every owner content item whose specification is a pump specification is removed
			// first, so no pump except the current one remains.
			LorsaRa.Common.Collections.Helper.Remove<IItemQuantity<Product, double>>(
                    Owner.Content
					,i => i.Item.Specification is Pump.Specification
				);

			if (Pump != null)
			{
				Owner.Content.Add(Pump, false);
			}

            // True is returned whatever the base call returned.
            return true;
		}

		protected override void ValidateData(object data)
		{
			base.ValidateData(data);

			ValidationHelper.ValidateArgument<Data>(data, "Data", true);
		}

		protected override bool IsSetRequired(EventArgs args, string propertyName)
		{
			bool value = false;

			// A change to Pump always requires a set; other properties follow the base rule.
			if (propertyName == "Pump")
			{
				value = true;
			}

			return value || base.IsSetRequired(args, propertyName);
		}

		protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
		{
			return new SchemaSymbolFactory(this);
		}

		protected override object DoClone(object context)
		{
			Specification clone = base.DoClone(context) as Specification;
			
			// Cleared first so the clone keeps nothing base.DoClone left there; a pump, if
			// present, is then cloned and assigned through the setter, which validates it and
			// gives it the clone's Contexts.
			clone._pump = null;

			if (Pump != null)
			{
				clone.Pump = Pump.CloneWithContext(context);
			}

			clone._regulatedProduct = null;

			return clone;
		}

		public abstract class
			Activator : Products.Specifications.ContextualSpecification.Activator
		{
			public override void FillProperties(IDeserializationData data, object item)
			{
				// After the base fill, the pump is assigned through the Pump setter instead of the
				// field, so a deserialized pump is validated and receives this specification's
				// Contexts.
				base.FillProperties(data, item);

				(item as Specification).Pump = (Product)data.GetPropertyValue("Pump");
			}
		}
	}
}
