#region Using Directives

using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Conditions.Pressure
{
    /// <summary>
    /// Met by a port whose flow in the context has a static pressure that compares to that of the
    /// asked (desired) flow as <see cref="Mode"/> says.
    /// </summary>
    public class Condition : FlowCondition
    {
        #region Nested Types

        public enum Modes
        {
            HigherThanOrEqual,
            LowerThanOrEqual
        }

        #endregion

        #region Constructors

        public Condition(string context, IMultiFlowData flowData, string flowConnectionTag, Modes mode)
            : base(context, flowData, flowConnectionTag)
        {
            Mode = mode;
        }

        #endregion

        #region Properties

        public Modes Mode { get; }

        #endregion

        #region Methods

        /// <summary>
        /// True when nothing is asked or the port carries no flow yet; otherwise compares the
        /// static pressures.
        /// </summary>
        public override bool IsSatisfied(IConnectionPort port)
        {
            Flow desired = OneFlowData?.DesiredFlow;
            Flow flow = port.GetFlow(Context);
            if (desired == null || flow == null)
            {
                return true;
            }
            return Mode == Modes.HigherThanOrEqual
                ? flow.StaticPressure() >= desired.StaticPressure()
                : flow.StaticPressure() <= desired.StaticPressure();
        }

        #endregion
    }
}
