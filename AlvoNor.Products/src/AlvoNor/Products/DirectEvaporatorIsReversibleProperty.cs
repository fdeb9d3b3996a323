/*
 * Exposes the reversible flag of a product's direct evaporator as a bool property on Product,
 * reading and writing it through the product's specification data. A single shared instance exists
 * because the constructor is private. GetValue and SetValue walk the same chain, from Product to
 * its Specification cast to Specification, then Data, then DirectEvaporator, and stop quietly when
 * any link is missing: GetValue reports not found with a null value instead of throwing, and
 * SetValue does nothing. The flag itself lives in the evaporator's IsReversibleProperty, so this
 * class holds no value of its own.
 */
#region Using Directives

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Units.Recuperator;
using AlvoNor.Products.Properties;

using DirectEvaporatorSpecification = LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification;

#endregion

namespace AlvoNor.Products
{
    public class DirectEvaporatorIsReversibleProperty
        : Property
    {
        #region Singleton

        public static readonly DirectEvaporatorIsReversibleProperty Instance = new DirectEvaporatorIsReversibleProperty();

        #endregion Singleton

        private DirectEvaporatorIsReversibleProperty()
            : base(nameof(DirectEvaporatorIsReversibleProperty),
                   default,
                   typeof(Product),
                   new MetadataCollection())
        {
            // Places the property in the inlet group and gives it a resource-based display name.
            LorsaRa.Common.Metadata.Group[Metadata] = Resources.Inlet;
            LorsaRa.Common.Metadata.Name.SetValue(Metadata, new ResourceValue<string>("DirectEvaporatorIsReversible"));
        }

        #region Methods

        protected override object GetDefaultValue(object owner)
        {
            // Boxed false, in line with GetValueType reporting bool.
            return false;
        }

        protected override bool GetIsReadOnly(object owner)
        {
            return false;
        }

        protected override bool GetValue(object owner,
                                         out object value,
                                         bool throwExceptionIfNotFound)
        {
            // The as-casts turn a non-Product owner or a different specification type into null,
            // so such owners fall into the not-found branch below.
            var specification = (owner as Product)?.Specification as Specification;

            if (specification == null ||
                specification.Data == null)
            {
                value = default;
                return false;
            }

            var directEvaporator = specification.Data.DirectEvaporator;

            if (directEvaporator == null)
            {
                value = default;
                return false;
            }

            // Reads through the evaporator specification's own property indexer; the result is
            // handed on as an object without conversion.
            value = DirectEvaporatorSpecification.IsReversibleProperty[directEvaporator];

            return true;
        }

        protected override System.Type GetValueType(object owner)
        {
            return typeof(bool);
        }

        protected override void SetValue(object owner,
                                         object value)
        {
            var specification = (owner as Product)?.Specification as Specification;

            if (specification == null ||
                specification.Data == null)
            {
                return;
            }

            var directEvaporator = specification.Data.DirectEvaporator;

            if (directEvaporator == null)
            {
                return;
            }

            // The value is stored as given; no bool conversion or check happens here.
            DirectEvaporatorSpecification.IsReversibleProperty[directEvaporator] = value;
        }

        #endregion Methods
    }
}
