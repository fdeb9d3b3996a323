#region Using Directives

using LorsaRa.Common.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Connections
{
    /// <summary>
    /// Changes the flow that passes a connection: a pressure loss or gain, heating, cooling,
    /// heat recovery, noise. <see cref="FlowConnectionReactor.Solve"/> runs the processors of each
    /// connection in their order.
    /// </summary>
    public interface IFlowProcessor
    {
        /// <summary>
        /// The characteristic the processor evaluates.
        /// </summary>
        object Characteristic { get; }

        /// <summary>
        /// Changes <paramref name="outputFlow"/>, which starts as a copy of the connection's input
        /// flow, in the context. Values for the connection's owner go to
        /// <paramref name="propertyValues"/>. Returns false when the flow cannot be computed.
        /// </summary>
        bool Process(IConnection connection, string context, Flow inputFlow, Flow outputFlow, IList<PropertyValue> propertyValues);
    }
}
