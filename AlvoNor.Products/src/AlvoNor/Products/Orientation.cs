/*
 * Byte-backed orientation; the default zero value is Left.
 */
namespace AlvoNor.Products
{
  public enum Orientation : byte
  {
    Left,
    Right,
    Upwards
  }
}
