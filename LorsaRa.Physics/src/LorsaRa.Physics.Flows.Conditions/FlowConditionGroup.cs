#region Using Directives

using LorsaRa.Common.Conditions;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Conditions
{
    /// <summary>
    /// The flow conditions a product's ports must meet together: each condition by the input port
    /// that carries its flow tag.
    /// </summary>
    public class FlowConditionGroup : ICondition<IEnumerable<IConnectionPort>>
    {
        #region Constructors

        public FlowConditionGroup(string context, IMultiFlowData flowData, params IFlowCondition[] conditions)
        {
            Context = context;
            FlowData = flowData;
            Conditions = conditions ?? Array.Empty<IFlowCondition>();
        }

        #endregion

        #region Properties

        public string Context { get; }

        public IMultiFlowData FlowData { get; }

        public IFlowCondition[] Conditions { get; }

        #endregion

        #region Methods

        /// <summary>
        /// True when every condition is met by an input port (no connection ends at it) that
        /// carries its flow tag; a condition whose tag no such port carries fails.
        /// </summary>
        public bool IsSatisfied(IEnumerable<IConnectionPort> ports)
        {
            var list = ports?.Where(p => !p.OutputConnections.Any()).ToList() ?? new List<IConnectionPort>();
            return Conditions.All(c => list.Any(p => p.FlowConnectionTag() == c.FlowConnectionTag && c.IsSatisfied(p)));
        }

        #endregion
    }
}
