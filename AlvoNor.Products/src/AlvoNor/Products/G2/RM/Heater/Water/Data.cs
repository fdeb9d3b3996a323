/*
 * Water heater data for the RM line. It reports -1 for every dimension, and its Activator creates
 * an empty instance on deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Water;

namespace AlvoNor.Products.G2.RM.Heater.Water
{
  public class Data : LorsaRa.Products.HVAC.Components.Heater.Water.Data
  {
    /// <summary>
    /// Constant -1 regardless of stored data; height and depth match.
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

    public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Data.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Data();
      }
    }
  }
}
