#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;

#endregion

namespace LorsaRa.Physics.Materials.Intervals
{
    /// <summary>
    /// Builds the conditions of material intervals.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The media whose value of <paramref name="property"/> lies in <paramref name="containment"/>.
        /// </summary>
        public static PropertyValueContainment<DynamicProperties, T> ToMaterialContainment<T>(this DynamicProperty property, IContainment<T> containment)
        {
            return new PropertyValueContainment<DynamicProperties, T>(property, containment);
        }
    }
}
