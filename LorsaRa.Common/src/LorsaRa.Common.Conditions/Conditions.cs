using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Conditions
{
    /// <summary>
    /// Tells whether an item satisfies it.
    /// </summary>
    public interface ICondition<in T>
    {
        bool IsSatisfied(T item);

        /// <summary>True when the condition accepts every item as it is set now (it is "empty").</summary>
        bool IsAlwaysSatisfied() => false;
    }

    /// <summary>
    /// Conditions combined by a logical operator.
    /// </summary>
    public interface IConditionGroup<T> : ICondition<T>
    {
        LogicalMultaryOperators Operation { get; }

        IEnumerable<ICondition<T>> Children { get; }
    }

    /// <summary>
    /// A condition group whose operator and children can be changed.
    /// </summary>
    public interface IConditionGroupWritable<T> : IConditionGroup<T>
    {
        new LogicalMultaryOperators Operation { get; set; }

        new IList<ICondition<T>> Children { get; }
    }

    /// <summary>
    /// Base of the conditions: reports changes of its settings and can be stored.
    /// </summary>
    public abstract class Condition<T> : NotifyPropertyChange, ICondition<T>, ISerializable
    {
        private string _name;

        /// <summary>Display name of the condition.</summary>
        public string Name
        {
            get => _name;
            set => SetValue(nameof(Name), _name != value, value, ref _name, false);
        }

        public abstract bool IsSatisfied(T item);

        /// <summary>True when the condition accepts every item as it is set now (it is "empty").</summary>
        public virtual bool IsAlwaysSatisfied() => false;

        public virtual void Serialize(ISerializationData data)
        {
            data.AddReferenceType(_name, nameof(Name));
        }

        /// <summary>Base of the activators of conditions: subclasses create the condition, the base reads its name.</summary>
        public abstract class Activator : IObjectActivator
        {
            public virtual bool CanFillProperties => true;

            public abstract object CreateObject(IDeserializationData data);

            public virtual void FillProperties(IDeserializationData data, object item)
            {
                ((Condition<T>)item)._name = data.GetPropertyValue<string>(nameof(Name), null);
            }
        }
    }

    /// <summary>
    /// Base of condition groups: an item satisfies an And group when it satisfies every child and
    /// an Or group when it satisfies at least one; children that are always satisfied are left
    /// out, and a group with no other children is satisfied by every item.
    /// </summary>
    public abstract class ConditionGroupBase<T> : Condition<T>, IConditionGroup<T>
    {
        public LogicalMultaryOperators Operation => GetOperation();

        public IEnumerable<ICondition<T>> Children => ChildrenInternal ?? Enumerable.Empty<ICondition<T>>();

        /// <summary>The operator combining the children.</summary>
        protected abstract LogicalMultaryOperators GetOperation();

        /// <summary>The children.</summary>
        protected abstract IEnumerable<ICondition<T>> ChildrenInternal { get; }

        private IEnumerable<ICondition<T>> ActiveChildren
        {
            get { return Children.Where(c => c != null && !c.IsAlwaysSatisfied()); }
        }

        public override bool IsSatisfied(T item)
        {
            var children = ActiveChildren.ToArray();
            if (children.Length == 0)
            {
                return true;
            }
            switch (Operation)
            {
                case LogicalMultaryOperators.And:
                    return children.All(c => c.IsSatisfied(item));
                case LogicalMultaryOperators.Or:
                    return children.Any(c => c.IsSatisfied(item));
                default:
                    throw new InvalidOperationException($"Unknown operator {Operation}.");
            }
        }

        public override bool IsAlwaysSatisfied() => !ActiveChildren.Any();
    }

    /// <summary>
    /// A group of conditions combined by <see cref="Operation"/> (And by default).
    /// </summary>
    public class ConditionGroup<T> : ConditionGroupBase<T>, IConditionGroupWritable<T>
    {
        private LogicalMultaryOperators _operation;
        private NotifyChangeList<ICondition<T>> _children = new();

        public ConditionGroup(LogicalMultaryOperators operation, params ICondition<T>[] children)
        {
            _operation = operation;
            foreach (var child in children ?? Array.Empty<ICondition<T>>())
            {
                if (child != null)
                {
                    _children.Add(child);
                }
            }
            RegisterSubChange(true, _children, nameof(Children));
        }

        public ConditionGroup(params ICondition<T>[] children)
            : this(LogicalMultaryOperators.And, children)
        {
        }

        /// <summary>The operator combining the children.</summary>
        public new LogicalMultaryOperators Operation
        {
            get => _operation;
            set => SetValue(nameof(Operation), _operation != value, value, ref _operation, false);
        }

        /// <summary>The children.</summary>
        public new NotifyChangeList<ICondition<T>> Children => _children;

        IList<ICondition<T>> IConditionGroupWritable<T>.Children => _children;

        LogicalMultaryOperators IConditionGroupWritable<T>.Operation
        {
            get => Operation;
            set => Operation = value;
        }

        protected override LogicalMultaryOperators GetOperation() => _operation;

        protected override IEnumerable<ICondition<T>> ChildrenInternal => _children;

        protected override object DoClone(object context)
        {
            var clone = (ConditionGroup<T>)base.DoClone(context);
            clone._children = _children.CloneWithContext(context);
            clone.RegisterSubChange(true, clone._children, nameof(Children));
            return clone;
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddValueType(_operation, nameof(Operation));
            data.AddArray(_children.ToArray(), nameof(Children));
        }

        /// <summary>Builds a <see cref="ConditionGroup{T}"/> back.</summary>
        public new class Activator : Condition<T>.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new ConditionGroup<T>(data.GetPropertyValue(nameof(Operation), LogicalMultaryOperators.And),
                                             data.GetPropertyValue<ICondition<T>[]>(nameof(Children), Array.Empty<ICondition<T>>()));
            }
        }
    }

    /// <summary>
    /// A condition that a delegate decides.
    /// </summary>
    public class PredicateCondition<T> : Condition<T>
    {
        private readonly Func<T, bool> _predicate;

        public PredicateCondition(Func<T, bool> predicate)
        {
            ValidationHelper.ValidateNonNullArgument(predicate, nameof(predicate));
            _predicate = predicate;
        }

        public override bool IsSatisfied(T item) => _predicate(item);
    }

    /// <summary>
    /// Satisfied by the items a containment contains.
    /// </summary>
    public class ContainmentCondition<T> : Condition<T>
    {
        public ContainmentCondition(IContainment<T> containment)
        {
            ValidationHelper.ValidateNonNullArgument(containment, nameof(containment));
            Containment = containment;
        }

        public IContainment<T> Containment { get; }

        public override bool IsSatisfied(T item) => Containment.Contains(item);

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddReferenceType(Containment, nameof(Containment));
        }

        /// <summary>Builds a <see cref="ContainmentCondition{T}"/> back.</summary>
        public new class Activator : Condition<T>.Activator
        {
            public override object CreateObject(IDeserializationData data) => new ContainmentCondition<T>(data.GetPropertyValue<IContainment<T>>(nameof(Containment)));
        }
    }

    /// <summary>
    /// A condition that may be inverted: when <see cref="IsNegated"/> is set it is satisfied by the
    /// items the inner condition refuses.
    /// </summary>
    public class NegatableCondition<T> : Condition<T>
    {
        private bool _isNegated;

        public NegatableCondition(ICondition<T> condition, bool inverted = false)
        {
            ValidationHelper.ValidateNonNullArgument(condition, nameof(condition));
            Condition = condition;
            _isNegated = inverted;
            RegisterSubChange(true, condition, nameof(Condition));
        }

        public ICondition<T> Condition { get; }

        public bool IsNegated
        {
            get => _isNegated;
            set => SetValue(nameof(IsNegated), _isNegated != value, value, ref _isNegated, false);
        }

        public override bool IsSatisfied(T item) => Condition.IsSatisfied(item) != _isNegated;

        public override bool IsAlwaysSatisfied() => !_isNegated && Condition.IsAlwaysSatisfied();
    }

    /// <summary>
    /// Satisfied by the items whose value of <see cref="Property"/> satisfies <see cref="Condition"/>;
    /// an item without a value of the property is not.
    /// </summary>
    public class PropertyCondition<T, V> : Condition<T>
    {
        public PropertyCondition(PropertyDefinitions.IProperty property, ICondition<V> condition)
        {
            ValidationHelper.ValidateNonNullArgument(property, nameof(property));
            ValidationHelper.ValidateNonNullArgument(condition, nameof(condition));
            Property = property;
            Condition = condition;
        }

        public PropertyDefinitions.IProperty Property { get; }

        public ICondition<V> Condition { get; }

        /// <summary>Reads the value of <see cref="Property"/> of <paramref name="item"/>; false when it has none of type <typeparamref name="V"/>.</summary>
        protected bool GetValue(T item, out V value)
        {
            if (Property.TryGetValue(item, out object result) && result is V typed)
            {
                value = typed;
                return true;
            }
            value = default;
            return false;
        }

        public override bool IsSatisfied(T item) => GetValue(item, out V value) && Condition.IsSatisfied(value);
    }
}

namespace LorsaRa.Common.Conditions
{
    /// <summary>
    /// Satisfied by the items whose text (their <see cref="object.ToString"/>) contains
    /// <see cref="Text"/>, as plain text, with wild cards or as a regular expression.
    /// </summary>
    public class TextCondition : Condition<object>
    {
        private string _text;
        private LorsaRa.Common.Text.FindTextTypes _findTypes = LorsaRa.Common.Text.FindTextTypes.CaseInsensitive;
        private bool _useWildCards;
        private bool _useRegularExpression;

        /// <summary>The text to find; an empty text accepts every item.</summary>
        public string Text
        {
            get => _text;
            set => SetValue(nameof(Text), _text != value, value, ref _text, false);
        }

        /// <summary>How the text is compared.</summary>
        public LorsaRa.Common.Text.FindTextTypes FindTypes
        {
            get => _findTypes;
            set => SetValue(nameof(FindTypes), _findTypes != value, value, ref _findTypes, false);
        }

        /// <summary>* and ? in the text stand for any characters.</summary>
        public bool UseWildCards
        {
            get => _useWildCards;
            set => SetValue(nameof(UseWildCards), _useWildCards != value, value, ref _useWildCards, false);
        }

        /// <summary>The text is a regular expression.</summary>
        public bool UseRegularExpression
        {
            get => _useRegularExpression;
            set => SetValue(nameof(UseRegularExpression), _useRegularExpression != value, value, ref _useRegularExpression, false);
        }

        public override bool IsSatisfied(object item)
        {
            if (IsAlwaysSatisfied())
            {
                return true;
            }
            return LorsaRa.Common.Text.Helper.Contains(item?.ToString(), _text, _findTypes, _useWildCards, _useRegularExpression);
        }

        public override bool IsAlwaysSatisfied() => string.IsNullOrEmpty(_text);
    }
}
