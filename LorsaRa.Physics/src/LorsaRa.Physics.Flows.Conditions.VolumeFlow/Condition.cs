#region Using Directives

using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Physics.Flows.Intervals;

#endregion

namespace LorsaRa.Physics.Flows.Conditions.VolumeFlow
{
    /// <summary>
    /// Met by a port whose valid flows allow the volume flow of the asked flow.
    /// </summary>
    public class Condition : FlowCondition
    {
        #region Constructors

        public Condition(string context, IMultiFlowData flowData, string flowConnectionTag)
            : base(context, flowData, flowConnectionTag)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when the port has no valid-flow interval or its volume-flow interval contains the
        /// asked volume flow.
        /// </summary>
        public override bool IsSatisfied(IConnectionPort port)
        {
            Flow flow = OneFlowData?.Flow;
            if (flow == null)
            {
                return true;
            }
            var interval = port.GetValidFlow().Interval<double>(Flows.Helper.VolumeFlowProperty);
            return interval == null || interval.Contains(flow.VolumeFlow());
        }

        #endregion
    }
}
