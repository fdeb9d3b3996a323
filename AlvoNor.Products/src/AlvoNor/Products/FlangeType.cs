namespace AlvoNor.Products
{
  /// <summary>
  /// Flange data
  /// </summary>

  public enum FlangeType
  {
    Flat,
    WithEdge,
    AdjustableFlange
  }
}
