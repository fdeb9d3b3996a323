/*
 * Models the EHR140 fan regulator, whose states are relative settings from 0.1 to 1. ComputeState
 * searches that range for roughly the lowest setting at which the fan characteristic still reaches
 * the requested pressure gradient, then stores the result for the given context through SetState.
 * The search is a coarse descent followed by a fine ascent.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using Properties = LorsaRa.Common.Properties;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math;
using LorsaRa.Products;
using AlvoNor.Products.Properties;
using LorsaRa.Data;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Containments;
using LorsaRa.Physics.Flows;

namespace AlvoNor.Products.G3.EHR140.Regulator
{
  /// <summary>
  /// Represents the specification (configuration of all element components) of a G3 residential unit.
  /// </summary>
  public class Specification : LorsaRa.Products.Regulators.Specification, IFanRegulator
  {
    #region - Construction -
    #endregion

    #region - Public Properties -

    /// <summary>
    /// Gets the specific <see cref="Data"/> object assigned to this specification.
    /// </summary>
    public new Data Data
    {
      // Gives null when the base data is not this namespace's Data.
      get { return base.Data as Data; }
      set { base.Data = value; }
    }

    public override IContainment<double> ValidStates => _validStates;
    /// <summary>
    /// The interval is closed, so both 0.1 and 1 are valid states, and a single instance is shared
    /// by all specifications.
    /// </summary>
    private static DoubleInterval _validStates = new DoubleInterval(0.1, true, 1, true);

    #endregion

    public void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, LorsaRa.Physics.Flows.Characteristics.Pressure.IVolumeFlowDependantCharacteristic characteristic, string context)
    {
      // The search starts at the full setting of 1.
      double actVolumeFlow = 1;
      double actPressureGradient = characteristic.VolumeFlowToPressureGradient(actVolumeFlow, requestedVolumeFlow);
      // If even setting 1 stays below the requested gradient, no lower setting can do better, so 1
      // is stored at once.
      if (actPressureGradient < requestedPressureGradient)
      {
        SetState(context, actVolumeFlow);
        return;
      }
      // Coarse pass: the setting drops by 0.05 while the gradient is still met, and is clamped at
      // 0.1. For example, if 0.70 meets the requirement and 0.65 does not, the loop ends near
      // 0.65.
      while (actPressureGradient >= requestedPressureGradient)
      {
        actVolumeFlow -= 0.05;
        if (actVolumeFlow < 0.1)
        {
          actVolumeFlow = 0.1;
          break;
        }
        actPressureGradient = characteristic.VolumeFlowToPressureGradient(actVolumeFlow, requestedVolumeFlow);
      }
      // Fine pass: the setting climbs back in steps of 0.01 until the requirement is met again,
      // capped at 1. From 0.65 it might stop near 0.67, about one step above the threshold.
      while (characteristic.VolumeFlowToPressureGradient(actVolumeFlow, requestedVolumeFlow) < requestedPressureGradient)
      {
        actVolumeFlow += 0.01;
        if (actVolumeFlow > 1)
        {
          actVolumeFlow = 1;
          break;
        }
      }
      if (actVolumeFlow < 0.1)
        actVolumeFlow = 0.1;
      SetState(context, actVolumeFlow);
    }

    #region - Overrides -

    /// <summary>
    /// States get no display name; null is returned for every value.
    /// </summary>
    public override INameDescription GetStateName(double state)
    {
      return null;
    }
    #endregion

    #region - Activator -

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
