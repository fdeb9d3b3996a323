/*
 * Combines two pressure characteristics into one object: VolumeFlowToPressureGradient goes to the
 * graph characteristic, while the flow-based gradient, domain, valid states, names, activity and
 * state names all come from the general characteristic. Both parts are required at construction
 * and kept for the object's lifetime, and the class adds no state of its own beyond them.
 * Serialize writes each part as an element under the same names the nested activator reads, so
 * those strings must stay in step. Cloning builds a new instance from CloneOrDefault results of
 * both parts.
 */
#region Using Directives

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;

using System.Collections.Generic;

#endregion

namespace AlvoNor.Products
{
    public class CompoundPressureCharacteristic
        : IVolumeFlowDependantCharacteristic
    {
        #region Properties

        /// <summary>
        /// Descriptor for the graph part, listed second by AvailableProperties; its name is the
        /// same string Serialize and the activator use for this part.
        /// </summary>
        public static readonly IProperty GraphCharacteristicsProperty
            = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<CompoundPressureCharacteristic>(
                "GraphCharacteristics",
                false,
                true,
                new InvariantValue<string>("GraphCharacteristics"),
                null);

        public static readonly IProperty CharacteristicsProperty
            = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<CompoundPressureCharacteristic>(
                "Characteristics",
                false,
                true,
                new InvariantValue<string>("Characteristics"),
                null);

        #endregion Properties

        #region Fields

        /// <summary>
        /// Source for every delegated member except VolumeFlowToPressureGradient.
        /// </summary>
        private IVolumeFlowDependantCharacteristic _characteristics;
        /// <summary>
        /// Read only by VolumeFlowToPressureGradient, apart from serialization, cloning and the
        /// GraphCharacteristics getter.
        /// </summary>
        private VolumeFlowDependantGraphCharacteristic _graphCharacteristics;

        #endregion Fields

        #region Constructors

        public CompoundPressureCharacteristic(
            IVolumeFlowDependantCharacteristic characteristics,
            VolumeFlowDependantGraphCharacteristic graphCharacteristics)
        {
            // Both parts are mandatory because the members below dereference the fields without
            // their own null checks.
            ValidationHelper.ValidateNonNullArgument(characteristics,
                                                     nameof(characteristics));
            ValidationHelper.ValidateNonNullArgument(graphCharacteristics,
                                                     nameof(graphCharacteristics));

            _characteristics = characteristics;
            _graphCharacteristics = graphCharacteristics;
        }

        #endregion Constructors

        #region Public

        #region Interface: IVolumeFlowDependantCharacteristic

        #region Interface: ICharacteristic

        #region Interface: IValidStates<double>

        /// <summary>
        /// Domain and ValidStates both come from the general characteristic, even though
        /// volume-flow lookups are answered by the graph part.
        /// </summary>
        public IContainment<double> Domain => _characteristics.Domain;

        #endregion Interface: IValidStates<double>

        public bool IsActive => _characteristics.IsActive;

        #endregion Interface: ICharacteristic

        #region Interface: IValidStates<double>

        public IContainment<double> ValidStates => _characteristics.ValidStates;

        #endregion Interface: IValidStates<double>

        #region Interface: INameDescription

        public string Name => _characteristics.Name;

        public string Description => _characteristics.Description;

        #endregion Interface: INameDescription

        #region Interface: IHaveAvailableProperties

        public IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                // Order is fixed: the general part first, then the graph part.
                yield return CharacteristicsProperty;
                yield return GraphCharacteristicsProperty;
            }
        }

        #endregion Interface: IHaveAvailableProperties

        #region Interface: ICharacteristic

        public double FlowToPressureGradient(double state,
                                             Flow flow)
        {
            return _characteristics.FlowToPressureGradient(state, flow);
        }

        #endregion Interface: ICharacteristic

        public VolumeFlowDependantGraphCharacteristic GraphCharacteristics =>
            _graphCharacteristics;

        public IVolumeFlowDependantCharacteristic Characteristics =>
            _characteristics;

        /// <summary>
        /// This is the only member routed to the graph part; state and volume flow are passed
        /// through unchanged.
        /// </summary>
        public double VolumeFlowToPressureGradient(double state,
                                                   double volumeFlow)
        {
            return _graphCharacteristics.VolumeFlowToPressureGradient(state, volumeFlow);
        }

        #endregion Interface: IVolumeFlowDependantCharacteristic

        #region Interface: IValidStates<double>

        public IName GetStateName(double state)
        {
            return _characteristics.GetStateName(state);
        }

        #endregion Interface: IValidStates<double>

        #region Interface: ISerializable

        public void Serialize(ISerializationData data)
        {
            // Element names must match the strings Activator.CreateObject looks up; the graph part
            // is written second.
            data.Add(_characteristics,
                     "Characteristics",
                     SerializationType.Element);
            data.Add(_graphCharacteristics,
                     "GraphCharacteristics",
                     SerializationType.Element);
        }

        #endregion Interface: ISerializable

        #region Interface: ICloneable

        public object Clone()
        {
            // CloneOrDefault is applied to each part separately and the results go through the
            // constructor, so its null checks apply to the clone as well.
            return new CompoundPressureCharacteristic(
                LorsaRa.Common.Helper.CloneOrDefault(_characteristics, default(IVolumeFlowDependantCharacteristic)),
                LorsaRa.Common.Helper.CloneOrDefault(_graphCharacteristics, default(VolumeFlowDependantGraphCharacteristic)));
        }

        #endregion Interface: ICloneable

        #endregion Public

        #region Nested Types

        /// <summary>
        /// Rebuilds an instance during deserialization only through the constructor; there is no
        /// path that creates an empty object and fills it afterwards.
        /// </summary>
        public class Activator
            : IObjectActivator
        {
            #region Interface: IObjectActivator

            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                // The second arguments are null defaults; if either lookup comes back null the
                // constructor rejects it, so both elements must be present in the data.
                return new CompoundPressureCharacteristic(
                    data.GetPropertyValue("Characteristics",
                                          default(IVolumeFlowDependantCharacteristic)),
                    data.GetPropertyValue("GraphCharacteristics",
                                          default(VolumeFlowDependantGraphCharacteristic)));
            }

            public void FillProperties(IDeserializationData data,
                                       object item)
            {
                // Matches CanFillProperties being false: this type is only built whole by
                // CreateObject.
                throw new System.NotSupportedException();
            }

            #endregion Interface: IObjectActivator
        }

        #endregion Nested Types
    }
}
