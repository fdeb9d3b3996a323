/*
 * Water heater specification for the RM line. It keeps the base regulator rules because
 * IsValidRegulator is not overridden, and it returns no 3D factory.
 */
using System;

using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.MINIREG;
using AlvoNor.Products.G9.Universal;

namespace AlvoNor.Products.G2.RM.Heater.Water
{
  public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification
  {
    /// <summary>
    /// Returns null, so no 3D appearance factory exists.
    /// </summary>
    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
      return null;
    }

    #region Serialization
    public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Specification.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Specification();
      }
    }
    #endregion
  }
}
