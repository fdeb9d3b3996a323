namespace AlvoNor.Products
{
  /// <summary>
  /// Describes a product type (Inlet, Outlet, Recuperation).
  /// </summary>
  public enum UnitType
  {
    Inlet, Outlet, Recuperation,
    SummerWinterUnit = Inlet,
    RecirculationUnit = Recuperation,
    ResidencyRecuperationUnit = Recuperation
  }
}
