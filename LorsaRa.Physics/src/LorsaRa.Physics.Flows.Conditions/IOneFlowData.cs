#region Using Directives

using LorsaRa.Physics.Flows.Intervals;

#endregion

namespace LorsaRa.Physics.Flows.Conditions
{
    /// <summary>
    /// What is asked of one flow of a product: the flow it gets, the flow wanted out of it, and the
    /// flows its ports must accept.
    /// </summary>
    public interface IOneFlowData
    {
        /// <summary>The flow the product gets.</summary>
        Flow Flow { get; }

        /// <summary>The flow wanted (for a flow marked as difference, the change wanted).</summary>
        Flow DesiredFlow { get; }

        /// <summary>The flows the product's ports must accept.</summary>
        IFlowInterval FlowInterval { get; }
    }
}
