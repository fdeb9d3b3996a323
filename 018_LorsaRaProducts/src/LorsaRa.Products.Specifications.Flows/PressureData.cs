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

        public static readonly IProperty PressureCharacteristicProperty = PropertyHelper.PropertyOf<PressureData>(nameof(PressureCharacteristic), true, false, new ResourceValue<string>("PressureData_PressureCharacteristic"));

        #endregion

        #region Fields

        private ICharacteristic _pressureCharacteristic;

        #endregion

        #region Properties

        /// <summary>The pressure loss (or gain) of the flow; null for none.</summary>
        public ICharacteristic PressureCharacteristic
        {
            get => _pressureCharacteristic;
            set => SetValue(nameof(PressureCharacteristic), !ReferenceEquals(_pressureCharacteristic, value), value, ref _pressureCharacteristic, true);
        }

        /// <summary>The processors of the flow: the pressure processor when there is a characteristic.</summary>
        public override IEnumerable<IFlowProcessor> Processors
        {
            get
            {
                if (_pressureCharacteristic != null)
                {
                    yield return new Processor(_pressureCharacteristic);
                }
            }
        }

        public override IEnumerable<IProperty> AvailableProperties =>
            base.AvailableProperties.Concat(new[] { PressureCharacteristicProperty });

        #endregion

        #region Methods

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.Add(_pressureCharacteristic, nameof(PressureCharacteristic), SerializationType.Definition);
        }

        protected override object DoClone(object context)
        {
            var clone = (PressureData)base.DoClone(context);
            clone._pressureCharacteristic = LorsaRa.Common.Helper.CloneWithContext(_pressureCharacteristic, context);
            clone.RegisterSubChange(true, clone._pressureCharacteristic, nameof(PressureCharacteristic));
            return clone;
        }

        #endregion

        #region Class Activator

        public new class Activator : ConnectionData.Activator
        {
            public override object CreateObject(IDeserializationData data) => new PressureData();

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                var target = (PressureData)item;
                target._pressureCharacteristic = data.GetPropertyValue(nameof(PressureCharacteristic), null) as ICharacteristic;
                target.RegisterSubChange(true, target._pressureCharacteristic, nameof(PressureCharacteristic));
            }
        }

        #endregion
    }
}
