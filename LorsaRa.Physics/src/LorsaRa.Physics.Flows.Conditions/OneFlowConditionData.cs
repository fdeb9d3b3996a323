/*
 * Holds, unchanged after construction, one flow, the flow wanted in its place and the interval of
 * acceptable flows, as IOneFlowData.
 */
#region Using Directives

using LorsaRa.Physics.Flows.Intervals;

#endregion

namespace LorsaRa.Physics.Flows.Conditions
{
    /// <summary>
    /// What is asked of one flow of a product.
    /// </summary>
    public class OneFlowConditionData : IOneFlowData
    {
        #region Constructors

        /// <summary>
        /// Takes the values as given, without null checks.
        /// </summary>
        public OneFlowConditionData(Flow flow, Flow desiredFlow, IFlowInterval flowInterval)
        {
            Flow = flow;
            DesiredFlow = desiredFlow;
            FlowInterval = flowInterval;
        }

        #endregion

        #region Properties

        public Flow Flow { get; }

        public Flow DesiredFlow { get; }

        public IFlowInterval FlowInterval { get; }

        #endregion
    }
}
