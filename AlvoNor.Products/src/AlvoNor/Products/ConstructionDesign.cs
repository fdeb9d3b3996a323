namespace AlvoNor.Products
{
  /// <summary>
  /// Byte-backed; FloorDesign is 0, the default.
  /// </summary>
  public enum ConstructionDesign : byte
  {
    FloorDesign,
    CeilingDesign,
    Horizontal,
    Normal = FloorDesign,
    StandardDesign = FloorDesign,
    Service = CeilingDesign
  }
}
