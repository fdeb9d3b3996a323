using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Common.Containments;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G9.FanRegulator
{
    /// <summary>
    /// Specifies a fan revolution control
    /// </summary>
    public abstract class Specification : LorsaRa.Products.Regulators.Specification, IFanRegulator
    {
        /// <summary>
        /// See <see cref="IFanRegulator.RevolutionControlType"/> for documentation.
        /// </summary>
        public abstract Helper.RevolutionControl RevolutionControlType { get; set; }

        /// <summary>
        /// See <see cref="IFanRegulator.ComputeState"/> for documentation.
        /// </summary>
        public abstract void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, IVolumeFlowDependantCharacteristic characteristic, string context);

        /// <summary>
        /// See <see cref="IFanRegulator.UpdateTypeAndPriceListKey"/> for documentation.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            // Shared by both fan regulators so that the price list key always follows the current
            // type.
            Helper.SetPriceListKeyFromType(this);
        }

        /// <summary>
        /// See <see cref="Specification.GetStateName"/> for documentation.
        /// </summary>
        public override LorsaRa.Common.INameDescription GetStateName(double state)
        {
            // The state's default string form is used as its display name, so 0.66 shows as
            // "0.66".
            return new NameDescription(state.ToString(), null);
        }

        /// <summary>
        /// See <see cref="Product.SetToOwner"/> for documentation.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            // The key is refreshed before attaching to the owner so the owner sees a current price
            // list key.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }
    }
}
