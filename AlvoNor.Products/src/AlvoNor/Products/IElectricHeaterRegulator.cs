using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;

namespace AlvoNor.Products
{
  /// <summary>
  /// Represents regulator of electric heater.
  /// </summary>
  public interface IElectricHeaterRegulator
  {
    /// <summary>
    /// Computes a state of the electric heater regulator to achieve the requested temperature.
    /// </summary>
    /// <param name="inputFlow"></param>
    /// <param name="requestedTemperature"></param>
    /// <param name="characteristic"></param>
    /// <param name="context"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    bool ComputeState(Flow inputFlow, double requestedTemperature, LorsaRa.Physics.Flows.Characteristics.Heating.Electric.ICharacteristic characteristic, 
      string context, out double state);
  }
}
