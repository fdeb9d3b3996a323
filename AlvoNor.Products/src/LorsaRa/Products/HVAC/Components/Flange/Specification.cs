/*
 * Specifies a flange as a two-port air component. PortContexts yields input then output, and
 * SetupPorts relies on that order by taking ports[0] as input and ports[1] as output, together
 * with the data's Air section. Owner ports are only set up. Other ports are also connected, with
 * the air inlet flow condition tag. A change of the state property is pushed to the pressure state
 * of the first input connection of the first port, for the context the change was made in.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorsaRa.Products.HVAC.Components.Flange
{
    public abstract class Specification : LorsaRa.Products.HVAC.Components.Specification
    {
        public static readonly MultiCultureContext<Guid> AirInputPortContext =
            new MultiCultureContext<Guid>(new Guid(0xF223F991, 0x09EF, 0x469A, 0xAE, 0xFE, 0x1D, 0xAB, 0x83, 0x91,
                0x21, 0xBE),
                new ResourceValue<string>("AirInputPort_Name"));
        public static readonly MultiCultureContext<Guid> AirOutputPortContext =
            new MultiCultureContext<Guid>(new Guid(0xff210392, 0x5731, 0x44fe, 0xa3, 0xa3, 0xa6, 0xa9, 0x55, 0x8f,
                0x01, 0x00),
                new ResourceValue<string>("AirOutputPort_Name"));
        #region Overrides of Object

        public override string Name
        {
            get => Resources.Flange;
        }

        #endregion Overrides of Object

        #region IOwnerWritable<Product>

        /// <summary>
        /// This is a typed view of the base data and yields null when the base data is not a flange
        /// Data. ValidateData checks the data against this type.
        /// </summary>
        public new Data Data
        {
            get => base.Data as Data;
            set => base.Data = value;
        }
        #endregion IOwnerWritable<Product>
        #region Abstract member overrides

        protected override System.Collections.Generic.IEnumerable<MultiCultureContext<System.Guid>>
            PortContexts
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
                // Here ports[0] and ports[1] follow the order of PortContexts: input first, output
                // second.
                Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], this.Data.Air);
            }
            else
            {
                Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], this.Data.Air,
                    Physics.Flows.Helper.AirInletFlowConditionTag);
            }
        }

        protected override void ValidateData(object data)
        {
            base.ValidateData(data);

            data.ValidateArgument<Data>(nameof(Data));
        }

        protected override void DoOnPropertyChanged(DynamicProperty property, object newValue,
            object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            // This matches the state property in whatever context it was set for, and
            // property.Context is passed on so that only that context's pressure state changes.
            if (property.DefaultContextProperty == Physics.Flows.Helper.StateProperty)
            {
                // The new state must be a boxed double. Any other type throws
                // InvalidCastException, and null throws NullReferenceException.
                var value = (double)newValue;

                // First throws if the input port has no input connection yet.
                Processor.SetPressureState(Ports[0].InputConnections.First(), property.Context, value);
            }
        }

        /// <summary>
        /// The factory receives this specification and reads Data.Air from it when the node is
        /// created.
        /// </summary>
        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return new SchemaSymbolFactory(this);
        }

        #endregion Abstract member overrides
    }
}
