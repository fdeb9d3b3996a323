#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;

#endregion

namespace LorsaRa.Physics.Materials.Intervals
{
    /// <summary>
    /// A set of media (their dynamic properties, e.g. temperature and pressure) given by
    /// conditions on their properties; a medium belongs to it when every condition holds.
    /// </summary>
    public interface IMaterialInterval : IContainment<DynamicProperties>
    {
        IEnumerable<IContainment<DynamicProperties>> Conditions { get; }
    }
}
