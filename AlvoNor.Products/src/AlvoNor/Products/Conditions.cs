using LorsaRa.Common.Conditions;
using LorsaRa.Products;
using LorsaRa.Common;
using System;
using System.Linq;

namespace AlvoNor.Products
{
    /// <summary>
    /// Matches products whose specification is of the given type and whose current Type text
    /// contains the given part. The match is ordinal and case-sensitive.
    /// </summary>
    public class ComponentTypeCondition : Condition<Product>
    {
        private string _componentTypePart;
        private Type _specificationType;

        /// <summary>
        /// Create a new instance of <see cref="ComponentTypeCondition"/>
        /// </summary>
        /// <param name="specificationType">Type to satisfy</param>
        public ComponentTypeCondition(Type specificationType, string typePart)
        {
            ValidationHelper.ValidateNonNullArgument(specificationType, "specificationType");
            // Rejects a null or empty part. The reported argument name is "unitType".
            ValidationHelper.ValidateNonNullOrEmptyArgument(typePart, "unitType");
            _specificationType = specificationType;
            _componentTypePart = typePart;
        }

        /// <summary>
        /// Gets whether condition can satisfy all the items
        /// </summary>
        /// <returns>true if all product contain unit type; otherwise false</returns>
        public override bool IsAlwaysSatisfied()
        {
            return false;
        }

        /// <summary>
        /// Determines whether given item type is of correct type and Type attribute
        /// contains given typePart
        /// </summary>
        /// <param name="item">Product to test</param>
        /// <returns>true if item is of correct type and contain part of type; otherwise false</returns>
        public override bool IsSatisfied(Product item)
        {
            if (!_specificationType.IsInstanceOfType(item.Specification)) return false;

            // A product without Type text never matches.
            string type = item.Type?.Current;
            return type != null && type.Contains(_componentTypePart);
        }
    }

    /// <summary>
    /// Matches when the product's unit type appears inside the configured text as a word with a
    /// space on each side.
    /// </summary>
    public class ComponentUnitTypeCondition : Condition<Product>
    {
        private string _unitType;
        private Type _specificationType;

        /// <summary>
        /// Create a new instance of <see cref="ComponentUnitTypeCondition"/>
        /// </summary>
        /// <param name="specificationType">Type to satisfy</param>
        public ComponentUnitTypeCondition(
            Type specificationType,
            string unitType)
        {
            ValidationHelper.ValidateNonNullArgument(specificationType, "specificationType");
            ValidationHelper.ValidateNonNullOrEmptyArgument(unitType, "unitType");
            _specificationType = specificationType;
            _unitType = unitType;
        }

        /// <summary>
        /// Gets whether condition can satisfy all the items
        /// </summary>
        /// <returns>true if all product contain unit type; otherwise false</returns>
        public override bool IsAlwaysSatisfied()
        {
            return false;
        }

        /// <summary>
        /// Determines whether all given items are of given type and contain
        /// unit type in their Type attribute
        /// </summary>
        /// <param name="item">Product to test</param>
        /// <returns>true if item is of correct type and contain given unit type; otherwise false</returns>
        public override bool IsSatisfied(Product item)
        {
            if (!_specificationType.IsInstanceOfType(item.Specification))
                return false;

            string unitType = Helper.UnitType(item);
            if (string.IsNullOrEmpty(unitType))
                return false;

            // Each occurrence is checked in turn. For " A B ", unit "A" is at index 1 and is
            // followed by a space, so it matches.
            int i = _unitType.IndexOf(unitType);
            while (i >= 0)
            {
                // An occurrence at index 0 has no leading space and fails.
                // An occurrence that ends the text has no trailing space and fails.
                if (i >= 1 && (i + unitType.Length) < _unitType.Length
                    && _unitType[i - 1] == ' ' && _unitType[i + unitType.Length] == ' ')
                    return true;
                i = _unitType.IndexOf(unitType, i + 1);
            }

            return false;
        }
    }
}
