/*
 * Describes a conjunction as a product with one air path through two ports. PortContexts lists the
 * input and output contexts, and SetupPorts binds ports[0] and ports[1] to Data.Air. For ports
 * that are not owned, SetupPorts also connects them and seeds the pressure state on the new
 * connection. A later change to the flow state property is written to the first input connection
 * of port 0, under the context of the changed property.
 */
namespace LorsaRa.Products.HVAC.Components.Conjunction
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
        /// Fixed identifier for the air input port context, with a localized name read from the
        /// resource key AirInputPort_Name. It differs from the antivibration coupling's Guid, so
        /// the contexts of the two products stay distinct.
        /// </summary>
        public static readonly MultiCultureContext<Guid> AirInputPortContext =
                               new MultiCultureContext<Guid>(
                                   new Guid("{653FCFC2-B017-4791-B447-28078DB91867}"),
                                   new ResourceValue<string>("AirInputPort_Name"));

        public static readonly MultiCultureContext<Guid> AirOutputPortContext =
                               new MultiCultureContext<Guid>(
                                   new Guid("{DB3EAAC6-C1D9-46EE-9192-96A5A07B4122}"),
                                   new ResourceValue<string>("AirOutputPort_Name"));

        #endregion fields

        #region properties ************************************************* properties

        public override string Name
        {
            get
            {
                return AlvoNor.Products.Properties.Resources.Conjunction;
            }
        }

        /// <summary>
        /// Narrows base.Data to conjunction Data. The as cast yields null for other data, and
        /// Data.Air in SetupPorts would then throw.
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

        #endregion properties

        #region overriden methods

        /// <summary>
        /// Input before output, the same order in which SetupPorts hands ports[0] and ports[1] to
        /// the flow helper.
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
                // On owned ports, only the port setup against Data.Air happens. No connection is
                // created and no state is seeded.
                LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], Data.Air);
            }
            else
            {
                // The new connection is tagged as an air inlet flow and receives the pressure
                // state below.
                Connection pressConn =
                    LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], Data.Air, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);

                // For example, with two contexts SetPressureState runs twice, once per context id.
                // With null Contexts it runs once, with a null context.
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

            // Runs after the base check and requires the data to be conjunction Data.
            ValidationHelper.ValidateArgument<Data>(data, "Data", true);
        }

        protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            // Only the flow state property is forwarded to the pressure processor.
            if (property.DefaultContextProperty == LorsaRa.Physics.Flows.Helper.StateProperty)
            {
                // The new value must be a boxed double, or the cast throws InvalidCastException.
                double state = (double)newValue;
                // First() throws when port 0 has no input connection, so this relies on
                // SetupAndConnectPorts having connected the ports.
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
