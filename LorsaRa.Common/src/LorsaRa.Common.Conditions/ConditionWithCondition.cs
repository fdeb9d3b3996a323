using System;
using LorsaRa.Common.Collections;

namespace LorsaRa.Common.Conditions
{
    /// <summary>
    /// A condition on items that applies the condition it holds to a value read from each item
    /// (e.g. the name of a product); every item passes while it holds none.
    /// </summary>
    public class ConditionWithCondition<T, V> : Condition<T>, IConditionWithCondition
    {
        private readonly Func<T, V> _value;
        private ICondition<object> _condition;

        public ConditionWithCondition(Func<T, V> value, ICondition<object> condition = null)
        {
            _value = value ?? throw new ArgumentNullException(nameof(value));
            _condition = condition;
        }

        /// <summary>The condition applied to the values.</summary>
        public ICondition<object> Condition
        {
            get => _condition;
            set => SetValue(nameof(Condition), _condition != value, value, ref _condition, false);
        }

        public override bool IsSatisfied(T item) => _condition == null || _condition.IsSatisfied(_value(item));
    }

    /// <summary>
    /// A condition on multi-culture values that applies the condition it holds to the value in the
    /// current culture.
    /// </summary>
    public class MultiCultureValueCondition<V> : ConditionWithCondition<IMultiCulture<V>, V>
    {
        public MultiCultureValueCondition(ICondition<object> condition = null)
            : base(value => value == null ? default : value.Current, condition)
        {
        }
    }
}
