using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

namespace LorsaRa.Products.Regulators
{
    /// <summary>
    /// Base of the specifications of regulators: the regulated product (set by the regulated
    /// product's specification), the states the regulator can take and their names.
    /// </summary>
    public abstract class SpecificationBase : ContextualSpecification, ISpecification
    {
        #region Fields

        private Product _regulatedProduct;

        #endregion

        #region Properties

        /// <summary>The regulated product; a change calls <see cref="OnRegulatedProductChanged"/>.</summary>
        public Product RegulatedProduct
        {
            get => _regulatedProduct;
            set
            {
                if (ReferenceEquals(value, _regulatedProduct))
                {
                    return;
                }
                var old = _regulatedProduct;
                _regulatedProduct = value;
                OnRegulatedProductChanged(value, old);
                OnPropertyChanged(nameof(RegulatedProduct), value, old);
            }
        }

        /// <summary>The states the regulator can take; from 0 (off) to 1 (full) by default.</summary>
        public virtual IContainment<double> ValidStates => DefaultValidStates;

        /// <summary>States from 0 to 1.</summary>
        protected static readonly Interval<double> DefaultValidStates = new Interval<double>(0.0, true, 1.0, true, true);

        #endregion

        #region Methods

        /// <summary>The name of <paramref name="state"/>; the state as a percentage by default.</summary>
        public virtual INameDescription GetStateName(double state) =>
            new NameDescription((state * 100.0).ToString("0", System.Globalization.CultureInfo.CurrentCulture) + " %");

        /// <summary>Called when the regulated product changes; nothing by default.</summary>
        protected virtual void OnRegulatedProductChanged(Product newValue, Product oldValue)
        {
        }

        /// <summary>Clears the regulated product of the regulator <paramref name="regulator"/>.</summary>
        protected static void UnsetRegulatedProduct(Product regulator)
        {
            if (regulator?.Specification is ISpecificationBase specification && specification.RegulatedProduct != null)
            {
                specification.RegulatedProduct = null;
            }
        }

        /// <summary>The copy regulates nothing until a regulated product takes it.</summary>
        protected override object DoClone(object context)
        {
            var clone = (SpecificationBase)base.DoClone(context);
            clone._regulatedProduct = null;
            return clone;
        }

        #endregion

        #region Class Activator

        public new abstract class Activator : ContextualSpecification.Activator
        {
        }

        #endregion
    }

    /// <summary>
    /// Base of the specifications of single regulators.
    /// </summary>
    public abstract class Specification : SpecificationBase
    {
    }
}
