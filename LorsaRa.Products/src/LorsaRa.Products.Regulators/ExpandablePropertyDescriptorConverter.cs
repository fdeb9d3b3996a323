using System.ComponentModel;

namespace LorsaRa.Products.Regulators
{
    /// <summary>
    /// Lets property editors show the properties of a value (e.g. regulator data) expanded under it.
    /// </summary>
    public class ExpandablePropertyDescriptorConverter : ExpandableObjectConverter
    {
    }
}
