#region Using Directives

using LorsaRa.Common.Conditions;
using LorsaRa.Common.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Conditions
{
    /// <summary>
    /// A condition on the port of a product through which one of the asked flows (the one of
    /// <see cref="FlowConnectionTag"/>) enters.
    /// </summary>
    public interface IFlowCondition : ICondition<IConnectionPort>
    {
        string FlowConnectionTag { get; }
    }
}
