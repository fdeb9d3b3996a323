namespace AlvoNor.Products
{
  /// <summary>
  /// Byte-backed; FloorDesign is 0, the default.
  /// </summary>
  public enum ConstructionDesign : byte
  {
    FloorDesign,
    CeilingDesign
  }
}
