#region Using Directives

using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Recuperation
{
    /// <summary>
    /// A heat recuperator between the supply (inlet) and the extract (outlet) air.
    /// </summary>
    public interface ICharacteristic : INameDescription, IHaveAvailableProperties, ISerializable, ICloneable
    {
        /// <summary>
        /// The states the characteristic is given for.
        /// </summary>
        IContainment<double> ValidStates { get; }

        /// <summary>
        /// Computes the supply output into <paramref name="inletOutputFlow"/> and the extract
        /// output into <paramref name="outletOutputFlow"/> (created from the extract input when
        /// null) from both input flows, in the state (0 off). Values for the owner go to
        /// <paramref name="propertyValues"/> when it is not null. Returns false when the exchange
        /// cannot be computed.
        /// </summary>
        bool Compute(Flow inletInputFlow, Flow outletInputFlow, Flow inletOutputFlow, ref Flow outletOutputFlow, double state, List<PropertyValue> propertyValues);
    }
}
