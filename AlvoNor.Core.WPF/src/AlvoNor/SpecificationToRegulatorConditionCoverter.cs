/*
 * Builds a condition that accepts products able to act as regulator for a given specification,
 * either through this binding converter or directly through CreateCondition; ConvertBack is not
 * supported.
 */
using System;
using System.Globalization;
using LorsaRa.Common.Conditions;
using LorsaRa.Products.Regulators;
using LorsaRa.Products;
using System.Windows.Data;

namespace AlvoNor {
    public class SpecificationToRegulatorConditionCoverter : IValueConverter {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
            ISpecificationWithRegulator specification = value as ISpecificationWithRegulator;
            // Values that are not ISpecificationWithRegulator, null included, are returned as they
            // are.
            if (specification == null) {
                return value;
            }
            return CreateCondition(specification);
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
        public static ICondition<Product> CreateCondition(ISpecificationWithRegulator specification) => new SpecificationRegulatorCondition(specification);
        public static SpecificationToRegulatorConditionCoverter Instance = new SpecificationToRegulatorConditionCoverter();

        private class SpecificationRegulatorCondition : Condition<Product> {
            private ISpecificationWithRegulator _specification;

            public SpecificationRegulatorCondition(ISpecificationWithRegulator specification) {
                _specification = specification;
            }
            public override Boolean IsSatisfied(Product item) {
                // A product qualifies only if its specification is an ISpecificationBase not yet
                // assigned to a regulated product, so a regulator already in use is rejected
                // before the validity check is asked.
                if (!(item.Specification is ISpecificationBase regulator) || regulator.RegulatedProduct != null) {
                    return false;
                }
                return _specification.IsValidRegulator(regulator);
            }
            /// <summary>
            /// Never reports itself as always satisfied, since IsSatisfied can return false.
            /// </summary>
            public override Boolean IsAlwaysSatisfied() => false;
        }
    }
}
