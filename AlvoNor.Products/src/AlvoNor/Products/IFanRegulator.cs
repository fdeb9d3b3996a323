using LorsaRa.Physics.Flows.Characteristics.Pressure;

namespace AlvoNor.Products
{
  /// <summary>
  /// Regulator of fans to achieve the required volume flow at the required pressure gradient.
  /// </summary>
  public interface IFanRegulator
  {
    /// <summary>
    /// Computes a state of the regulator to achieve the required volume flow at the required pressure gradient.
    /// </summary>
    /// <param name="requestedVolumeFlow"></param>
    /// <param name="requestedPressureGradient"></param>
    /// <param name="characteristic"></param>
    /// <param name="context"></param>
    void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, 
      IVolumeFlowDependantCharacteristic characteristic, string context);
  }
}
