/*
 * Turns a recuperator specification into a condition accepting only products whose specification
 * is a roof specification that the recuperator specification reports as valid; ConvertBack is not
 * supported and Instance is a shared converter.
 */
using LorsaRa.Common.Conditions;
using LorsaRa.Products;
using Roof = LorsaRa.Products.HVAC.Components.Roof;
using Recuperator = LorsaRa.Products.HVAC.Units.Recuperator;
using System;
using System.Globalization;
using System.Windows.Data;

namespace AlvoNor {
    public class SpecificationToRoofConditionCoverter : IValueConverter {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
            Recuperator.Specification specification = value as Recuperator.Specification;
            if (specification == null) {
                // Other values, null included, pass through unchanged instead of becoming a
                // condition.
                return value;
            }
            return new PredicateCondition<Product>(p => {
                Roof.Specification roof = p.Specification as Roof.Specification;
                if (roof == null) {
                    return false;
                }
                return specification.IsValidRoof(roof);
            });
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
        public static SpecificationToRoofConditionCoverter Instance = new SpecificationToRoofConditionCoverter();
    }
}
