namespace LorsaRa.Physics.Flows.Conditions
{
    /// <summary>
    /// What is asked of the flows of a product, keyed by flow-condition tag.
    /// </summary>
    public class MultiFlowData : IMultiFlowData
    {
        public IDictionary<string, IOneFlowData> MultiData { get; } = new Dictionary<string, IOneFlowData>();
    }
}
