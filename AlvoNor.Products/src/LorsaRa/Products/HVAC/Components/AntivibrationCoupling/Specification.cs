/*
 * Describes an antivibration coupling as a product with a single air path between two ports.
 * PortContexts names the input and output contexts, and SetupPorts passes ports[0] and ports[1] to
 * the flow helper together with Data.Air. For ports that are not owned, SetupPorts also creates
 * the connection and seeds its pressure state for each context. Later changes to the flow state
 * property go through the same SetPressureState call from DoOnPropertyChanged.
 */
namespace LorsaRa.Products.HVAC.Components.AntivibrationCoupling
{
    using LorsaRa.Common;
    using LorsaRa.Common.Collections;
    using LorsaRa.Common.Connections;
    using LorsaRa.Common.Contexts;
    using LorsaRa.Common.XML;
    using LorsaRa.Physics.Flows;
    using LorsaRa.Physics.Flows.Characteristics.Pressure;
    using LorsaRa.Products.Specifications;
    using LorsaRa.Products.Specifications.Flows;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class Specification : LorsaRa.Products.HVAC.Components.Specification
    {
        #region fields ******************************************************* fields

        /// <summary>
        /// Fixed identifier for the air input port context, paired with a localized name read from
        /// the resource key AirInputPort_Name.
        /// </summary>
        public static readonly MultiCultureContext<Guid> AirInputPortContext =
                               new MultiCultureContext<Guid>(
                                   new Guid("{8EF15D33-9A93-400C-BAD8-57A60E390B95}"),
                                   new ResourceValue<string>("AirInputPort_Name"));

        public static readonly MultiCultureContext<Guid> AirOutputPortContext =
                               new MultiCultureContext<Guid>(
                                   new Guid("{699B3EEF-26B2-47C6-9E27-6F5E035FCE6C}"),
                                   new ResourceValue<string>("AirOutputPort_Name"));

        #endregion fields

        #region properties ************************************************* properties

        /// <summary>
        /// Narrows base.Data to this namespace's Data. The as cast yields null for data of another
        /// type, and SetupPorts would then fail on Data.Air.
        /// </summary>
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

        public override string Name
        {
            get
            {
                return AlvoNor.Products.Properties.Resources.AntivibrationCoupling;
            }
        }

        #endregion properties

        #region overriden methods

        /// <summary>
        /// Yields the input context before the output context, the same order in which SetupPorts
        /// passes ports[0] and ports[1] to the flow helper.
        /// </summary>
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
            if (ownerPorts)
            {
                // Owned ports are only set up against Data.Air. No connection is returned on this
                // branch, so no pressure state is seeded.
                LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], Data.Air);
            }
            else
            {
                // The connection is tagged with the air inlet flow condition and is the target of
                // the state seeding below.
                Connection pressConn =
                    LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], Data.Air, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);

                // With contexts, each context id gets its own state read from this specification.
                // Without them, a single state is stored under a null context.
                if (Contexts != null)
                {
                    foreach (var context in Contexts)
                    {
                        LorsaRa.Physics.Flows.Characteristics.Pressure.Processor.SetPressureState(pressConn,
                            context.Id, LorsaRa.Physics.Flows.Helper.State(this, context.Id));
                    }
                }
                else
                {
                    LorsaRa.Physics.Flows.Characteristics.Pressure.Processor.SetPressureState(pressConn, null, LorsaRa.Physics.Flows.Helper.State(this, null));
                }
            }
        }

        protected override void ValidateData(object data)
        {
            base.ValidateData(data);

            // Runs after base validation and adds a check that data is this namespace's Data.
            ValidationHelper.ValidateArgument<Data>(data, "Data", true);
        }

        protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            // Only changes to the flow state property are forwarded. Any other property stops at
            // the base handler.
            if (property.DefaultContextProperty == LorsaRa.Physics.Flows.Helper.StateProperty)
            {
                // newValue must be a boxed double, or the cast throws InvalidCastException.
                double state = (double)newValue;
                // First() throws if port 0 has no input connection, so the ports must be connected
                // before the state changes. Only that first connection is updated, under the
                // changed property's context.
                LorsaRa.Physics.Flows.Characteristics.Pressure.Processor.SetPressureState(Ports[0].InputConnections.First(), property.Context, state);
            }
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return new SchemaSymbolFactory(this);
        }

        #endregion overriden methods
    }
}
