namespace AlvoNor.Products
{
  /// <summary>
  /// How filters are reached; DoorsWithHinges is 0, the default.
  /// </summary>
  public enum FilterAccess
  {
    DoorsWithHinges,
    RemovablePanel,
    FilterOnTheLeftSide,
    None,
    Left = FilterOnTheLeftSide
  }
}
