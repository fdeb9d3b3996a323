/*
 * Byte-backed filter classes numbered from 0 in declaration order.
 */
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes.D3;

namespace LorsaRa.Products.HVAC.Components.Filter
{
  /// <summary>
  /// Filter classes.
  /// </summary>
  public enum FiltrationClasses : byte
  {
    G1,
    G2,
    G3,
    G4,
    M5,
    M6,    
    F7,
    F8,
    F9,
    G1G2,
    G3G4,
    Gm,
    Gs,
    Fm,
    Fs,
    /// <summary>
    /// F5 is a second name for M5 (both 4), so the two are indistinguishable once stored.
    /// </summary>
    F5 = M5
  }
}
