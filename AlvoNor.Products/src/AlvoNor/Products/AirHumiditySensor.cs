namespace AlvoNor.Products
{
  /// <summary>
  /// Humidity sensor choice; None is 0, the default.
  /// </summary>
  public enum AirHumiditySensor
  {
    None,
    Analog,
    Digital
  }
}
