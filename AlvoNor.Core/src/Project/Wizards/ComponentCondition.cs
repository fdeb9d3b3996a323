/*
 * Tests whether a product, or any product nested in its content, has a specification whose type is
 * the requested type or derives from it. IsSatisfied hands off to a recursive helper that checks
 * the product's own specification first and then descends into each content item.
 */
using LorsaRa.Common.Conditions;
using LorsaRa.Products;

using System.Linq;

namespace AlvoNor.Core.Project.Wizards
    {
    public class ComponentCondition : Condition<Product>
        {
        #region Fields

        private System.Type _requestedType;

        #endregion


        #region Constructors

        public ComponentCondition(System.Type requestedType)
            {
            this.Name = "Neprelozeno - podmínka na typ specifikace";
            _requestedType = requestedType;
            }

        #endregion


        #region SpecificMethods

        public override bool IsSatisfied(Product item)
            {
            return this.DoIsSatisfied(item);
            }

        public override bool IsAlwaysSatisfied()
            {
            return false;
            }

        #endregion


        #region HelperMethods

        private bool DoIsSatisfied(Product product)
            {
            var productType = product.Specification?.GetType();
            // A product without a specification yields a null type, for which IsAssignableFrom
            // returns false, so the search moves on to the content.
            if (RequestedType.IsAssignableFrom(productType))
                {
                return true;
                }

            // Recursion follows the nesting of content, and an empty content list ends that branch
            // with false.
            return product.Content.Any(i => DoIsSatisfied(i.Item));
            }

        #endregion


        #region Properties

        public System.Type RequestedType
            {
            get { return _requestedType; }
            }

        #endregion
        }
    }
