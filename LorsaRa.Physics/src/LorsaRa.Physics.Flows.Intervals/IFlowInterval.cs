#region Using Directives

using LorsaRa.Common.Containments;
using LorsaRa.Physics.Materials.Intervals;

#endregion

namespace LorsaRa.Physics.Flows.Intervals
{
    /// <summary>
    /// A set of flows: those of the media of <see cref="MaterialInterval"/> whose flow values
    /// (e.g. volume flow) satisfy every condition.
    /// </summary>
    public interface IFlowInterval : IContainment<Flow>
    {
        IMaterialInterval MaterialInterval { get; }

        IEnumerable<IContainment<Flow>> Conditions { get; }

        /// <summary>
        /// The flows that lie in this set and in <paramref name="other"/>.
        /// </summary>
        IFlowInterval Intersects(IFlowInterval other);
    }
}
