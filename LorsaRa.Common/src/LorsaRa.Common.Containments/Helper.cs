using LorsaRa.Common.Collections;

namespace LorsaRa.Common.Containments
{
    /// <summary>
    /// Builds containments and reads intervals.
    /// </summary>
    public static class Helper
    {
        /// <summary>The containment of the one value.</summary>
        public static IContainment<T> ToContainment<T>(this T value) => new EnumerableContainment<T>(value);

        /// <summary>The containment of the values.</summary>
        public static IContainment<T> ToContainment<T>(this IEnumerable<T> values) => new EnumerableContainment<T>(values);

        /// <summary>The containment of the values of the array.</summary>
        public static IContainment<T> ToContainment<T>(this T[] values) => new EnumerableContainment<T>(values);

        /// <summary>The distance between the bounds of the interval.</summary>
        public static double Length(this IInterval<double> interval)
        {
            ValidationHelper.ValidateNonNullArgument(interval, nameof(interval));
            return interval.ToValue - interval.FromValue;
        }

        /// <summary>
        /// The first containment on the value of <paramref name="property"/> among
        /// <paramref name="containment"/> and, when it has children, among its children; null when none is.
        /// </summary>
        public static IContainment<TOwner> FirstOrDefault<TOwner>(IContainment<TOwner> containment, DynamicProperty property)
        {
            return Flatten(containment).FirstOrDefault(c => c is PropertyValueContainment<TOwner, double> d && d.Property == property
                || IsOnProperty(c, property));
        }

        private static bool IsOnProperty<TOwner>(IContainment<TOwner> containment, DynamicProperty property)
        {
            var type = containment.GetType();
            while (type != null && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(PropertyValueContainment<,>)))
            {
                type = type.BaseType;
            }
            return type != null && ReferenceEquals(type.GetProperty(nameof(PropertyValueContainment<TOwner, object>.Property)).GetValue(containment), property);
        }

        private static IEnumerable<IContainment<TOwner>> Flatten<TOwner>(IContainment<TOwner> containment)
        {
            if (containment == null)
            {
                yield break;
            }
            yield return containment;
            if (containment is IChildren<IContainment<TOwner>> parent && parent.Children != null)
            {
                foreach (var child in parent.Children)
                {
                    foreach (var c in Flatten(child))
                    {
                        yield return c;
                    }
                }
            }
        }
    }
}
