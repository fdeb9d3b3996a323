/*
 * Gives fan component data fixed sizes of -1 and adds an activator that creates this subclass
 * during deserialization. The size getters read no fields and no base state, so no call order or
 * set-up affects them.
 */
using System;

using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Specifications;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Dimensions;



namespace AlvoNor.Products.G2.RM.Fan
{
  /// <summary>
  /// Fan data.
  /// </summary>

  public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
  {
    /// <summary>
    /// Width, Height and Depth are all constants and ignore the base data, so no later change can
    /// alter them.
    /// </summary>
    public override double Width { get { return -1; } }
    public override double Height { get { return -1; } }
    public override double Depth { get { return -1; } }

    /// <summary>
    /// Deserialization has to build this subclass so the -1 sizes are kept.
    /// </summary>
    public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        // A fresh instance is returned on each call, and the data argument is not read here.
        return new Data();
      }
    }
  }
}
