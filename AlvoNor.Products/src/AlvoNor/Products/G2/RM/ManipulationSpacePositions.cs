/*
 * Manipulation space positions stored as int; Left aliases H1, the default.
 */
namespace AlvoNor.Products.G2.RM
{
  public enum ManipulationSpacePositions : int
  {
    H1,
    H2,
    Left = H1
  }
}
