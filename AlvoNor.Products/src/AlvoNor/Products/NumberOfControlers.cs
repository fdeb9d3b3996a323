/*
 * How many controllers a unit has: none, one or two.
 */
namespace AlvoNor.Products
{
  public enum NumberOfControlers
  {
    None, One, Two
  }
}
