namespace AlvoNor.Products
{
  /// <summary>
  /// Byte-backed; plain Water is 0, the default.
  /// </summary>
  public enum FluidType : byte
  {
    Water,
    WaterWithEthylenGlycol,
    WaterWithPropylenGlykol,
    Steam,
    SteamWater,
    AirWater,
    None,
  }
}
