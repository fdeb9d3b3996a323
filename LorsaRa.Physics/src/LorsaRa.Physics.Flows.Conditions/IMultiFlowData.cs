namespace LorsaRa.Physics.Flows.Conditions
{
    /// <summary>
    /// What is asked of the flows of a product, keyed by flow-condition tag (e.g.
    /// <see cref="Helper.AirInletFlowConditionTag"/>).
    /// </summary>
    public interface IMultiFlowData
    {
        IDictionary<string, IOneFlowData> MultiData { get; }
    }
}
