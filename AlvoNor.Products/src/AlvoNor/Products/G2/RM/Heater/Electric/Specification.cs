/*
 * Electric heater specification for the RM line. It accepts DIGIREG, MINIREG or Universal electric
 * heater regulators and supplies no 3D appearance factory. The Activator creates an empty
 * instance.
 */
using System;

using LorsaRa.Common.XML;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.MINIREG;
using AlvoNor.Products.G9.Universal;

namespace AlvoNor.Products.G2.RM.Heater.Electric
{
  public class Specification : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification
  {
    /// <summary>
    /// A pure type check, so null or any other specification gives false.
    /// </summary>
    public override bool IsValidRegulator(ISpecificationBase specification)
    {
      return
        specification is G9.DIGIREG.ElectricHeater.Specification ||
        specification is G9.MINIREG.ElectricHeater.Specification ||
        specification is G9.Universal.ElectricHeater.Specification;
    }

    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
      // No 3D factory for this heater.
      return null;
    }

    #region Serialization
    public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Specification();
      }
    }
    #endregion
  }
}
