#region Using Directives

using LorsaRa.Common.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Conditions
{
    /// <summary>
    /// Base of the flow conditions: the asked flow of a tag in a context.
    /// </summary>
    public abstract class FlowCondition : IFlowCondition
    {
        #region Constructors

        protected FlowCondition(string context, IMultiFlowData flowData, string flowConnectionTag)
        {
            Context = context;
            FlowData = flowData;
            FlowConnectionTag = flowConnectionTag;
        }

        #endregion

        #region Properties

        public string Context { get; }

        public IMultiFlowData FlowData { get; }

        public string FlowConnectionTag { get; }

        /// <summary>
        /// What is asked of the flow of the tag, or null.
        /// </summary>
        protected IOneFlowData OneFlowData => FlowData?.MultiData != null && FlowData.MultiData.TryGetValue(FlowConnectionTag, out IOneFlowData data) ? data : null;

        #endregion

        #region Methods

        public abstract bool IsSatisfied(IConnectionPort port);

        #endregion
    }
}
