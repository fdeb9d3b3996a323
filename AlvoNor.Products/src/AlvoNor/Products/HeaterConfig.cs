/*
 * Whether a unit has no heater or cooler, one, or both.
 */
namespace AlvoNor.Products
{
  public enum HeaterConfig
  {
    NoHeaterOrCooler, 
    HeaterOrCooler,
    HeaterAndCooler,
  }
}
