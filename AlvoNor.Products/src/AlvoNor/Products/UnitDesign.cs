namespace AlvoNor.Products
{
  /// <summary>
  /// Design of the product (Standard, Lacquered, Pool design).
  /// </summary>
  public enum UnitDesign
  {
    StandardDesign,
    LacqueredDesign,
    PoolDesign,
    SPMAG,
    Standard = StandardDesign,
    Normal = StandardDesign,
    RegularDesign = StandardDesign,
    Lacquered = LacqueredDesign,
    Basin = PoolDesign
  }
}
