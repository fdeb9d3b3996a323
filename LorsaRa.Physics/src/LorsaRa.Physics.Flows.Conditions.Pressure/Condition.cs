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
        /// Compares the static pressures; a port that carries no flow yet (a catalogue product) is
        /// judged by the flow its path gives for the asked flow. True when nothing is asked or no
        /// flow can be had.
        /// </summary>
        public override bool IsSatisfied(IConnectionPort port)
        {
            Flow desired = OneFlowData?.DesiredFlow;
            Flow flow = port.GetFlow(Context) ?? AvailableFlow(port);
            if (desired == null || flow == null)
            {
                return true;
            }
            return Mode == Modes.HigherThanOrEqual
                ? flow.StaticPressure() >= desired.StaticPressure()
                : flow.StaticPressure() <= desired.StaticPressure();
        }

        /// <summary>
        /// The flow at the end of the path from <paramref name="port"/> when the asked flow enters
        /// there (its static pressure is the pressure the product makes available), or null; the
        /// ports of the path keep no flow of it.
        /// </summary>
        private Flow AvailableFlow(IConnectionPort port)
        {
            Flow asked = OneFlowData?.Flow;
            ConnectionPath path = asked == null ? null : new[] { port }.FindConnectionPaths().FirstOrDefault();
            if (path == null)
            {
                return null;
            }
            port.SetFlow((Flow)asked.Clone(), Context);
            try
            {
                return FlowConnectionReactor.Solve(new[] { path }, null, Context) ? path.Output.GetFlow(Context) : null;
            }
            finally
            {
                foreach (IConnectionPort p in path.Connections.Select(c => c.Output).Prepend(port))
                {
                    p.DP.ClearValue(Flows.Connections.Helper.FlowProperty.ForContext(Context));
                }
            }
        }

        #endregion
    }
}
