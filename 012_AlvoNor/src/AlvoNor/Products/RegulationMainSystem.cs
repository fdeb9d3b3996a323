namespace AlvoNor.Products
{
  /// <summary>
  /// Main regulation system; None is 0, the default.
  /// </summary>
  public enum RegulationMainSystem
  {
    None,
    ModbusRTU,
    ModbusRTUWithControler,
    Ethernet,
    BACnet
  }
}
