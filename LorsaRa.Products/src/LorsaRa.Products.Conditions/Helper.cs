using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;

namespace LorsaRa.Products.Conditions
{
    /// <summary>
    /// Makes the conditions on products that the product filters use.
    /// </summary>
    public static class Helper
    {
        /// <summary>A condition on the text of the multi-culture value of <paramref name="property"/>.</summary>
        public static MultiCultureValueCondition MultiCultureValueCondition(IProperty property) => new MultiCultureValueCondition(property);
    }

    /// <summary>
    /// Accepts the products whose multi-culture value of <see cref="Property"/> (e.g. the type or
    /// the name) contains <see cref="Value"/>, ignoring case; every product while the text is empty.
    /// </summary>
    public class MultiCultureValueCondition : Condition<Product>
    {
        private string _value;

        public MultiCultureValueCondition(IProperty property)
        {
            Property = property ?? throw new ArgumentNullException(nameof(property));
        }

        /// <summary>The property whose value is tested.</summary>
        public IProperty Property { get; }

        /// <summary>The text the value must contain.</summary>
        public string Value
        {
            get => _value;
            set => SetValue(nameof(Value), _value != value, value, ref _value, false);
        }

        public override bool IsAlwaysSatisfied() => string.IsNullOrEmpty(_value);

        public override bool IsSatisfied(Product item)
        {
            if (string.IsNullOrEmpty(_value))
            {
                return true;
            }
            if (item == null || !Property.TryGetValue(item, out object value))
            {
                return false;
            }
            string text = value is IMultiCulture<string> multiCulture ? multiCulture.Current : value?.ToString();
            return text != null && text.Contains(_value, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
