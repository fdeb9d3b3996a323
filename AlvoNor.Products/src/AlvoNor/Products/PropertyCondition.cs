/*
 * A product condition that, when given a preferred product, lets only that product through, and
 * only once, among products that share its property value. The preferred value is read at
 * construction. Items whose value matches it pass only if they are the preferred product and
 * nothing has passed before, and items whose value is unreadable or null fail. All other items
 * fall back to the base condition.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;

namespace AlvoNor.Products
{
    [Obsolete("THIS CONDITION IS SATISFIED ONLY ONE TIME. Use LorsaRa.Common.Conditions.PropertyCondition<T,V> instead if you don't require this condition behavior.")]
    public class PropertyCondition<V> : PropertyCondition<Product, V>
    {
        private bool _skipNext;
        private Product? _preferedItem;
        private Product? _container;
        private V? _value;

        public PropertyCondition(IProperty property, Product preferedProduct, Product container,
         ICondition<V> condition) : base(property, condition)
        {
            _container = container;
            _preferedItem = preferedProduct;

            if (_preferedItem != null)
                GetValue(_preferedItem, out _value);
        }

        public override bool IsSatisfied(Product item)
        {
            // The lock keeps the check and update of _skipNext together when one instance is
            // evaluated from several threads.
            lock (this)
            {
                if (_preferedItem != null)
                {
                    if (GetValue(item, out V value) && value != null)
                    {
                        if (value.Equals(_value))
                        {
                            if (_skipNext)
                                return false;

                            _skipNext = Helper.ProductsComparer.Equals(item, _preferedItem);

                            return _skipNext;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                return base.IsSatisfied(item);
            }
        }
    }
}
