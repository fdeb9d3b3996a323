using System;

using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Common.Conditions;
using Properties = LorsaRa.Common.Properties;
using AlvoNor.Products.Properties;
using LorsaRa.Common.Collections;



using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using LorsaRa.Common.Containments;
using LorsaRa.Products.Electrical;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.EHR140.WiredControler
{
  /// <summary>
  /// Represents the specification (configuration of all element components) of a G3 residential unit recuperation EHR140 wired controler.
  /// </summary>
  public class Specification : LorsaRa.Products.Regulators.Specification
  {
    #region - Property Definitions -
    #endregion

    #region - Construction -

    #endregion

    #region - Public Properties -

    /// <summary>
    /// This controller has no state range; null is returned rather than an empty range.
    /// </summary>
    public override IContainment<double> ValidStates
    {
      get { return null; }
    }

    /// <summary>
    /// Gets the name of the type represented by this specification.
    /// </summary>
    public override string Name
    {
      get { return Resources.G3_EHR_WiredControler_Name; }
    }

    #endregion

    /// <summary>
    /// No names exist for states, so callers get null for any value.
    /// </summary>
    public override LorsaRa.Common.INameDescription GetStateName(double state)
    {
      return null;
    }

    #region - Methods -
    #endregion

    #region - Overrides -

    #endregion

    #region - Activator -

    /// <summary>
    /// Builds a fresh wired controller specification on load.
    /// </summary>
    public new class Activator : LorsaRa.Products.Regulators.SpecificationBase.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Specification();
      }
    }

    #endregion
  }
}
