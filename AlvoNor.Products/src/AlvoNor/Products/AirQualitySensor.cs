namespace AlvoNor.Products
{
  /// <summary>
  /// Air quality sensor choice; None is 0, the default.
  /// </summary>
  public enum AirQualitySensor
  {
    None,
    Analog,
    Digital
  }
}
