/*
 * Recuperator specification for this unit that offers no 3D model factory and binds a schema
 * symbol factory to itself. The nested activator supplies a fresh instance on deserialization.
 */
#region using

using LorsaRa.Common;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products.Connections;
using LorsaRa.Products.Specifications;

using Spt = LorsaRa.Products.Specifications;

#endregion

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Recuperator
{
  public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
  {
    // SPECIFICATION

    #region methods

    #region protected methods

    protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
    {
      // No 3D model is provided for this recuperator.
      return null;
    }

    protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateSchemaSymbolFactory()
    {
      // The factory reads Data, HasBypass and the owning container's specification from this
      // instance.
      return new SchemaSymbolFactory(this);
    }

    #endregion protected methods

    #endregion methods

    #region classactivator

    public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
    {
      #region publicmethods

      public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
      {
        return new Specification();
      }

      #endregion
    }

    #endregion class Activator
  }
}
