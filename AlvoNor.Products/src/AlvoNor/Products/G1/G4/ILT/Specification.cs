/*
 * Specification for the ILT fan product. It exposes its ILT Data, accepts no regulator and
 * supplies the ILT Model3DFactory for its 3D appearance. The Activator creates an empty instance
 * for deserialization.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G2.RM.Fan;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.MINIREG;

namespace AlvoNor.Products.G1.G4.ILT
{
  /// <summary>
  /// Class representing specification of the fan.
  /// </summary>
  public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
  {
    /// <summary>
    /// Typed view of the base Data. Data of another type reads as null, which
    /// Model3DFactory.CreateNode cannot build from.
    /// </summary>
    public Data Data
    {
      get { return base.Data as Data; }
      set { base.Data = value; }
    }

    /// <summary>
    /// Returns false for every candidate, so no regulator is valid for this product.
    /// </summary>
    public override bool IsValidRegulator(ISpecificationBase specification)
    {
      return false;
    }

    /// <summary>
    /// The factory receives this specification and reads its Data when it creates the node.
    /// </summary>
    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
      return new Model3DFactory(this);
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
