/*
 * Gives filter component data fixed sizes of -1 and adds an activator that creates this subclass
 * during deserialization. Its getters read no state.
 */
using System;

using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G2.RM.Filter
{
  /// <summary>
  /// Filter data.
  /// </summary>
  public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
  {
    /// <summary>
    /// Depth, Height and Width all return the same constant, whatever the base data holds.
    /// </summary>
    public override double Depth { get { return -1; } }

    public override double Height { get { return -1; } }

    public override double Width { get { return -1; } }

    /// <summary>
    /// Deserialization has to build this subclass so the -1 sizes are kept.
    /// </summary>
    public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Data.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        // Each call builds a new instance, and the passed data is not read here.
        return new Data();
      }
    }
  }
}
