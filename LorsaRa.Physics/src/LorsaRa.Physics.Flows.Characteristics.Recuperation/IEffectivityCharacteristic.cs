#region Using Directives

using LorsaRa.Math.Functions;
using LorsaRa.Math.Functions.Interpolations;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Recuperation
{
    /// <summary>
    /// A recuperator given by its temperature effectivity over the volume flow.
    /// </summary>
    public interface IEffectivityCharacteristic : ICharacteristic
    {
        /// <summary>
        /// The effectivity [SI.Derived.Effectivity] in the state as a function of the volume flow
        /// [m³/s], for the given input and output flows.
        /// </summary>
        IFunction1<double, double> VolumeFlowToEffectivity(double state, Flow inputFlow, Flow outputFlow);
    }
}
