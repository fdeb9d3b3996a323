/*
 * Applies a noise characteristic to a flow. Process reads the noise state kept on the connection
 * for the context and asks the characteristic for the noise at that state. It turns the result
 * into unweighted band levels. An attenuating characteristic subtracts its levels from the
 * matching bands of the carried noise. Any other characteristic adds its noise energetically to
 * the carried noise, or becomes the output noise when the flow carries none. A missing
 * characteristic or missing emitted noise leaves the output as it is, and Process returns true on
 * every path.
 */
#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Connections;

#endregion

namespace LorsaRa.Physics.Noises.Characteristics
{
    /// <summary>
    /// Adds the noise a component emits in its state to the noise the flow carries (energetic sum
    /// per band, unweighted), or, for an attenuating characteristic (a silencer), lowers each band
    /// of the carried noise by its level. The state is kept on the connection, per context.
    /// </summary>
    public class Processor : FlowProcessor
    {
        #region Fields

        /// <summary>
        /// Registered with a default of 1.0 for connections with no state set for the context.
        /// </summary>
        public static readonly DynamicProperty NoiseStateProperty = DynamicProperty.Register<double>("NoiseState", 1.0);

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

        public static double NoiseState(IHaveDynamicProperties connection, string context)
        {
            return GetState(connection, NoiseStateProperty, context);
        }

        public static void SetNoiseState(IHaveDynamicProperties connection, string context, double state)
        {
            SetState(connection, NoiseStateProperty, context, state);
        }

        public override bool Process(IConnection connection, string context, Flow inputFlow, Flow outputFlow, IList<PropertyValue> propertyValues)
        {
            // A null characteristic and a null result both end in the early return below.
            INoise emitted = _characteristic?.AcousticData(NoiseState(connection, context));
            if (emitted == null)
            {
                return true;
            }
            // Unweighted, so it can be combined band by band with the carried noise made
            // unweighted the same way.
            AcousticData own = emitted.AcousticData.ToFiltered(WeightFilter.None);
            INoise carried = inputFlow.Noise();
            // Only the concrete Characteristic type can attenuate; any other implementation always
            // takes the adding path.
            if ((_characteristic as Characteristic)?.Attenuates == true)
            {
                AcousticData attenuated = carried?.AcousticData.ToFiltered(WeightFilter.None);
                // Only bands present in both are lowered; the list is taken before any level is
                // changed. For example, 60 dB carried and 15 dB attenuation in a band give 45 dB.
                foreach (double octave in own.Octaves.Where(o => attenuated != null && attenuated.Octaves.Contains(o)).ToList())
                {
                    attenuated[octave] -= own[octave];
                }
                // If the flow carries no noise, the output noise is set to null.
                outputFlow.SetNoise(attenuated == null ? null : new Noise(attenuated));
                return true;
            }
            // Energetic sum per band: two 60 dB levels give 10 lg(10^6 + 10^6) ≈ 63.0 dB.
            outputFlow.SetNoise(new Noise(carried == null ? own : carried.AcousticData.ToFiltered(WeightFilter.None).Add(own)));
            return true;
        }

        #endregion
    }
}
