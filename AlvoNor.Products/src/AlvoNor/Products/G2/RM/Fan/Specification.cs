/*
 * Fan specification for the RM line. It hides the product regulator setting, accepts only DIGIREG
 * or MINIREG fan regulators and provides no 3D appearance factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.MINIREG;


namespace AlvoNor.Products.G2.RM.Fan
{
  /// <summary>
  /// Specification of the fan.
  /// </summary>
  public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
  {
    public override IEnumerable<IProperty> SettingsProperties
    {
      // Base settings minus ProductRegulatorProperty, so the regulator choice is not offered as a
      // setting.
      get { return base.SettingsProperties.Except(ProductRegulatorProperty); }
    }

    /// <summary>
    /// A pure type check, so a null argument gives false.
    /// </summary>
    public override bool IsValidRegulator(ISpecificationBase specification)
    {
      return specification is G9.DIGIREG.Fan.Specification ||
        specification is G9.MINIREG.Fan.Specification;
    }

    /// <summary>
    /// Returns null instead of a factory, unlike the ILT fan.
    /// </summary>
    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
      return null;
    }

    #region ObjectActivator
    /// <summary>
    /// Activator of the object.
    /// </summary>
    public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
    {
      /// <summary>
      /// Creates the object.
      /// </summary>
      /// <param name="data"></param>
      /// <returns></returns>
      public override object CreateObject(IDeserializationData data)
      {
        return new Specification();
      }
    }
    #endregion
  }
}
