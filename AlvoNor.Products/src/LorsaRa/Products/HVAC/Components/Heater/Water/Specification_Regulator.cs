/*
 * Keeps a regulator's link back to the regulated owner in step with the Regulator property, and
 * handles cloning and set-required checks for it.
 */
using LorsaRa.Common;

using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

namespace LorsaRa.Products.HVAC.Components.Heater.Water;

public abstract partial class Specification
{
    #region EVENTS
    protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
    {
        // The regulator links are updated before the base handler runs.
        if (propertyName == nameof(Regulator))
            OnRegulatorChanged(oldValue as Product, newValue as Product);

        base.DoOnPropertyChanged(propertyName, newValue, oldValue);
    }

    protected virtual void OnRegulatorChanged(Product oldValue, Product newValue)
    {
        // The old regulator's RegulatedProduct is cleared first. Then the new regulator is pointed
        // at Owner.
        if (oldValue != null)
            (oldValue.Specification as Regulators.ISpecificationBase).RegulatedProduct = null;

        if (newValue != null)
            (newValue.Specification as Regulators.ISpecificationBase).RegulatedProduct = Owner;
    }
    #endregion

    #region CLONABLE
    protected override object DoClone(object context)
    {
        Specification spec = base.DoClone(context) as Specification;
        // The clone gets its own copy of the regulator, made with Clone rather than with the clone
        // context. It stays null when there is no regulator.
        spec._regulator = null;
        if (_regulator != null)
            spec._regulator = _regulator.Clone();

        return spec;
    }

    protected override bool IsSetRequired(System.EventArgs args, string propertyName)
    {
        bool result = false;

        if (propertyName == nameof(Regulator))
            result = true;

        // Regulator always counts as requiring a set. Any other name is left to the base.
        return result || base.IsSetRequired(args, propertyName);
    }
    #endregion
}
