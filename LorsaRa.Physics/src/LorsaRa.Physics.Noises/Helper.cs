#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Noises
{
    /// <summary>
    /// The noise a flow carries, the ambient noise of a product, and their arithmetic.
    /// </summary>
    public static class Helper
    {
        #region Properties

        /// <summary>
        /// The sound-power levels a flow carries (an <see cref="INoise"/>).
        /// </summary>
        public static readonly DynamicProperty NoiseProperty = DynamicProperty.Register<INoise>("Noise", null);

        /// <summary>
        /// The noise characteristic of what a product radiates into its surroundings (a
        /// <see cref="Characteristics.ICharacteristic"/>).
        /// </summary>
        public static readonly DynamicProperty AmbienceNoiseProperty = DynamicProperty.Register<Characteristics.ICharacteristic>("AmbienceNoise", null);

        /// <summary>
        /// A noise of 0 dB in every octave band.
        /// </summary>
        public static Noise ZeroNoise
        {
            get
            {
                var data = new AcousticData(WeightFilter.None);
                foreach (double octave in Weighting.OctaveBands)
                {
                    data[octave] = 0.0;
                }
                return new Noise(data);
            }
        }

        #endregion

        #region Methods

        public static INoise Noise(this DynamicProperties flow)
        {
            return flow.Value<INoise>(NoiseProperty);
        }

        public static void SetNoise(this DynamicProperties flow, INoise noise)
        {
            flow.SetValueFast(NoiseProperty, noise);
        }

        public static Characteristics.ICharacteristic AmbienceNoiseCharacteristic(this IHaveDynamicProperties owner)
        {
            return owner.DP.Value<Characteristics.ICharacteristic>(AmbienceNoiseProperty);
        }

        /// <summary>Sets the ambience noise of <paramref name="owner"/>; true when it changed.</summary>
        public static bool SetAmbienceNoiseCharacteristic(this IHaveDynamicProperties owner, Characteristics.ICharacteristic characteristic)
        {
            bool changed = !Equals(owner.AmbienceNoiseCharacteristic(), characteristic);
            owner.DP.SetValue(AmbienceNoiseProperty, characteristic);
            return changed;
        }

        /// <summary>
        /// Carries the noise from the input port to the output port again, through each
        /// connection's noise processor in its present noise state (a fan's follows its speed,
        /// which is known only after the flows are solved). A fan radiates about the same sound
        /// power against the flow as with it: the flow at the input port then gets the noise of
        /// the flow at the output port, unweighted.
        /// </summary>
        public static void DistributeNoiseBetweenPorts(IConnectionPort input, IConnectionPort output, string context)
        {
            foreach (IConnection connection in input.ConnectionsBetweenPorts(output) ?? Array.Empty<IConnection>())
            {
                Flow from = connection.Input.GetFlow(context), to = connection.Output.GetFlow(context);
                if (from == null || to == null)
                {
                    break;
                }
                to.SetNoise(from.Noise());
                connection.Processor<Characteristics.Processor>()?.Process(connection, context, from, to, new List<PropertyValue>());
            }
            Flow inputFlow = input.GetFlow(context);
            INoise outputNoise = output.GetFlow(context)?.Noise();
            if (inputFlow == null || outputNoise == null)
            {
                return;
            }
            inputFlow.SetNoise(new Noise(outputNoise.AcousticData.ToFiltered(WeightFilter.None)));
        }

        #endregion
    }
}
