/*
 * Connection data for one flow that may carry a pressure characteristic and a noise
 * characteristic. Processors yields a new processor for each characteristic that is set, pressure
 * first, then noise, and skips any that are null. Both characteristics are editable with change
 * notification and offered as available properties. Both are serialized as definitions, cloned
 * within the clone context and restored by the Activator directly into the fields. Each field is
 * registered for sub-change notification after it is assigned.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Connections;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;

namespace LorsaRa.Products.Specifications.Flows
{
    /// <summary>
    /// The data of one flow through a component with its pressure characteristic; subclasses add
    /// the characteristics of other processes (heating, cooling, recuperation) through
    /// <see cref="Processors"/>.
    /// </summary>
    public class PressureData : ConnectionData
    {
        #region Definitions

        /// <summary>
        /// Descriptors that AvailableProperties appends to those of the base, each with a resource
        /// key for its label.
        /// </summary>
        public static readonly IProperty PressureCharacteristicProperty = PropertyHelper.PropertyOf<PressureData>(nameof(PressureCharacteristic), true, false, new ResourceValue<string>("PressureData_PressureCharacteristic"));

        public static readonly IProperty NoiseCharacteristicProperty = PropertyHelper.PropertyOf<PressureData>(nameof(NoiseCharacteristic), true, false, new ResourceValue<string>("PressureData_NoiseCharacteristic"));

        #endregion

        #region Fields

        private ICharacteristic _pressureCharacteristic;
        private LorsaRa.Physics.Noises.Characteristics.ICharacteristic _noiseCharacteristic;

        #endregion

        #region Properties

        /// <summary>The pressure loss (or gain) of the flow; null for none.</summary>
        public ICharacteristic PressureCharacteristic
        {
            get => _pressureCharacteristic;
            // Change is decided by reference, so assigning the same instance reports nothing.
            set => SetValue(nameof(PressureCharacteristic), !ReferenceEquals(_pressureCharacteristic, value), value, ref _pressureCharacteristic, true);
        }

        /// <summary>The noise the component emits into the flow (or takes from it); null for none.</summary>
        public LorsaRa.Physics.Noises.Characteristics.ICharacteristic NoiseCharacteristic
        {
            get => _noiseCharacteristic;
            // Same reference check as the pressure characteristic.
            set => SetValue(nameof(NoiseCharacteristic), !ReferenceEquals(_noiseCharacteristic, value), value, ref _noiseCharacteristic, true);
        }

        /// <summary>The processors of the flow: the pressure and the noise processor for the characteristics there are.</summary>
        public override IEnumerable<IFlowProcessor> Processors
        {
            // Lazily built on every enumeration, so each pass gets new processor instances that
            // read the current fields.
            get
            {
                if (_pressureCharacteristic != null)
                {
                    // The pressure processor comes before the noise processor, so callers running
                    // them in sequence apply pressure first.
                    yield return new Processor(_pressureCharacteristic);
                }
                if (_noiseCharacteristic != null)
                {
                    yield return new LorsaRa.Physics.Noises.Characteristics.Processor(_noiseCharacteristic);
                }
            }
        }

        /// <summary>
        /// Appends to the base list, so subclasses calling base keep these two.
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties =>
            base.AvailableProperties.Concat(new[] { PressureCharacteristicProperty, NoiseCharacteristicProperty });

        #endregion

        #region Methods

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // Both characteristics are written as definitions, after the base data.
            data.Add(_pressureCharacteristic, nameof(PressureCharacteristic), SerializationType.Definition);
            data.Add(_noiseCharacteristic, nameof(NoiseCharacteristic), SerializationType.Definition);
        }

        protected override object DoClone(object context)
        {
            var clone = (PressureData)base.DoClone(context);
            // Each characteristic is cloned within the same context and the clone is registered,
            // so changes to it are reported by the clone and not by the original.
            clone._pressureCharacteristic = LorsaRa.Common.Helper.CloneWithContext(_pressureCharacteristic, context);
            clone.RegisterSubChange(true, clone._pressureCharacteristic, nameof(PressureCharacteristic));
            clone._noiseCharacteristic = LorsaRa.Common.Helper.CloneWithContext(_noiseCharacteristic, context);
            clone.RegisterSubChange(true, clone._noiseCharacteristic, nameof(NoiseCharacteristic));
            return clone;
        }

        #endregion

        #region Class Activator

        public new class Activator : ConnectionData.Activator
        {
            /// <summary>
            /// Creates an empty instance; values arrive in FillProperties.
            /// </summary>
            public override object CreateObject(IDeserializationData data) => new PressureData();

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                var target = (PressureData)item;
                // Sets the field directly instead of the property, and re-registers it; a missing
                // value or one of another type becomes null through the as cast.
                target._pressureCharacteristic = data.GetPropertyValue(nameof(PressureCharacteristic), null) as ICharacteristic;
                target.RegisterSubChange(true, target._pressureCharacteristic, nameof(PressureCharacteristic));
                // Handled like the pressure characteristic, with the noise characteristic
                // interface.
                target._noiseCharacteristic = data.GetPropertyValue(nameof(NoiseCharacteristic), null) as LorsaRa.Physics.Noises.Characteristics.ICharacteristic;
                target.RegisterSubChange(true, target._noiseCharacteristic, nameof(NoiseCharacteristic));
            }
        }

        #endregion
    }
}
