/*
 * Flange configurations numbered 1 to 8; zero, the default, is unnamed.
 */
namespace AlvoNor.Products.G3.Duovent
{
  public enum TypeOfFlangeConfiguration
  {
    _1 = 1,
    _2,
    _3,
    _4,
    _5,
    _6,
    _7,
    _8
  }
}
