/*
 * Contract for computing a direct evaporator regulator state from input flow, liquid flow and
 * requested temperature; the state is passed by ref.
 */
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.DirectEvaporation;

namespace AlvoNor.Products
{
  public interface IDirectEvaporatorRegulator
  {
    bool ComputeState(Flow inputFlow, Flow liquidFlow, double requestedTemperature,
      LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.ICharacteristic characteristic, string context,
      ref double state);
  }
}
