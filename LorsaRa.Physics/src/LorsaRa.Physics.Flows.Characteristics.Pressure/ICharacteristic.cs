#region Using Directives

using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Pressure
{
    /// <summary>
    /// The pressure a component adds to a flow: positive for a fan, negative for a loss.
    /// </summary>
    public interface ICharacteristic : INameDescription, IHaveAvailableProperties, ISerializable, ICloneable
    {
        /// <summary>
        /// The states the characteristic is given for.
        /// </summary>
        IContainment<double> ValidStates { get; }

        /// <summary>
        /// The display name of a state, or null.
        /// </summary>
        IName GetStateName(double state);

        /// <summary>
        /// The volume flows [m³/s] the characteristic is given for.
        /// </summary>
        IContainment<double> Domain { get; }

        /// <summary>
        /// True for a component that drives the flow (a fan).
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Pressure gradient [Pa] (output minus input) in the state for the flow.
        /// </summary>
        double FlowToPressureGradient(double state, Flow flow);
    }
}
