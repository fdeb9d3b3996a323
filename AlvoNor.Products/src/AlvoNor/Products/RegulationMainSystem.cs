/*
 * Main regulation system options; the last three names are alternate-casing aliases of earlier
 * values.
 */
namespace AlvoNor.Products
{
  public enum RegulationMainSystem
  {
    None,
    ModbusRTU,
    ModbusRTUWithControler,
    Ethernet,
    BACnet,
    ModbusTCP,
    BUS,
    FromRecuperatorSensors,
    Automatic,
    Regulator,
    PID,
    ModbusRtu = ModbusRTU,
    ModbusRtuWithControler = ModbusRTUWithControler,
    ETHERNET = Ethernet
  }
}
