/*
 * Checks condition groups that combine child conditions with And or Or, the handling of children
 * that accept any value, and negation. Each test combines the shared Positive and Even predicates,
 * and a group's Children list raises change events when it is edited after construction.
 */
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Containments;

namespace LorsaRa.Common.Tests
{
    public class CoreConditionTests
    {
        private static readonly ICondition<int> Positive = new PredicateCondition<int>(i => i > 0);
        private static readonly ICondition<int> Even = new PredicateCondition<int>(i => i % 2 == 0);

        [Fact]
        public void GroupEvaluatesAndOr()
        {
            var and = new ConditionGroup<int>(LogicalMultaryOperators.And, Positive, Even);
            // The operator can be passed first to the constructor or set afterwards through
            // Operation; both forms are checked here.
            var or = new ConditionGroup<int>(Positive, Even) { Operation = LogicalMultaryOperators.Or };

            Assert.True(and.IsSatisfied(4));
            Assert.False(and.IsSatisfied(3));
            Assert.True(or.IsSatisfied(3));
            // -2 fails Positive but passes Even, so Or accepts it; -3 fails both and is refused.
            Assert.True(or.IsSatisfied(-2));
            Assert.False(or.IsSatisfied(-3));
        }

        [Fact]
        public void ChildrenThatAcceptEverythingAreLeftOut()
        {
            // An Or group with no children accepts every value and reports itself as always
            // satisfied.
            var empty = new ConditionGroup<int>(LogicalMultaryOperators.Or);
            var or = new ConditionGroup<int>(LogicalMultaryOperators.Or, Positive, empty);

            Assert.True(empty.IsSatisfied(-5));
            Assert.True(empty.IsAlwaysSatisfied());
            // If the empty group took part, Or would accept -5; the false result shows it is left
            // out, so only Positive decides.
            Assert.False(or.IsSatisfied(-5));
        }

        [Fact]
        public void ChildAddedLaterIsEvaluatedAndReported()
        {
            var group = new ConditionGroup<int>(LogicalMultaryOperators.And, Positive);
            string changed = null;
            group.PropertyChanged += (s, e) => changed = e.PropertyName;

            // Adding a child raises a change named Children.Count, and the And group then needs
            // both Positive and membership in {1, 2, 3}: 2 passes, 5 fails.
            group.Children.Add(new ContainmentCondition<int>(new EnumerableContainment<int>(1, 2, 3)));

            Assert.Equal("Children.Count", changed);
            Assert.True(group.IsSatisfied(2));
            Assert.False(group.IsSatisfied(5));
        }

        [Fact]
        public void NegatedConditionRefusesWhatTheInnerAccepts()
        {
            var notEven = new NegatableCondition<int>(Even, true);
            Assert.True(notEven.IsSatisfied(3));
            Assert.False(notEven.IsSatisfied(4));
        }
    }
}
