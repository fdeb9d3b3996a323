namespace AlvoNor.Products
{
  /// <summary>
  /// Construction variant (horizontal, vertical).
  /// </summary>
  public enum Construction : byte
  {
    Horizontal,
    Vertical,
    Wall,
    Casing,
    Front
  }
}
