#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Recuperation
{
    /// <summary>
    /// Runs a recuperation characteristic on the two air connections of a recuperator: the
    /// connection that carries it and the one coupled to it, which need not carry one (a catalogue
    /// recuperator gives its characteristic to the inlet only; <see cref="OfCoupledConnection"/>);
    /// the supply side is the one tagged <see cref="Flows.Helper.AirInletFlowConditionTag"/>. The
    /// state is kept on the connection, per context.
    /// </summary>
    public class Processor : FlowProcessor
    {
        #region Fields

        public static readonly DynamicProperty RecuperationStateProperty = DynamicProperty.Register<double>("RecuperationState", 1.0);

        private readonly ICharacteristic _characteristic;

        #endregion

        #region Constructors

        public Processor(ICharacteristic characteristic)
        {
            _characteristic = characteristic;
        }

        #endregion

        #region Properties

        public ICharacteristic Characteristic => _characteristic;

        protected override object CharacteristicObject => _characteristic;

        #endregion

        #region Methods

        public static double RecuperationState(IHaveDynamicProperties connection, string context)
        {
            return GetState(connection, RecuperationStateProperty, context);
        }

        public static void SetRecuperationState(IHaveDynamicProperties connection, string context, double state)
        {
            SetState(connection, RecuperationStateProperty, context, state);
        }

        /// <summary>
        /// The recuperation processor of the connection coupled to <paramref name="connection"/>
        /// when <paramref name="connection"/> carries none itself: it computes this side too.
        /// </summary>
        internal static IEnumerable<IFlowProcessor> OfCoupledConnection(IConnection connection)
        {
            if (connection.Processor<Processor>() != null)
            {
                return Enumerable.Empty<IFlowProcessor>();
            }
            IConnection other = FlowConnectionReactor.FindCoupledConnection(connection, c => c.Processor<Processor>() != null);
            return other == null ? Enumerable.Empty<IFlowProcessor>() : other.Processors<Processor>().Take(1);
        }

        public override bool Process(IConnection connection, string context, Flow inputFlow, Flow outputFlow, IList<PropertyValue> propertyValues)
        {
            if (_characteristic == null)
            {
                return true;
            }
            IConnection other = FlowConnectionReactor.FindCoupledConnection(connection, c => true);
            Flow otherInput = other?.Input.GetFlow(context);
            if (otherInput == null)
            {
                // Without the other air flow there is nothing to exchange heat with.
                return true;
            }
            bool isSupply = connection.FlowConnectionTag() != Flows.Helper.AirOutletFlowConditionTag
                            && other.FlowConnectionTag() != Flows.Helper.AirInletFlowConditionTag;
            double state = RecuperationState(connection, context);
            var values = new List<PropertyValue>();
            bool result;
            if (isSupply)
            {
                Flow otherOutput = (Flow)otherInput.Clone();
                result = _characteristic.Compute(inputFlow, otherInput, outputFlow, ref otherOutput, state, values);
                foreach (PropertyValue value in values)
                {
                    propertyValues.Add(value);
                }
            }
            else
            {
                Flow supplyOutput = (Flow)otherInput.Clone();
                Flow extractOutput = outputFlow;
                result = _characteristic.Compute(otherInput, inputFlow, supplyOutput, ref extractOutput, state, values);
                if (!ReferenceEquals(extractOutput, outputFlow) && extractOutput != null)
                {
                    extractOutput.CopyTo(outputFlow);
                }
            }
            return result;
        }

        #endregion
    }
}
