#region Using Directives

using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Heating.Electric
{
    /// <summary>
    /// An electric heater: the temperature rise it gives a flow.
    /// </summary>
    public interface ICharacteristic : INameDescription, IHaveAvailableProperties, ISerializable, ICloneable
    {
        /// <summary>
        /// The states the characteristic is given for.
        /// </summary>
        IContainment<double> ValidStates { get; }

        /// <summary>
        /// Temperature gradient [K] (output minus input) of the flow in the state (0 off, 1 full
        /// power).
        /// </summary>
        double FlowToTemperatureGradient(double state, Flow flow);
    }
}
