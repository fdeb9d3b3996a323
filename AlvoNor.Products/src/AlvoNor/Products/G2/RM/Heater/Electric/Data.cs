/*
 * Electric heater data for the RM line. It reports -1 for width, height and depth instead of
 * measured dimensions, and its Activator creates it on deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Electric;

namespace AlvoNor.Products.G2.RM.Heater.Electric
{
  /// <summary>
  /// Electrical heater data.
  /// </summary>
  public class Data : LorsaRa.Products.HVAC.Components.Heater.Electric.Data
  {
    /// <summary>
    /// Every dimension is the constant -1, independent of any stored data.
    /// </summary>
    public override double Width
    {
      get
      {
        return -1;
      }
    }

    public override double Height
    {
      get
      {
        return -1;
      }
    }

    public override double Depth
    {
      get
      {
        return -1;
      }
    }

    public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Data.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Data();
      }
    }
  }
}
