using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;

namespace LorsaRa.Products.Specifications.Flows
{
    /// <summary>
    /// Sets up the two ports of a flow through a component and joins them by the connection that
    /// carries the flow's processors.
    /// </summary>
    public static class Helper
    {
        /// <summary>Gives the ports the values of the input and output port data of <paramref name="data"/>.</summary>
        public static void SetupPorts(this SpecificationWithPorts specification, IConnectionPort input, IConnectionPort output, ConnectionData data)
        {
            Specifications.Helper.SetupPort(input, data?.InputPortData);
            Specifications.Helper.SetupPort(output, data?.OutputPortData);
        }

        /// <summary>
        /// Sets the ports up (see <see cref="SetupPorts"/>) and connects <paramref name="input"/>
        /// to <paramref name="output"/> for the specification with the processors of
        /// <paramref name="data"/>; the connection gets <paramref name="flowConnectionTag"/> unless
        /// it is null.
        /// </summary>
        public static Connection SetupAndConnectPorts(this SpecificationWithPorts specification, IConnectionPort input, IConnectionPort output, ConnectionData data, string flowConnectionTag = null)
        {
            SetupPorts(specification, input, output, data);
            var processors = data?.Processors?.ToArray() ?? Array.Empty<IFlowProcessor>();
            var connection = LorsaRa.Common.Connections.Helper.Connect(specification, input, output, new FlowConnectionReactor(processors));
            if (flowConnectionTag != null)
            {
                connection.SetFlowConnectionTagFast(flowConnectionTag);
            }
            specification.AddOwnConnection(connection);
            return connection;
        }
    }
}
