#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;

#endregion

namespace LorsaRa.Physics.Flows.Intervals
{
    /// <summary>
    /// Builds the conditions of flow intervals and reads them back.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The flows whose value of <paramref name="property"/> lies in <paramref name="containment"/>.
        /// </summary>
        public static PropertyValueContainment<Flow, T> ToFlowContainment<T>(this DynamicProperty property, IContainment<T> containment)
        {
            return new PropertyValueContainment<Flow, T>(property, containment);
        }

        /// <summary>
        /// The interval of values the flow interval allows for the double-valued
        /// <paramref name="property"/>, or null.
        /// </summary>
        public static IInterval<double> Interval(this IFlowInterval flowInterval, DynamicProperty property)
        {
            return flowInterval.Interval<double>(property);
        }

        /// <summary>
        /// The interval the flow interval allows for <paramref name="property"/> (among its flow
        /// conditions, then its material's), or null.
        /// </summary>
        public static IInterval<T> Interval<T>(this IFlowInterval flowInterval, DynamicProperty property)
        {
            if (flowInterval == null)
            {
                return null;
            }
            return flowInterval.Conditions.OfType<PropertyValueContainment<Flow, T>>().Where(c => c.Property == property).Select(c => c.Containment).OfType<IInterval<T>>().FirstOrDefault()
                   ?? flowInterval.MaterialInterval?.Conditions.OfType<PropertyValueContainment<DynamicProperties, T>>().Where(c => c.Property == property).Select(c => c.Containment).OfType<IInterval<T>>().FirstOrDefault();
        }
    }
}
