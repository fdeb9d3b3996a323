using System;
using System.Collections.Generic;
using System.ComponentModel;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;

namespace AlvoNor.Products.G2.RM.Filter
{
  /// <summary>
  /// Characteristic with formula.
  /// </summary>
  public class FormulaPressureCharacteristic :
    LorsaRa.Physics.Flows.Characteristics.Pressure.ICharacteristic, IVolumeFlowDependantCharacteristic
  {
    private bool _thinFilter;

    #region Constructors
    /// <summary>
    /// thinFilter selects which polynomial VolumeFlowToPressureGradient uses.
    /// </summary>
    public FormulaPressureCharacteristic(bool thinFilter)
    {
      _thinFilter = thinFilter;
    }
    #endregion Constructors

    #region Methods
    public bool IsActive
    {
      // Always false; this characteristic has no switchable state.
      get { return false; }
    }
    #endregion Methods

    #region Private fields
    // Valid states.
    private static IContainment<double> _validStates = 1d.ToContainment();

    // Domains - no limitations for pressure.
    private static DoubleInterval _domain = new DoubleInterval(0, true, false);
    #endregion Private fields

    #region IValidStates<double> Members
    /// <summary>
    /// Gets the valid states.
    /// </summary>
    public IContainment<double> ValidStates
    {
      get { return _validStates; }
    }
    #endregion IValidStates<double> Members

    #region INameDescription Members
    /// <summary>
    /// Gets the name of the object.
    /// </summary>
    public string Name
    {
      get { return LorsaRa.Physics.Properties.Resources.Pressure_Characteristic; }
    }

    /// <summary>
    /// Gets the description of the object.
    /// </summary>
    public string Description
    {
      get { return null; }
    }
    #endregion

    #region IHaveAvailableProperties Members
    /// <summary>
    /// Gets the AvailableProperties.
    /// </summary>
    public IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> AvailableProperties
    {
      get { return Array.Empty<LorsaRa.Common.PropertyDefinitions.IProperty>(); }
    }
    #endregion IHaveAvailableProperties Members

    #region ICharacteristic Members
    /// <summary>
    /// Gets the valid domain of the characteristic.
    /// </summary>
    public IContainment<double> Domain
    {
      // The full interval is reported as the domain, so callers do not clamp the flow.
      get { return LorsaRa.Common.Containments.Interval<double>.Full; }
    }
    #endregion ICharacteristic Members

    #region IVolumeFlowDependantCharacteristic Members
    /// <summary>
    /// Converts a volumeFlow and a state to a change of  pressure.
    /// </summary>
    /// <param name="state"></param>
    /// <param name="volumeFlow">[m3/s]</param>
    /// <returns></returns>
    public double VolumeFlowToPressureGradient(double state, double volumeFlow)
    {
      // The coefficients take m3/h, so m3/s is multiplied by 3600. Example: 0.5 m3/s becomes 1800
      // m3/h. The state argument is ignored.
      volumeFlow *= 3600;

      // Thin filter at 1800 m3/h: -0.0525 + 3.24 + 13.32 + 2.9076 = 19.415, returned as -19.415.
      // The result is negative, meaning a pressure loss.
      if (_thinFilter)
      {
        return -1 * (-9e-12 * Math.Pow(volumeFlow, 3) + 1e-6 * Math.Pow(volumeFlow, 2) + 7.4e-3 * volumeFlow + 2.9076);
      }
      else
      {
        // Thick filter at 1800 m3/h: 6.48 - 8.46 + 9.9249 = 7.945, returned as -7.945. At zero
        // flow the result is -9.9249.
        return -1 * (+2e-6 * Math.Pow(volumeFlow, 2) - 4.7e-3 * volumeFlow + 9.9249);
      }
    }

    /// <summary>
    /// Converts a flow to a change of pressure depending on its state.
    /// </summary>
    /// <param name="state">The state.</param>
    /// <param name="flow">The flow.</param>
    /// <returns></returns>
    public double FlowToPressureGradient(double state, Flow flow)
    {
      // A null flow counts as zero flow, giving the constant term only: -2.9076 for thin, -9.9249
      // for thick.
      double volumeFlow = (flow == null) ? 0 : LorsaRa.Physics.Flows.Helper.VolumeFlow(flow);

      return VolumeFlowToPressureGradient(state, volumeFlow);
    }

    /// <summary>
    /// Converts a state to its state name.
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public IName GetStateName(double state)
    {
      // No state names exist, so this always returns null.
      return null;
    }
    #endregion IVolumeFlowDependantCharacteristic Members

    #region ISerializable Members
    /// <summary>
    /// Performs serialization.
    /// </summary>
    /// <param name="data">Data in that the serialization is performed.</param>
    public void Serialize(ISerializationData data)
    {
      // Stored as a constructor value because the field has no setter; the Activator passes it
      // back to the constructor.
      data.Add(_thinFilter, "_thinFilter", SerializationType.Constructor);
    }
    #endregion ISerializable Members

    #region ICloneable Members
    /// <summary>
    /// Creates another object of the same type and with same values.
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      // Objects of this type are immutable. They need not be cloned.
      return this;
    }
    #endregion ICloneable Members

    #region ObjectActivator
    /// <summary>
    /// Activator of the object.
    /// </summary>
    public class Activator : IObjectActivator
    {
      /// <summary>
      /// True if the activator can deserialize properties.
      /// </summary>
      public bool CanFillProperties { get { return false; } }

      /// <summary>
      /// Creates the object.
      /// </summary>
      /// <param name="data"></param>
      /// <returns></returns>
      public object CreateObject(IDeserializationData data)
      {
        // A missing "_thinFilter" entry falls back to false, which selects the thick-filter curve.
        return new FormulaPressureCharacteristic(
          data.GetPropertyValue<bool>("_thinFilter", false)
          );
      }

      /// <summary>
      /// Fills the properties of the specified item.
      /// </summary>
      /// <param name="data">The data.</param>
      /// <param name="item">The item.</param>
      public void FillProperties(IDeserializationData data, object item)
      {
        // Everything is restored in CreateObject, and CanFillProperties is false, so this path is
        // never meant to run.
        throw new NotSupportedException();
      }
    }
    #endregion
  }
}
