/*
 * Turns a Specification value into a condition that accepts only products whose specification is
 * an actuator specification that the given specification reports as valid; ConvertBack is not
 * supported and Instance is a shared converter.
 */
using System;
using System.Globalization;
using LorsaRa.Common.Conditions;
using LorsaRa.Products.HVAC.Components.Damper;
using Actuator = LorsaRa.Products.Electrical.Components.Actuator;
using System.Windows.Data;

namespace AlvoNor {
    public class SpecificationToActuatorConditionCoverter : IValueConverter {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
            Specification specification = value as Specification;
            if (specification == null) {
                // Any other value, null included, passes through unchanged instead of becoming a
                // condition.
                return value;
            }
            return new PredicateCondition<LorsaRa.Products.Product>(p => {
                Actuator.Specification actuator = p.Specification as Actuator.Specification;
                if (actuator == null) {
                    return false;
                }
                return specification.IsValidActuator(actuator);
            });
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
        public static SpecificationToActuatorConditionCoverter Instance = new SpecificationToActuatorConditionCoverter();
    }
}
