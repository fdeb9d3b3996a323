/*
 * Regulator placements; TypeC, TypeD and External alias earlier values.
 */
namespace AlvoNor.Products
{
  public enum RegulatorPlacement
  { 
    A, C, D,
    ExternalyConnected, FlangeA, Inside, L, SupplyCamera,
    TypeC = C, TypeD = D, External = ExternalyConnected
  }
}
