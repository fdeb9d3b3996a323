/*
 * Specifies a flange connector with two mount point ports. The ports share one display name
 * resource but have distinct context ids. Ports are set up from the data's ConnectionData, input
 * first and output second, in the order PortContexts yields them. Non-owner ports are also
 * connected, but without a flow condition tag. The connector provides no schema symbol, and its
 * override for connecting ports to the owner does nothing.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.Properties;
using System;
using System.Collections.Generic;

namespace LorsaRa.Products.HVAC.Components.FlangeConnector
{
    public abstract class Specification : LorsaRa.Products.HVAC.Components.Specification
    {
        /// <summary>
        /// Both port contexts use the resource MountPointPort_Name, so only their ids tell them
        /// apart.
        /// </summary>
        public static readonly MultiCultureContext<Guid> InputMountPointPortContext =
            new MultiCultureContext<Guid>(new Guid(0xcc40539c, 0xf1bc, 0x4304, 0x81, 0x7e, 0x97, 0x07, 0xa8, 0x89,
                0x92, 0x53),
                new ResourceValue<string>("MountPointPort_Name"));
        public static readonly MultiCultureContext<Guid> OutputMountPointPortContext =
            new MultiCultureContext<Guid>(new Guid(0xde993100, 0x3119, 0x44f4, 0x9a, 0x94, 0x5a, 0x57, 0xb0, 0xde,
                0x87, 0xbb),
                new ResourceValue<string>("MountPointPort_Name"));

        #region Overrides of Object

        public override string Name
        {
            get => Resources.FlangeConnector;
        }

        #endregion Overrides of Object

        #region IOwnerWritable<Product>

        public new Data Data
        {
            get => base.Data as Data;
            set => base.Data = value;
        }
        #endregion IOwnerWritable<Product>

        #region Abstract member overrides

        protected override System.Collections.Generic.IEnumerable<MultiCultureContext<Guid>> PortContexts
        {
            get
            {
                yield return InputMountPointPortContext;
                yield return OutputMountPointPortContext;
            }
        }

        protected override void SetupPorts(Common.Connections.IConnectionPort[] ports, bool ownerPorts)
        {
            if (ownerPorts)
            {
                // Here ports[0] and ports[1] follow the order of PortContexts: input first, output
                // second.
                Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], this.Data.ConnectionData);
            }
            else
            {
                // null is passed where the flange passes the air inlet flow condition tag, so no
                // tag is given for this connection.
                Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], this.Data.ConnectionData, null);
            }
        }

        protected override void ValidateData(object data)
        {
            base.ValidateData(data);

            // ValidateData rejects data of any type other than this connector's Data.
            data.ValidateArgument<Data>(nameof(Data));
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            // No schema symbol factory is provided for this product.
            return null;
        }

        /// <summary>
        /// This is an empty override: the call has no effect whether connect is true or false.
        /// </summary>
        protected override void ConnectPortsToOwner(bool connect)
        {

        }

        #endregion Abstract member overrides
    }
}
