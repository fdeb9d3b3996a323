/*
 * Configures the EHR140 fan as a variant of the base fan specification. It drops the
 * product-regulator entry from the user settings and accepts only the DIGIREG and MINIREG fan
 * specifications as regulators. It supplies no 3D appearance factory, and its nested activator
 * creates empty instances for deserialization to fill.
 */
using System.Collections.Generic;
using System.Linq;

using LorsaRa.Common;

using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using Properties = LorsaRa.Common.Properties;

using LorsaRa.Math.LinearAlgebra;
using AlvoNor.Products.Properties;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components.Fan;

namespace AlvoNor.Products.G3.EHR140.Fan
{
  /// <summary>
  /// Represents the specification (configuration of all element components) of a G3 EHR140 fan.
  /// </summary>
  public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
  {
    #region - Construction -
    
    #endregion

    /// <summary>
    /// Filters ProductRegulatorProperty out of the inherited settings, so the regulator is not
    /// offered as a user setting even though IsValidRegulator still accepts two types.
    /// </summary>
    public override IEnumerable<IProperty> SettingsProperties => LorsaRa.Common.Collections.Helper.Except(base.SettingsProperties, ProductRegulatorProperty);

    public override bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification)
    {
      // Accepts only the G9 DIGIREG and MINIREG fan specifications; every other regulator,
      // including null, gives false.
      return specification is AlvoNor.Products.G9.DIGIREG.Fan.Specification || specification is G9.MINIREG.Fan.Specification;
    }

    #region - Model - 

    protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
    {
      // A null factory means no 3D model is built for this fan.
      return null;
    }
    #endregion

    #region - Activator -

    public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Specification();
      }
    }

    #endregion
  }

}
