using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Connections;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// The data of one flow through a component: the data of the port it enters by and of the
    /// port it leaves by; subclasses add the processes of the flow (<see cref="Processors"/>).
    /// </summary>
    public class ConnectionData : Data
    {
        #region Definitions

        public static readonly IProperty InputPortDataProperty = PropertyHelper.PropertyOf<ConnectionData>(nameof(InputPortData), false, false, new ResourceValue<string>("ConnectionData_InputPortData"));

        public static readonly IProperty OutputPortDataProperty = PropertyHelper.PropertyOf<ConnectionData>(nameof(OutputPortData), false, false, new ResourceValue<string>("ConnectionData_OutputPortData"));

        public static readonly IProperty ProcessorsProperty = PropertyHelper.PropertyOfReadOnly<ConnectionData>(nameof(Processors), new ResourceValue<string>("ConnectionData_Processors"));

        #endregion

        #region Fields

        private PortData _inputPortData;
        private PortData _outputPortData;

        #endregion

        #region Properties

        /// <summary>The data of the port the flow enters by.</summary>
        public PortData InputPortData
        {
            get => _inputPortData;
            set => SetValue(nameof(InputPortData), !ReferenceEquals(_inputPortData, value), value, ref _inputPortData, true);
        }

        /// <summary>The data of the port the flow leaves by.</summary>
        public PortData OutputPortData
        {
            get => _outputPortData;
            set => SetValue(nameof(OutputPortData), !ReferenceEquals(_outputPortData, value), value, ref _outputPortData, true);
        }

        /// <summary>The processors that change the flow between the ports; none by default.</summary>
        public virtual IEnumerable<IFlowProcessor> Processors => Enumerable.Empty<IFlowProcessor>();

        #endregion

        #region Methods

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddReferenceType(_inputPortData, nameof(InputPortData));
            data.AddReferenceType(_outputPortData, nameof(OutputPortData));
        }

        /// <summary>A copy of the data made within <paramref name="context"/>, typed.</summary>
        public T CloneWithContext<T>(object context)
            where T : ConnectionData => (T)DoClone(context);

        protected override object DoClone(object context)
        {
            var clone = (ConnectionData)base.DoClone(context);
            clone._inputPortData = LorsaRa.Common.Helper.CloneWithContext(_inputPortData, context);
            clone._outputPortData = LorsaRa.Common.Helper.CloneWithContext(_outputPortData, context);
            clone.RegisterSubChange(true, clone._inputPortData, nameof(InputPortData));
            clone.RegisterSubChange(true, clone._outputPortData, nameof(OutputPortData));
            return clone;
        }

        #endregion

        #region Class Activator

        public new class Activator : Data.Activator
        {
            public override object CreateObject(IDeserializationData data) => new ConnectionData();

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                var target = (ConnectionData)item;
                target._inputPortData = data.GetPropertyValue(nameof(InputPortData), null) as PortData;
                target._outputPortData = data.GetPropertyValue(nameof(OutputPortData), null) as PortData;
                target.RegisterSubChange(true, target._inputPortData, nameof(InputPortData));
                target.RegisterSubChange(true, target._outputPortData, nameof(OutputPortData));
            }
        }

        #endregion
    }
}
