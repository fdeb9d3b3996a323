namespace AlvoNor.Products
{
  /// <summary>
  /// Placement letters as they stand; A is 0, the default.
  /// </summary>
  public enum RegulatorPlacement
  { 
    A, C, D 
  }
}
