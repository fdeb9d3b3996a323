/*
 * Declares the EHR140 recuperator specification, which differs from the base recuperator
 * specification only in returning no 3D appearance factory. Its nested activator supplies a fresh
 * instance whenever a stored specification is read back, and deserialization then fills it through
 * the inherited activator.
 */
using System;


using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using Properties = LorsaRa.Common.Properties;
using AlvoNor.Products.Properties;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC;

namespace AlvoNor.Products.G3.EHR140.Recuperator
{
  /// <summary>
  /// Represents the specification (configuration of all element components) of a G3 EHR140 recuperator.
  /// </summary>
  public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
  {
    protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
    {
      // No appearance factory, so no 3D model is built for this recuperator component.
      return null;
    }

    #region - Activator -

    public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Specification();
      }

    }

    #endregion
  }
}
