namespace LorsaRa.Common.Conditions
{
    /// <summary>
    /// A condition that holds another one, e.g. one that applies its condition to the value of a
    /// property of the items.
    /// </summary>
    public interface IConditionWithCondition
    {
        /// <summary>The condition held.</summary>
        ICondition<object> Condition { get; set; }
    }

    /// <summary>
    /// Helpers of conditions.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The conditions held one in another, from <paramref name="condition"/> (when
        /// <paramref name="includeThis"/>) inwards through <see cref="IConditionWithCondition"/>.
        /// </summary>
        public static IEnumerable<object> UnwrapAll(object condition, bool includeThis)
        {
            if (includeThis && condition != null)
            {
                yield return condition;
            }
            var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
            while (condition is IConditionWithCondition wrapper && visited.Add(wrapper) && wrapper.Condition != null)
            {
                condition = wrapper.Condition;
                yield return condition;
            }
        }
    }
}
