/*
 * Water mixing valve design: three-way, the default, or four-way.
 */
namespace AlvoNor.Products
{
  public enum WaterMixingValveDesign
  {
    ThreeWay,
    FourWay
  }
}
