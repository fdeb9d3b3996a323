/*
 * Models one air path of an HVAC unit, from an input port to an output port through a chain of
 * connections, and exposes its requested and achieved air values as bindable properties. Requested
 * flow, external pressure loss and requested output temperature are stored per context in the
 * branch data held by UnitData. Achieved values are read from the flows on the two ports, for the
 * current context or for a fixed one. Setting a requested value raises a change that the
 * DoOnPropertyChanged override turns into copies into related contexts, an operating-point
 * recomputation and a queued flow distribution. The operating point comes from the connections'
 * pressure characteristics, summed into a sampled, normalised graph curve, cached per context and
 * intersected with a system curve built from the requested point.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Common.Events;
using AlvoNor.Products;
using LorsaRa.Math;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using static LorsaRa.Common.Qualities.Units;
using LorsaRa.Math.Functions.Interpolations;
using AlvoNor.Products.FANselect;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.Physics.Flows;
using LorsaRa.Data;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Common.Qualities;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Math.Functions;
using LorsaRa.Products.Regulators;
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Physics.Flows.Intervals;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Physics.Flows.Characteristics.DirectEvaporation;
using LorsaRa.Common.Collections;
using LorsaRa.Common.MVVM.Validation;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Physics.Noises;
using AlvoNor.Core.Properties;
using static System.Math;
using ICharacteristic = LorsaRa.Physics.Flows.Characteristics.Pressure.ICharacteristic;
using GraphCharacteristic = LorsaRa.Physics.Flows.Characteristics.GraphCharacteristic;
using ISpecification = LorsaRa.Products.Specifications.ISpecification;

namespace AlvoNor.Core.Project
{
  /// <summary>
  /// The structure of a branch is fixed in the constructor: ports, component arrays, connections,
  /// domain and range are never replaced. Only per-context values change after that. For
  /// INameDescription, Name is translated from the flow tag and Description is always empty. The
  /// debugger display shows Name.
  /// </summary>
  [DebuggerDisplay("{Name}")]
  public class Branch : NotifyPropertyChange, INameDescription
  {
    #region Properties

    /// <summary>
    /// Each static descriptor names a Branch member by string and carries display metadata set in
    /// the static constructor. The property lists below hand out these shared instances directly,
    /// except where they clone one to attach metadata for a single branch.
    /// </summary>
    public static readonly IProperty VolumeFlowProperty;
    public static readonly IProperty RequestedVolumeFlowProperty;
    public static readonly IProperty OutputPressureProperty;
    public static readonly IProperty ExternPressureLossProperty;
    public static readonly IProperty RequestedOutputTemperatureProperty;
    public static readonly IProperty OutputTemperatureProperty;
    public static readonly IProperty InputTemperatureProperty;

    public static readonly IProperty InputRelativeHumidityProperty;
    public static readonly IProperty OutputRelativeHumidityProperty;
    public static readonly IProperty InputHumidityRatioProperty;
    public static readonly IProperty OutputHumidityRatioProperty;

    public static readonly IProperty InputDewPointTemperatureProperty;
    public static readonly IProperty OutputDewPointTemperatureProperty;

    public static readonly IProperty InputEnthalpyProperty;
    public static readonly IProperty OutputEnthalpyProperty;

    public static readonly IProperty InputFlowSpeedProperty;
    public static readonly IProperty OutputFlowSpeedProperty;
    public static readonly IProperty FanProperty;
    public static readonly IProperty RequestedOutputTemperatureEmptyProperty;

    public static readonly IProperty OutputNoiseProperty;
    public static readonly IProperty InputNoiseProperty;

    /// <summary>
    /// The summer and winter descriptors read fixed contexts rather than the current one, so a
    /// report can show both seasons side by side. The Report members return objects already
    /// formatted by Helper, and their descriptors set at most a group, with no unit metadata.
    /// </summary>
    public static readonly IProperty SummerRequestedVolumeFlowProperty;
    public static readonly IProperty ReportSummerExternPressureLossProperty;
    public static readonly IProperty ReportSummerFlowSpeedProperty;
    public static readonly IProperty ReportSummerInputTemperatureProperty;
    public static readonly IProperty ReportSummerOutputTemperatureProperty;
    public static readonly IProperty ReportSummerInputRelativeHumidityProperty;
    public static readonly IProperty ReportSummerOutputRelativeHumidityProperty;

    public static readonly IProperty WinterRequestedVolumeFlowProperty;
    public static readonly IProperty ReportWinterExternPressureLossProperty;
    public static readonly IProperty ReportWinterFlowSpeedProperty;
    public static readonly IProperty ReportWinterInputTemperatureProperty;
    public static readonly IProperty ReportWinterOutputTemperatureProperty;
    public static readonly IProperty ReportWinterInputRelativeHumidityProperty;
    public static readonly IProperty ReportWinterOutputRelativeHumidityProperty;



    /// <summary>
    /// Each block creates one descriptor, keeps it in tmp to reach its Metadata, and sets the
    /// group, the storage quality, the number format and, where useful, a step change. Stored units
    /// follow the Quality entries: volume flow in m³/s, pressure in Pa, temperature in kelvin,
    /// humidity ratio in g/kg and enthalpy in kJ/kg.
    /// </summary>
    static Branch()
    {
      PropertyWithDescriptor property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("VolumeFlow",
                                                            new LorsaRa.Common.Collections.ResourceValue<String>("VolumeFlow_Name"),
                                                            null);
      IProperty tmp = property;

      VolumeFlowProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RealValues;
      Metadata.Quality[tmp.Metadata] = SI.Derived.CubicMeterPerSecond;
      Metadata.NumberFormat[tmp.Metadata] = "F0";
      // The step is 100 m³/h expressed in m³/s.
      Metadata.StepChange[tmp.Metadata] = 100.0 / 3600.0;

      // The requested flow reuses the VolumeFlow_Name label. Requested and achieved flow are
      // therefore told apart only by their group, RequestedValues against RealValues. Both use the
      // same 100 m³/h step.
      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Branch>("RequestedVolumeFlow",
                                                                                     true, // setter
                                                                                     false,//dynamic
                                                                                     new LorsaRa.Common.Collections.ResourceValue<String>("VolumeFlow_Name"),
                                                                                     null);
      tmp = property;
      RequestedVolumeFlowProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RequestedValues;
      Metadata.Quality[tmp.Metadata] = SI.Derived.CubicMeterPerSecond;
      Metadata.NumberFormat[tmp.Metadata] = "F0";
      Metadata.StepChange[tmp.Metadata] = 100.0 / 3600.0;

      // External pressure loss is editable and steps by 50 Pa. OutputPressure below uses the same
      // unit and step, but it is read-only and grouped with the achieved values.
      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Branch>("ExternPressureLoss",
                                                                      true, // setter
                                                                      false,//dynamic
                                                                      new LorsaRa.Common.Collections.ResourceValue<String>("ExternPressureLoss"),
                                                                      null);
      tmp = property;
      ExternPressureLossProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RequestedValues;
      Metadata.Quality[tmp.Metadata] = SI.Derived.Pascal;
      Metadata.NumberFormat[tmp.Metadata] = "F0";
      Metadata.StepChange[tmp.Metadata] = 50;

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("OutputPressure",
                                                                              new LorsaRa.Common.Collections.ResourceValue<String>("StaticPressure_Name"),
                                                                              null);
      tmp = property;
      OutputPressureProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RealValues;
      Metadata.Quality[tmp.Metadata] = SI.Derived.Pascal;
      Metadata.NumberFormat[tmp.Metadata] = "F0";
      Metadata.StepChange[tmp.Metadata] = 50;

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Branch>("RequestedOutputTemperature",
                                                                                          true, // setter
                                                                                          false,//dynamic
                                                                                          new LorsaRa.Common.Collections.ResourceValue<String>("RequestedTemperature"),
                                                                                          null);
      tmp = property;
      RequestedOutputTemperatureProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RequestedValues;
      Metadata.Quality[tmp.Metadata] = SI.Base.Kelvin;
      Metadata.NumberFormat[tmp.Metadata] = "F1";
      Metadata.StepChange[tmp.Metadata] = 1;

      // The placeholder has no quality and an empty name, and it is read-only. It takes the place
      // of the requested output temperature in every branch other than the air inlet branch.
      EmptyProperty emptyProperty = new EmptyProperty();
      tmp = emptyProperty;
      RequestedOutputTemperatureEmptyProperty = emptyProperty;
      Metadata.Group[tmp.Metadata] = Resources.RequestedValues;
      Metadata.Name[tmp.Metadata] = String.Empty;
      Metadata.NumberFormat[tmp.Metadata] = "F1";
      Metadata.IsReadOnly[tmp.Metadata] = true;

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("OutputTemperature",
                                                                             new LorsaRa.Common.Collections.ResourceValue<String>("Temperature_Name"),
                                                                             null);
      tmp = property;
      OutputTemperatureProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RealValues;
      Metadata.Quality[tmp.Metadata] = SI.Base.Kelvin;
      Metadata.NumberFormat[tmp.Metadata] = "F1";
      Metadata.StepChange[tmp.Metadata] = 1;


      // Unlike output temperature, input temperature is editable, and it sits in the physical
      // group instead of the achieved-values group.
      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Branch>("InputTemperature",
                                                                              true, // setter
                                                                              false,//dynamic
                                                                              new LorsaRa.Common.Collections.ResourceValue<String>("Temperature_Name"),
                                                                              null);
      tmp = property;
      InputTemperatureProperty = property;
      Metadata.Group[tmp.Metadata] = LorsaRa.Common.Properties.Resources.Group_Physical;
      Metadata.Quality[tmp.Metadata] = SI.Base.Kelvin;
      Metadata.NumberFormat[tmp.Metadata] = "F1";
      Metadata.StepChange[tmp.Metadata] = 1;


      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("InputFlowSpeed",
                                                                                new LorsaRa.Common.Collections.ResourceValue<String>("Speed_Name"),
                                                                                null);
      tmp = property;
      InputFlowSpeedProperty = property;
      Metadata.Group[tmp.Metadata] = LorsaRa.Common.Properties.Resources.Group_Physical;
      Metadata.Quality[tmp.Metadata] = SI.Derived.MeterPerSecond;
      Metadata.NumberFormat[tmp.Metadata] = "F1";

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("OutputFlowSpeed",
                                                                                 new LorsaRa.Common.Collections.ResourceValue<String>("Speed_Name"),
                                                                                 null);
      tmp = property;
      OutputFlowSpeedProperty = property;
      Metadata.Group[tmp.Metadata] = LorsaRa.Common.Properties.Resources.Group_Physical;
      Metadata.Quality[tmp.Metadata] = SI.Derived.MeterPerSecond;
      Metadata.NumberFormat[tmp.Metadata] = "F1";



      // The fan descriptor passes false for both flags, which the other calls label setter and
      // dynamic. It gets no group, unit or format.
      FanProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Branch>("Fan", false, false, new LorsaRa.Common.Collections.ResourceValue<String>("Fan"), null);

      // Noise values are INoise objects, not numbers, so only a group is set for the two noise
      // descriptors.
      InputNoiseProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("InputNoise", new LorsaRa.Common.Collections.ResourceValue<String>("AcoustiPower_Name"), null);
      tmp = InputNoiseProperty;
      Metadata.Group[tmp.Metadata] = LorsaRa.Common.Properties.Resources.Group_Physical;

      OutputNoiseProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("OutputNoise", new LorsaRa.Common.Collections.ResourceValue<String>("AcoustiPower_Name"), null);
      tmp = OutputNoiseProperty;
      Metadata.Group[tmp.Metadata] = LorsaRa.Common.Properties.Resources.Group_Physical;



      // Relative humidity steps by 5 in its own quality and is shown with no decimals.
      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Branch>("InputRelativeHumidity",
                                                                              true, // setter
                                                                              false,//dynamic
                                                                              new LorsaRa.Common.Collections.ResourceValue<String>("RelativeHumidity_Name"),
                                                                              null);
      tmp = property;
      InputRelativeHumidityProperty = property;
      Metadata.Group[tmp.Metadata] = LorsaRa.Common.Properties.Resources.Group_Physical;
      Metadata.Quality[tmp.Metadata] = SI.Derived.RelativeHumidity;
      Metadata.NumberFormat[tmp.Metadata] = "F0";
      Metadata.StepChange[tmp.Metadata] = 5;

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("OutputRelativeHumidity",
                                                                                   new LorsaRa.Common.Collections.ResourceValue<String>("RelativeHumidity_Name"),
                                                                                   null);
      tmp = property;
      OutputRelativeHumidityProperty = property;
      Metadata.Group[tmp.Metadata] = LorsaRa.Common.Properties.Resources.Group_Physical;
      Metadata.Quality[tmp.Metadata] = SI.Derived.RelativeHumidity;
      Metadata.NumberFormat[tmp.Metadata] = "F0";


      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("InputHumidityRatio",
                                                                                 new LorsaRa.Common.Collections.ResourceValue<String>("HumidityRatio_Name"),
                                                                                 null);
      tmp = property;
      InputHumidityRatioProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RealValues;
      Metadata.Quality[tmp.Metadata] = Units.GramPerKilogram;
      Metadata.NumberFormat[tmp.Metadata] = "F1";


      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("OutputHumidityRatio",
                                                                                   new LorsaRa.Common.Collections.ResourceValue<String>("HumidityRatio_Name"),
                                                                                   null);
      tmp = property;
      OutputHumidityRatioProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RealValues;
      Metadata.Quality[tmp.Metadata] = Units.GramPerKilogram;
      Metadata.NumberFormat[tmp.Metadata] = "F1";


      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("InputDewPointTemperature",
                                                                                             new LorsaRa.Common.Collections.ResourceValue<String>("DewPointTemperature_Name"),
                                                                                             null);
      tmp = property;
      InputDewPointTemperatureProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RealValues;
      Metadata.Quality[tmp.Metadata] = SI.Base.Kelvin;
      Metadata.NumberFormat[tmp.Metadata] = "F1";


      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("OutputDewPointTemperature",
                                                                                              new LorsaRa.Common.Collections.ResourceValue<String>("DewPointTemperature_Name"),
                                                                                              null);
      tmp = property;
      OutputDewPointTemperatureProperty = property;
      Metadata.Name[tmp.Metadata] = LorsaRa.Common.Properties.Resources.DewPointTemperature_Name;
      Metadata.Group[tmp.Metadata] = Resources.RealValues;
      Metadata.Quality[tmp.Metadata] = SI.Base.Kelvin;
      Metadata.NumberFormat[tmp.Metadata] = "F1";


      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("InputEnthalpy",
                                                                         new LorsaRa.Common.Collections.ResourceValue<String>("Enthalpy_Name"),
                                                                         null);
      tmp = property;
      InputEnthalpyProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RealValues;
      Metadata.Quality[tmp.Metadata] = Units.KiloJoulePerKilogram;
      Metadata.NumberFormat[tmp.Metadata] = "F1";


      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("OutputEnthalpy",
                                                                          new LorsaRa.Common.Collections.ResourceValue<String>("Enthalpy_Name"),
                                                                          null);
      tmp = property;
      OutputEnthalpyProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RealValues;
      Metadata.Quality[tmp.Metadata] = Units.KiloJoulePerKilogram;
      Metadata.NumberFormat[tmp.Metadata] = "F1";



      // These read-only descriptors show the stored request of the fixed winter and summer
      // contexts. They keep m³/s as storage quality and set m³/h as display quality, which the
      // current-context flow descriptors above do not set.
      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("WinterRequestedVolumeFlow",
                                                                                    new LorsaRa.Common.Collections.ResourceValue<String>("VolumeFlow_Name"),
                                                                                    null);
      tmp = property;
      WinterRequestedVolumeFlowProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RequestedValues;
      Metadata.Quality[tmp.Metadata] = SI.Derived.CubicMeterPerSecond;
      Metadata.DisplayQuality[tmp.Metadata] = Units.CubicMeterPerHour;
      Metadata.NumberFormat[tmp.Metadata] = "F0";

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("SummerRequestedVolumeFlow",
                                                                                    new LorsaRa.Common.Collections.ResourceValue<String>("VolumeFlow_Name"),
                                                                                    null);
      tmp = property;
      SummerRequestedVolumeFlowProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RequestedValues;
      Metadata.Quality[tmp.Metadata] = SI.Derived.CubicMeterPerSecond;
      Metadata.DisplayQuality[tmp.Metadata] = Units.CubicMeterPerHour;
      Metadata.NumberFormat[tmp.Metadata] = "F0";


      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("ReportWinterExternPressureLoss",
                                                                                    new LorsaRa.Common.Collections.ResourceValue<String>("ExternPressureLoss"),
                                                                                    null);
      tmp = property;
      ReportWinterExternPressureLossProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RequestedValues;

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("ReportSummerExternPressureLoss",
                                                                                    new LorsaRa.Common.Collections.ResourceValue<String>("ExternPressureLoss"),
                                                                                    null);
      tmp = property;
      ReportSummerExternPressureLossProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RequestedValues;


      // Both flow-speed report descriptors carry the inlet input label, and their getters read the
      // output port. ReportFlowProperties relabels clones of them for the air outlet branch.
      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("ReportWinterFlowSpeed",
                                                                                    new LorsaRa.Common.Collections.ResourceValue<String>("InletInputFlowSpeed"),
                                                                                    null);
      tmp = property;
      ReportWinterFlowSpeedProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RealValues;

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("ReportSummerFlowSpeed",
                                                                                   new LorsaRa.Common.Collections.ResourceValue<String>("InletInputFlowSpeed"),
                                                                                   null);
      tmp = property;
      ReportSummerFlowSpeedProperty = property;
      Metadata.Group[tmp.Metadata] = Resources.RealValues;


      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("ReportWinterInputTemperature",
                                                                                        new LorsaRa.Common.Collections.ResourceValue<String>("InputTemperature"),
                                                                                        null);
      tmp = property;
      ReportWinterInputTemperatureProperty = property;

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("ReportSummerInputTemperature",
                                                                                      new LorsaRa.Common.Collections.ResourceValue<String>("InputTemperature"),
                                                                                      null);
      tmp = property;
      ReportSummerInputTemperatureProperty = property;


      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("ReportWinterOutputTemperature",
                                                                                        new LorsaRa.Common.Collections.ResourceValue<String>("OutputTemperature"),
                                                                                        null);
      tmp = property;
      ReportWinterOutputTemperatureProperty = property;

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("ReportSummerOutputTemperature",
                                                                                      new LorsaRa.Common.Collections.ResourceValue<String>("OutputTemperature"),
                                                                                      null);
      tmp = property;
      ReportSummerOutputTemperatureProperty = property;


      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("ReportWinterInputRelativeHumidity",
                                                                                        new LorsaRa.Common.Collections.ResourceValue<String>("InputRelativeHumidity"),
                                                                                        null);
      tmp = property;
      ReportWinterInputRelativeHumidityProperty = property;

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("ReportSummerInputRelativeHumidity",
                                                                                      new LorsaRa.Common.Collections.ResourceValue<String>("InputRelativeHumidity"),
                                                                                      null);
      tmp = property;
      ReportSummerInputRelativeHumidityProperty = property;


      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("ReportWinterOutputRelativeHumidity",
                                                                                        new LorsaRa.Common.Collections.ResourceValue<String>("OutputRelativeHumidity"),
                                                                                        null);
      tmp = property;
      ReportWinterOutputRelativeHumidityProperty = property;

      property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<Branch>("ReportSummerOutputRelativeHumidity",
                                                                                      new LorsaRa.Common.Collections.ResourceValue<String>("OutputRelativeHumidity"),
                                                                                      null);
      tmp = property;
      ReportSummerOutputRelativeHumidityProperty = property;
    }

    #endregion

    /// <summary>
    /// The constructor checks only unitData, the two ports and components for null. connections is
    /// stored as given, without a copy, and is iterated at once below, so it must not be null.
    /// domain must be non-null whenever a fan curve is found, because sampling that curve reads it.
    /// range may be null, which leaves the derived curve's Y axis at its default.
    /// </summary>
    public Branch(UnitData unitData,
                  IEnumerable<Product> allComponents,
                  IEnumerable<Product> components,
                  IConnectionPort inputPort,
                  IConnectionPort outputPort,
                  IConnection[] connections,
                  Interval<double> domain,
                  Interval<double> range,
                  string flowConnectionTag)
    {
      ValidationHelper.ValidateNonNullArgument(unitData, "unitData");
      ValidationHelper.ValidateNonNullArgument(inputPort, "inputPort");
      ValidationHelper.ValidateNonNullArgument(outputPort, "outputPort");
      ValidationHelper.ValidateNonNullArgument(components, "components");

      _unitData = unitData;
      _flowConnectionTag = flowConnectionTag;
      _inputPort = inputPort;
      _outputPort = outputPort;
      // allComponents is not checked for null, so a null here throws from ToArray.
      _allComponents = allComponents.ToArray();
      // Both component sequences are copied into arrays here, so the branch keeps the components
      // present at creation. Fans are searched in AllComponents, while the HVAC unit and the
      // heaters are searched in Components.
      _components = components.ToArray();

      _connections = connections;
      _domain = domain;
      _range = range;
      // These are three per-context curve caches, keyed by context id and filled on first request.
      // A null result is cached as well, so a curve that could not be built is not retried until
      // OnSubChanged clears all three on a pressure-state change.
      _regulatedPressureCharacteristics = new Dictionary<String, IVolumeFlowDependantCharacteristic>();
      _pressureCharacteristics = new Dictionary<String, IVolumeFlowDependantCharacteristic>();
      _pressureCharacteristicsOfPassiveComponents = new Dictionary<String, IVolumeFlowDependantCharacteristic>();

      // The original fan curve is the first pressure characteristic owned by a fan specification.
      // With no fan, it stays null, and the derived curve and power spline are null too.
      foreach (IConnection connection in Connections)
      {
        // Connections without a pressure characteristic give null and are passed over.
        ICharacteristic pressureCharacteristic = LorsaRa.Physics.Flows.Connections.Helper.GetCharacteristic<ICharacteristic>(connection);
        if (pressureCharacteristic != null &&
          connection.Owner is LorsaRa.Products.HVAC.Components.Fan.Specification)
        {
          // If the first fan-owned curve is not volume-flow dependant, the field stays null and
          // the loop still stops, so no later fan curve is taken.
          _originalFanPressureCharacteristic = pressureCharacteristic as IVolumeFlowDependantCharacteristic;
          break;
        }
      }
      // These two calls must come after the fields above are set. Both read
      // OriginalFanPressureCharacteristic, and the derived fan curve also reads Domain and Range.
      // The power spline only exists for a graph characteristic with a Power spline set.
      _fanPressureCharacteristic = GetFanPressureCharacteristic();
      _fanInputPowerSplineInterpolation = GetFanInputPowerSplineInterpolation();

      // The branch subscribes to changes on the connections with pressure characteristics and on
      // both ports at creation.
      RegisterConnectionsChange(true);
    }

    #region Public interface

    /// <summary>
    /// The sequence is built lazily on each enumeration, so ValidVolumeFlow, Fan and the tag are
    /// read afresh and a new clone is made each time. The order is requested flow, then achieved
    /// flow, then external pressure loss and output pressure for a branch with a fan, then the
    /// requested temperature or its placeholder.
    /// </summary>
    public IEnumerable<IProperty> BranchProperties
    {
      get
      {
        // When the input port has a valid-flow interval, a copy of the property gets a range
        // validator in m³/s, shown in m³/h. The shared static property is left unchanged.
        IInterval<double> volumeFlowInterval = ValidVolumeFlow;
        if (volumeFlowInterval != null)
        {
          // Cloning keeps the shared RequestedVolumeFlowProperty free of this branch's validator.
          // For example, a valid interval of 0.1 to 0.5 m³/s is checked in m³/s and reported as
          // 360 to 1800 m³/h.
          IProperty p = LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(RequestedVolumeFlowProperty);
          Metadata.ValueValidator[p.Metadata] =
            new RangeValidationRule<double>(volumeFlowInterval.FromValue,
                                            volumeFlowInterval.ToValue,
                                            volumeFlowInterval.IncludingFrom,
                                            volumeFlowInterval.IncludingTo,
                                            SI.Derived.CubicMeterPerSecond,
                                            Units.CubicMeterPerHour);
          yield return p;
        }
        else
        {
          yield return RequestedVolumeFlowProperty;
        }
        yield return VolumeFlowProperty;
        if (this.Fan != null)
        {
          yield return ExternPressureLossProperty;
          yield return OutputPressureProperty;
        }
        
        // Only the air inlet branch offers an editable requested output temperature. Other
        // branches get an empty, read-only placeholder so the rows stay aligned.
        if (FlowConnectionTag == LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag)
        {
          yield return RequestedOutputTemperatureProperty;
        }
        else
        {
          yield return RequestedOutputTemperatureEmptyProperty;
        }
      }
    }

    /// <summary>
    /// This follows the same rules as BranchProperties but lists only requested values. The
    /// achieved flow and the output pressure are left out, so a branch without a fan yields only
    /// the flow and the temperature entry.
    /// </summary>
    public IEnumerable<IProperty> RequestedValuesProperties
    {
      get
      {
        IInterval<double> volumeFlowInterval = ValidVolumeFlow;
        if (volumeFlowInterval != null)
        {
          IProperty p = LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(RequestedVolumeFlowProperty);
          Metadata.ValueValidator[p.Metadata] =
            new RangeValidationRule<double>(volumeFlowInterval.FromValue,
                                            volumeFlowInterval.ToValue,
                                            volumeFlowInterval.IncludingFrom,
                                            volumeFlowInterval.IncludingTo,
                                            SI.Derived.CubicMeterPerSecond,
                                            Units.CubicMeterPerHour);
          yield return p;
        }
        else
        {
          yield return RequestedVolumeFlowProperty;
        }

        if (Fan != null)
        {
          yield return ExternPressureLossProperty;
        }
        if (FlowConnectionTag == LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag)
        {
          yield return RequestedOutputTemperatureProperty;
        }
        else
        {
          yield return RequestedOutputTemperatureEmptyProperty;
        }
      }
    }

    /// <summary>
    /// Only achieved values are listed: the flow always, and the output pressure only when the
    /// branch has a fan, matching the pressure entries offered in the other two lists.
    /// </summary>
    public IEnumerable<IProperty> AchivedValuesProperties
    {
      get
      {
        yield return VolumeFlowProperty;
        if (this.Fan != null)
        {
          yield return OutputPressureProperty;
        }
      }
    }

    /// <summary>
    /// The getter reads the flow at the input port for the current context. The descriptor for this
    /// member is read-only. The setter goes through SetVolumeFlow, which changes nothing when the
    /// port has no flow or the value is equal.
    /// </summary>
    public Double VolumeFlow
    {
      get
      {
        return Helper.GetVolumeFlow(InputPort, UnitData.CurrentContext);
      }
      set
      {
        this.SetVolumeFlow(value, UnitData.CurrentContext);
      }
    }

    public Double RequestedVolumeFlow
    {
      get
      {
        return this.GetRequestedVolumeFlow(UnitData.CurrentContext);
      }
      set
      {
        // oldValue comes from the current context's branch data. The equality check therefore
        // compares against the stored request, not against the achieved flow.
        Double oldValue = this.RequestedVolumeFlow;
        // Equal values return early. This stops the synchronised branches from updating each other
        // endlessly.
        if (oldValue == value)
        {
          return;
        }
        UnitData.GetBranchData(UnitData.CurrentContext, FlowConnectionTag).RequestedVolumeFlow = value;
        // The new and old values must be passed here, because DoOnPropertyChanged casts newValue
        // to double when it pushes the flow to synchronised branches.
        OnPropertyChanged("RequestedVolumeFlow", value, oldValue);
      }
    }

    

    public Double OutputPressure
    {
      get
      {
        return Helper.GetStaticPressure(OutputPort, UnitData.CurrentContext, true);
      }
    }

    /// <summary>
    /// This works like RequestedVolumeFlow. It uses the current-context branch data and returns
    /// early on an equal value. A change leads to context synchronisation and operating-point
    /// recomputation and, with synchronised flows, to the same value on every other branch.
    /// </summary>
    public Double ExternPressureLoss
    {
      get
      {
        return this.GetExterPressureloss(UnitData.CurrentContext);
      }
      set
      {
        Double oldValue = this.ExternPressureLoss;
        if (oldValue == value)
        {
          return;
        }
        UnitData.GetBranchData(UnitData.CurrentContext, FlowConnectionTag).ExternPressureLoss = value;
        OnPropertyChanged("ExternPressureLoss", value, oldValue);
      }
    }

    /// <summary>
    /// Unlike the flow and the pressure loss, a change here leads to noise distribution and context
    /// synchronisation in DoOnPropertyChanged, but not to a new operating point.
    /// </summary>
    public Double RequestedOutputTemperature
    {
      get
      {
        return this.GetRequestedOutputTemperature(UnitData.CurrentContext);
      }
      set
      {
        Double oldValue = this.RequestedOutputTemperature;
        if (oldValue == value)
        {
          return;
        }
        UnitData.GetBranchData(UnitData.CurrentContext, FlowConnectionTag).RequestedOutputTemperature = value;
        // The new target is written into the input flow before the change event, so regulators
        // computed in the handlers see it.
        SetRequestedOutputTemperatureToFlow(UnitData.CurrentContext);
        OnPropertyChanged("RequestedOutputTemperature", value, oldValue);
      }
    }

    public Double OutputTemperature
    {
      get
      {
        return Helper.GetTemperature(OutputPort, UnitData.CurrentContext);
      }
    }
    
    public Double InputTemperature
    {
      get
      {
        return Helper.GetTemperature(InputPort, UnitData.CurrentContext);
      }
      // There is no equality check, so every assignment raises InputTemperature, and
      // DoOnPropertyChanged then synchronises the contexts and queues flow distribution. The event
      // carries no old or new value.
      set
      {
        // The value is stored both in the branch data and in the live input flow, so the current
        // context and later context copies agree.
        LorsaRa.Physics.Flows.Helper.SetTemperature(UnitData.GetBranchData(UnitData.CurrentContext, FlowConnectionTag).InputFlow, value);
        LorsaRa.Physics.Flows.Helper.SetTemperature(LorsaRa.Physics.Flows.Connections.Helper.GetFlow(InputPort, UnitData.CurrentContext), value);
        OnPropertyChanged("InputTemperature");
      }
    }

    public Double InputFlowSpeed
    {
      get
      {
        return Helper.GetFlowSpeed(InputPort, UnitData.CurrentContext);
      }

    }

    public Double OutputFlowSpeed
    {
      get
      {
        return Helper.GetFlowSpeed(OutputPort, UnitData.CurrentContext);
      }
    }

    public Double InputRelativeHumidity
    {
      get
      {
        return Helper.GetRelativeHumidity(InputPort, UnitData.CurrentContext);
      }
      // The humidity is written to the branch data and to the live flow, and the branch data is
      // copied into related contexts. The raised change then queues flow distribution.
      set
      {
        LorsaRa.Physics.Flows.Helper.SetRelativeHumidity(UnitData.GetBranchData(UnitData.CurrentContext, FlowConnectionTag).InputFlow, value);
        LorsaRa.Physics.Flows.Helper.SetRelativeHumidity(LorsaRa.Physics.Flows.Connections.Helper.GetFlow(InputPort, UnitData.CurrentContext), value);
        SynchronizeContexts();
        OnPropertyChanged("InputRelativeHumidity");
      }
    }

    public Double OutputRelativeHumidity
    {
      get
      {
        return Helper.GetRelativeHumidity(OutputPort, UnitData.CurrentContext);
      }
    }

    public Double InputHumidityRatio
    {
      get
      {
        return Helper.GetHumidityRatio(InputPort, UnitData.CurrentContext);
      }
    }

    public Double OutputHumidityRatio
    {
      get
      {
        return Helper.GetHumidityRatio(OutputPort, UnitData.CurrentContext);
      }
    }

    public Double InputDewPointTemperature
    {
      get
      {
        return Helper.GetDewPointTemperature(InputPort, UnitData.CurrentContext);
      }
    }

    public Double OutputDewPointTemperature
    {
      get
      {
        return Helper.GetDewPointTemperature(OutputPort, UnitData.CurrentContext);
      }
    }

    public Double InputEnthalpy
    {
      get
      {
        return Helper.GetEnthalpy(InputPort, UnitData.CurrentContext);
      }
    }

    public Double OutputEnthalpy
    {
      get
      {
        return Helper.GetEnthalpy(OutputPort, UnitData.CurrentContext);
      }
    }

    /// <summary>
    /// Both noise getters return the INoise held on the port for the current context.
    /// DistributeNoise refreshes them and announces them.
    /// </summary>
    public INoise OutputNoise
    {
      get
      {
        return Helper.GetNoise(OutputPort, UnitData.CurrentContext);
      }
    }

    public INoise InputNoise
    {
      get
      {
        return Helper.GetNoise(InputPort, UnitData.CurrentContext);
      }
    }





    /// <summary>
    /// Returns the flow object on the input port for the current context. SetVolumeFlow and the
    /// regulator methods read port flows the same way, but for an explicit context.
    /// </summary>
    public LorsaRa.Physics.Flows.Flow InputFlow
    {
      get
      {
        return LorsaRa.Physics.Flows.Connections.Helper.GetFlow(InputPort, UnitData.CurrentContext);
      }
    }

    /// <summary>
    /// UpdateOutputFlowIsValid maps a null result here to an invalid output.
    /// </summary>
    public LorsaRa.Physics.Flows.Flow OutputFlow
    {
      get
      {
        return LorsaRa.Physics.Flows.Connections.Helper.GetFlow(OutputPort, UnitData.CurrentContext);
      }
    }

    /// <summary>
    /// The value is backed by _outputFlowIsValid, which starts false. The setter passes SetValue
    /// whether the new value differs from the field.
    /// </summary>
    public bool OutputIsValid
    {
      get
      {
        return _outputFlowIsValid;
      }
      set
      {
        this.SetValue("OutputIsValid", value != _outputFlowIsValid, value, ref _outputFlowIsValid, false);
      }
    }

    public string Name
    {
      get
      {
        return Helper.TranslateBranchName(_flowConnectionTag);
      }
    }

    public string Description
    {
      get
      {
        return String.Empty;
      }
    }

    public UnitData UnitData
    {
      get
      {
        return _unitData;
      }
    }

    public IConnectionPort InputPort
    {
      get
      {
        return _inputPort;
      }
    }

    public IConnectionPort OutputPort
    {
      get
      {
        return _outputPort;
      }
    }

    public string FlowConnectionTag
    {
      get
      {
        return _flowConnectionTag;
      }
    }

    public Product[] AllComponents
    {
      get
      {
        return _allComponents;
      }
    }

    public Product[] Components
    {
      get
      {
        return _components;
      }
    }

    public IConnection[] Connections
    {
      get
      {
        return _connections;
      }
    }

    /// <summary>
    /// Derived from the input port's valid-flow interval on each read. It is null when the port has
    /// none, and the property lists then offer the descriptor without a validator.
    /// </summary>
    public IInterval<double> ValidVolumeFlow
    {
      get
      {
        IFlowInterval fi = LorsaRa.Physics.Flows.Connections.Helper.GetValidFlow(InputPort);
        if (fi != null)
        {
          return LorsaRa.Physics.Flows.Intervals.Helper.Interval<double>(fi, LorsaRa.Physics.Flows.Helper.VolumeFlowProperty);
        }
        return null;
      }
    }

    /// <summary>
    /// returns the first heater or null if another component is in front
    /// </summary>
    public Product HeaterInFrontOfUnit
    {
      get
      {
        // Components are in flow order. A unit met before any heater means there is no heater in
        // front, so null is returned.
        foreach (Product component in this.Components)
        {
          ISpecification specification = component.Specification;
          if (specification is LorsaRa.Products.HVAC.Units.Specification)
          {
            return null;
          }
          // Only electric and water heater specifications count. Other components before the unit
          // are stepped over.
          if (specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification ||
            specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
          {
            return component;
          }
        }
        return null;
      }
    }

    /// <summary>
    /// returns a heater behind unit
    /// </summary>
    public Product HeaterBehindUnit
    {
      // With no unit in Components, the flag never turns true and the result is null. Heaters
      // before the unit are passed over because the flag is still false when they are met.
      get
      {
        Boolean unitFounded = false;
        foreach (Product component in this.Components)
        {
          ISpecification specification = component.Specification;
          if (specification is LorsaRa.Products.HVAC.Units.Specification)
          {
            unitFounded = true;
          }
          // After the unit is found, the first heater that follows it is returned.
          if (unitFounded)
          {
            if (specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification ||
              specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
            {
              return component;
            }
          }
        }
        return null;
      }
    }

    public IVolumeFlowDependantCharacteristic OriginalFanPressureCharacteristic
    {
      get { return _originalFanPressureCharacteristic; }
    }

    public IVolumeFlowDependantCharacteristic FanPressureCharacteristic
    {
      get { return _fanPressureCharacteristic; }
    }

    public IFunction1<double, double> FanInputPowerSplineInterpolation
    {
      get { return _fanInputPowerSplineInterpolation; }
    }

    #endregion

    #region Protected interface

    #region Data models

    /// <summary>
    /// A per-heater record built once by HeatersData. It holds the heater, the characteristic of
    /// its electric heater processor (kept as object and cast where used), its regulator (possibly
    /// null) and its air input port.
    /// </summary>
    class HeaterData
    {
      #region Fields

      private IConnectionPort _inputPort;
      private Product _heater;
      private Object _characteristic;
      private Product _regulator;

      private Branch _branch;

      #endregion

      #region Contructor

      public HeaterData(Branch branch, Product heater, Object characteristic, Product regulator)
      {
        this._heater = heater;
        // Port 0 of the heater is taken as its air input.
        this._inputPort = heater.Ports()[0];
        this._characteristic = characteristic;
        this._regulator = regulator;
        this._branch = branch;
      }

      #endregion

      #region Properties
      public Product Heater
      {
        get
        {
          return this._heater;
        }
      }

      public Object Characteristic
      {
        get
        {
          return this._characteristic;
        }
      }

      public Product Regulator
      {
        get
        {
          return this._regulator;
        }
      }

      public IConnectionPort InputPort
      {
        get
        {
          return this._inputPort;
        }
      }

      #endregion

    }

    /// <summary>
    /// A per-evaporator record built once by DirectEvaporatorsData. Its ports are fixed at
    /// construction. LiquidInputFlow reads the liquid port's flow for the branch's current context
    /// on each access and is not cached.
    /// </summary>
    class DirectEvaporatorData
    {
      #region Fields

      private IConnectionPort _inputPort;
      private IConnectionPort _liquidInputPort;
      private Product _directEvaporator;
      private Object _characteristic;
      private Product _regulator;

      private Branch _branch;

      #endregion

      #region Contructor

      public DirectEvaporatorData(Branch branch, Product directEvaporator, Object characteristic, Product regulator)
      {
        IList<IConnectionPort> directEvaporatorPorts = directEvaporator.Ports();
        this._directEvaporator = directEvaporator;
        this._inputPort = directEvaporatorPorts[0];
        // Port 0 is taken as the air input and port 2 as the liquid input of the evaporator.
        this._liquidInputPort = directEvaporatorPorts[2];
        this._characteristic = characteristic;
        this._regulator = regulator;
        this._branch = branch;
      }

      #endregion

      #region Properties

      public Product DirectEvaporator
      {
        get
        {
          return this._directEvaporator;
        }
      }

      public Object Characteristic
      {
        get
        {
          return this._characteristic;
        }
      }

      public Product Regulator
      {
        get
        {
          return this._regulator;
        }
      }

      public IConnectionPort InputPort
      {
        get
        {
          return this._inputPort;
        }
      }
      
      public LorsaRa.Physics.Flows.Flow LiquidInputFlow
      {
        get
        {
          return LorsaRa.Physics.Flows.Connections.Helper.GetFlow(_liquidInputPort, _branch.UnitData.CurrentContext);
        }
      }

      #endregion

    }

    #endregion
    /// <summary>
    /// Branches cannot be cloned through the base clone path. Any attempt throws
    /// NotSupportedException.
    /// </summary>
    protected override object DoClone(object context)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Regulator of the fan in the branch.
    /// </summary>
    protected AlvoNor.Products.IFanRegulator FanRegulatorSpecification
    {
      // Reading this also sets _hasFanRegulator when a regulator product is found, to the same
      // result HasFanRegulator would compute.
      get
      {
        // The regulator specification is resolved lazily and cached. A fan with no IFanRegulator
        // leaves it null, so the lookup is repeated on each access.
        if (_fanRegulatorSpecification == null)
        {
          LorsaRa.Products.HVAC.Components.Fan.Specification fanSpec = this.FanSpecification;
          if (fanSpec != null)
          {
            Product fanRegulator = fanSpec.Regulator;
            if (fanRegulator != null)
            {
              _fanRegulatorSpecification = fanRegulator.Specification as AlvoNor.Products.IFanRegulator;
              _hasFanRegulator = _fanRegulatorSpecification != null;
            }
          }
        }
        return _fanRegulatorSpecification;
      }
    }


    /// <summary>
    /// Events from sub-objects are routed by sender. Connections reset the curve caches, the input
    /// port refreshes the input values, and the output port refreshes the output values and
    /// warnings. base.OnSubChanged runs before the regeneration check, so the base handling always
    /// takes place.
    /// </summary>
    protected override void OnSubChanged(object sender, EventArgs e, object data)
    {
      base.OnSubChanged(sender, e, data);

      UnitData unitData = this.UnitData;

      // While branches are being regenerated, events from sub-objects are ignored. This avoids
      // recomputing against a half-built structure.
      if (unitData.RegeneratingBranches)
      {
        return;
      }

      String paramName = LorsaRa.Common.Events.Helper.PropertyName(e);

      if (sender is IConnection)
      {
        // A change of pressure state in any connection invalidates the cached regulated,
        // unregulated and passive curves for every context.
        if (paramName.Contains("PressureState"))
        {

          // The caches are cleared for all contexts, whichever context the event came from. They
          // are rebuilt on the next request.
          _regulatedPressureCharacteristics.Clear();
          _pressureCharacteristics.Clear();
          _pressureCharacteristicsOfPassiveComponents.Clear();
          OnPropertyChanged("WinterRegulatedPressureCharacteristic");
          OnPropertyChanged("SummerRegulatedPressureCharacteristic");
        }
      }
      else if (sender == InputPort)
      {
        // Only changes to the current context's flow are forwarded. Other contexts raise their own
        // notifications.
        if (paramName == unitData.CurrentContextFlow) //jen tam, kde jsem jeste neco menil, ostatni kde by se zmenil tlak odpovidaji samy
        {
          NotifyInputPortValuesChange();
        }
      }
      else if (sender == OutputPort && paramName == "DP." + unitData.CurrentContextFlow)
      {
        // The output port reports changes of its dynamic properties with a DP. prefix. Only a
        // change to the current context's flow on that port refreshes the output values.
        NotifyOutpuPortValuesChange();
      }
    }

    

    /// <summary>
    /// This method is responsible for execution of logic which connect with change.
    /// The logic which only observe state change or values change must be placed in different hadlers (overrides).
    /// </summary>
    /// <param name="propertyName">The name of the changed property.</param>
    /// <param name="newValue">The new value (is not checked if has meaning).</param>
    /// <param name="oldValue">The old value (is not checked if has meaning).</param>
    protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
    {
      // The base handler runs first and is not affected by the regeneration guard that follows.
      base.DoOnPropertyChanged(propertyName, newValue, oldValue);
      UnitData unitData = UnitData;
      if (unitData.RegeneratingBranches)
      {
        return;
      }
      // The two flags gather the work for one change, so the operating point is recomputed once
      // and flow distribution is queued once, after the contexts are synchronised.
      bool recomputeOperatingPoint = false;
      bool distributeNoise = false;

      // Names are compared as plain strings, so they must match the strings the setters pass to
      // OnPropertyChanged.
      if (propertyName == "RequestedVolumeFlow")
      {
        recomputeOperatingPoint = true;
        // With synchronised flows, the value is pushed to every other branch. Their setters return
        // early on equal values, which stops the recursion.
        if (unitData.SynchronizeBranchFlows)
        {
          double value = (double)newValue;
          foreach (Branch branch in unitData.Branches)
          {
            if (branch == this)
            {
              continue;
            }
            branch.RequestedVolumeFlow = value;
          }
        }
        // Each other branch's setter raises its own change, so that branch synchronises its own
        // contexts and recomputes its own operating point. When a change comes back to this
        // branch, the setter returns early because the value is equal.
        SynchronizeContexts();
      }
      else if (propertyName == "ExternPressureLoss")
      {
        recomputeOperatingPoint = true;
        if (unitData.SynchronizeBranchFlows)
        {
          double value = (double)newValue;
          foreach (Branch branch in unitData.Branches)
          {
            if (branch == this)
            {
              continue;
            }
            branch.ExternPressureLoss = value;
          }
        }
        SynchronizeContexts();
      }
      else if (propertyName == "RequestedOutputTemperature")
      {
        distributeNoise = true;
        SynchronizeContexts();
      }
      else if (propertyName == "VolumeFlow")
      {
        // A change of the achieved flow only refreshes dependent displays and the fan input power.
        // It sets neither flag, so no operating-point recomputation or flow distribution follows.
        OnPropertyChanged("InputFlowSpeed");
        OnPropertyChanged("HeatRecoveryEfficiency");

        // Input power is updated here only for fans whose curve is not the FANselect
        // characteristic.
        if (!(_fanPressureCharacteristic is AlvoNor.Products.FANselect.PressureCharacteristic))
        {
          UpdateFanInputPower(unitData.CurrentContext);
        }
      }
      else if (propertyName == "InputTemperature" ||
        propertyName == "InputRelativeHumidity")
      {
        distributeNoise = true;
        SynchronizeContexts();
      }

      if (recomputeOperatingPoint)
      {
        // The recomputation runs for the current context only. Operating points in other contexts
        // are not recomputed here.
        this.RecomputeOperatingPoint(unitData.CurrentContext);
      }

      if (recomputeOperatingPoint ||
        distributeNoise)
      {
        // Flow distribution is queued rather than run at once, and custom computation data is
        // cleared because it depends on these inputs.
        unitData.EnqueDistributeFlow();
        unitData.ClearCustomComputationUnitData();
      }
    }

    /// <summary>
    /// Fills the fan's immediate input power for one context from the power curve of the original
    /// fan graph. The flow goes from m³/s to m³/h, then to a page X position through the fan X
    /// axis, then to a page power position through the spline, and finally back to a power value
    /// through the inverse of the power axis.
    /// </summary>
    private void UpdateFanInputPower(String contextId)
    {
      IFunction1<Double, Double> interpolation = this.FanInputPowerSplineInterpolation;
      if (interpolation == null)
      {
        return;
      }
      // This step assumes the original fan characteristic is a graph characteristic. The
      // interpolation is only non-null when it is a VolumeFlowDependantGraphCharacteristic, so the
      // early return above covers that case.
      IGraphCharacteristic pressureCharacteristic = OriginalFanPressureCharacteristic as IGraphCharacteristic;
      // The fan graph X axis works in m³/h, so the m³/s value is multiplied by 3600 before being
      // mapped to the normalised page coordinate.
      Double volumeFlow = Helper.GetVolumeFlow(InputPort, contextId) * 3600.0;
      Double flowInPages = pressureCharacteristic.XAxis.Function.Evaluate(volumeFlow);
      Double inputPowerInPA = interpolation.Evaluate(flowInPages);
      Axis axis;
      // When the fan page has no power axis, nothing is stored.
      if (pressureCharacteristic.Page.SingleItem.YAxes.TryGetValue(LorsaRa.Physics.Flows.Characteristics.Helper.PowerAxisKey, out axis))
      {
        Double value = axis.GetInverseValue(inputPowerInPA);
        Double nwValue = value;
        // Zero or negative power read from the curve is not stored, so the previous immediate
        // input power stays in place.
        if (value > 0.0)
        {
          if (this.HasFanRegulator)
          {
            // With a regulator, the power read from the nominal curve is scaled down by the cube
            // of the speed ratio, following the fan affinity law. For example, nominal 3000 rpm
            // against immediate 1500 rpm divides the power by 8. Immediate revolutions of zero
            // would make the ratio infinite and the stored power zero.
            nwValue = value / Math.Pow((this.Fan.Revolutions() / this.Fan.ImmediateRevolutions(contextId)), 3.0);
          }
          Fan.SetImmediateInputPower(contextId, nwValue);
        }
      }
    }

    /// <summary>
    /// Builds the summed branch curve for one context. In the unregulated curve, active parts enter
    /// at full state 1 and passive parts at their pressure state. In the regulated curve, every
    /// part enters at its pressure state. A regulated curve is only built when the fan has a
    /// regulator, and without connections or a domain there is no curve.
    /// </summary>
    private IVolumeFlowDependantCharacteristic GetCharacteristic(bool regulated, String contextId)
    {
      if (Connections.IsNullOrEmpty() || Domain == null)
      {
        return null;
      }
      if (regulated && !this.HasFanRegulator)
      {
        return null;
      }

      IList<Tuple<ICharacteristic, double, double>> pressureCharacteristics =
        GetPressureCharacteristics(Connections, regulated, false, contextId);

      if (pressureCharacteristics == null)
      {
        return null;
      }

      // A curve is only built when at least one active component is present. Otherwise the sum
      // would describe passive losses only.
      if (pressureCharacteristics.FirstOrDefault(ch => ch.Item1.IsActive) == null)
      {
        return null;
      }

      // With a domain of 0 to 1 m³/s the step is 0.05, and the loop samples 0, 0.05 and onwards up
      // to the end bound. That gives about 21 or 22 points, depending on how the summed steps
      // round.
      List<Vector2> points = new List<Vector2>();
      double step = GetStep(Domain);
      double volumeFlowMin = Domain.FromValue;
      // + step protoze by nekdy chybel posledni vypocitany bod
      double volumeFlowMax = Domain.ToValue + step;
      for (Double volumeFlow = volumeFlowMin; volumeFlow <= volumeFlowMax; volumeFlow += step)
      {
        double pressureGradient = SumPressureGradient(pressureCharacteristics, volumeFlow);
        // Sampling stops at the first negative total pressure. The curve is closed with a
        // zero-pressure point found by linear interpolation between the last two samples. Fewer
        // than two positive samples leave no usable curve, so null is returned.
        if (pressureGradient < 0.0)
        {
          if (points.Count < 2)
          {
            return null;
          }
          points.Add(new Vector2(GetZeroGradientVolumeFlow(points), 0.0));
          break;
        }
        points.Add(new Vector2(volumeFlow, pressureGradient));
      }
      return CreateCharacteristic(points);
    }

    /// <summary>
    /// Builds the curve of the passive components alone, each at its pressure state for the
    /// context. Unlike GetCharacteristic, every sample is kept, negative sums included, and no
    /// active component is required.
    /// </summary>
    private IVolumeFlowDependantCharacteristic GetCharacteristicOfPassiveComponents(String contextId)
    {
      if (Connections.IsNullOrEmpty())
      {
        return null;
      }
      Interval<double> domain = Domain;
      if (domain == null)
      {
        return null;
      }

      IList<Tuple<ICharacteristic, double, double>> pressureCharacteristics =
        GetPressureCharacteristics(Connections, true, true, contextId);

      if (pressureCharacteristics == null)
      {
        return null;
      }
      List<Vector2> points = new List<Vector2>();
      double step = GetStep(domain);
      double volumeFlowMin = domain.FromValue;
      // + step protoze by nekdy chybel posledni vypocitany bod
      double volumeFlowMax = domain.ToValue + step;
      for (double volumeFlow = volumeFlowMin; volumeFlow <= volumeFlowMax; volumeFlow += step)
      {
        double pressure = SumPressureGradient(pressureCharacteristics, volumeFlow);
        points.Add(new Vector2(volumeFlow, pressure));
      }
      return CreateCharacteristic(points);
    }

    /// <summary>
    /// Creates characteristic of fan WITHOUT ITS TUNING ELEMENTS.
    /// </summary>
    private IVolumeFlowDependantCharacteristic GetFanPressureCharacteristic()
    {
      // Only the original fan curve at state 1 is sampled, with no other connection and no
      // context. The result is therefore the same for every context and is built once, in the
      // constructor.
      IVolumeFlowDependantCharacteristic fanPressureCharacteristic = OriginalFanPressureCharacteristic;
      if (fanPressureCharacteristic == null)
      {
        return null;
      }

      List<Vector2> points = new List<Vector2>();
      Interval<double> domain = Domain;
      // This assumes Domain is non-null. GetFanPressureCharacteristic runs from the constructor
      // using the domain argument.
      double step = GetStep(domain);
      double volumeFlowMin = domain.FromValue;
      // + step protoze by nekdy chybel posledni vypocitany bod
      double volumeFlowMax = domain.ToValue + step;
      for (double volumeFlow = volumeFlowMin; volumeFlow <= volumeFlowMax; volumeFlow += step)
      {
        double pressureGradient = fanPressureCharacteristic.VolumeFlowToPressureGradient(_stateOn, volumeFlow);
        if (pressureGradient < 0.0)
        {
          if (points.Count < 2)
          {
            return null;
          }
          points.Add(new Vector2(GetZeroGradientVolumeFlow(points), 0.0));
          break;
        }
        points.Add(new Vector2(volumeFlow, pressureGradient));
      }

      return CreateCharacteristic(points);

    }

    /// <summary>
    /// Wraps sampled points given in m³/s and Pa into a one-page graph characteristic. The X axis
    /// maps the domain, converted to the graph's X unit, linearly onto 0..1. The Y axis does the
    /// same for Range when it is set. For example, if the X unit is m³/h and the domain is 0 to 0.5
    /// m³/s, a point at 0.25 m³/s becomes 900 m³/h and then 0.5 on the axis.
    /// </summary>
    private IVolumeFlowDependantCharacteristic CreateCharacteristic(IList<Vector2> points)
    {
      VolumeFlowDependantGraphCharacteristic res = VolumeFlowDependantGraphCharacteristic.CreateInitialized();
      res.Page = res.CreatePage(1, 1, 0, 0);

      // Domain is assumed to be non-null here. The callers that sample it pass the same Domain.
      IIntervalWritable<double> xRange = Domain.Clone();
      xRange.ToValue = xRange.ToValue.Convert(SI.Derived.CubicMeterPerSecond, res.XAxisQuality);
      xRange.FromValue = xRange.FromValue.Convert(SI.Derived.CubicMeterPerSecond, res.XAxisQuality);

      // The power axis is looked up on the original fan curve directly, or on the graph part of a
      // compound fan curve. The derived curve then carries the same power axis under the same key.
      GraphCharacteristic originalFanCharacteristic = OriginalFanPressureCharacteristic as GraphCharacteristic;
      if (originalFanCharacteristic == null)
      {
        originalFanCharacteristic = (OriginalFanPressureCharacteristic as CompoundPressureCharacteristic)?.GraphCharacteristics;
      }

      // copy power charateristic and transform linear scale to non-linear scale (but operation point need linear scale!!!)
      if (originalFanCharacteristic != null &&
          originalFanCharacteristic.Page.SingleItem.YAxes.ContainsKey(LorsaRa.Physics.Flows.Characteristics.Helper.PowerAxisKey))
      {
        res.Page.SingleItem.YAxes[LorsaRa.Physics.Flows.Characteristics.Helper.PowerAxisKey] = originalFanCharacteristic.Page.SingleItem.YAxes[LorsaRa.Physics.Flows.Characteristics.Helper.PowerAxisKey];
      }
      res.Page.SingleItem.XRange = xRange;
      res.XAxis.Range = xRange;
      res.XAxis.Function = new LinearSplineInterpolation(new Vector2(xRange.FromValue, 0), new Vector2(xRange.ToValue, 1));

      // Range is assigned without a clone, unlike the domain, so every curve built by this branch
      // uses the branch's Range object for its Y axis. With no Range, the Y axis keeps whatever
      // CreateInitialized set up.
      IIntervalWritable<double> yRange = Range;
      if (yRange != null)
      {
        res.YAxis.Range = yRange;
        res.Page.SingleItem.YRange = yRange;
        res.YAxis.Function = new LinearSplineInterpolation(new Vector2(yRange.FromValue, 0), new Vector2(yRange.ToValue, 1));
      }

      // The points are converted in place from m³/s and Pa to the graph units, then mapped into
      // the normalised 0..1 axis space that the spline is stored in.
      for (Int32 i = points.Count - 1; i >= 0; i--)
      {
        Vector2 vector = points[i];
        vector.X1 = vector.X1.Convert(SI.Derived.CubicMeterPerSecond, res.XAxisQuality);
        vector.X2 = vector.X2.Convert(SI.Derived.PascalDifference, res.YAxisQuality);

        vector.X1 = res.XAxis.GetValue(vector.X1);
        vector.X2 = res.YAxis.GetValue(vector.X2);
        points[i] = vector;
      }

      LinearSplineInterpolation spline = new LinearSplineInterpolation(points);
      // Extrapolation is disabled, so evaluating the curve outside the sampled flows fails rather
      // than extending it.
      spline.AllowExtrapolation = false;
      res.SplineSetInterpolation.Items.Add(new SplineSetItem(spline, 1, null));

      res.SplineSetInterpolation.AllowSplineExtrapolation = false;
      res.SplineSetInterpolation.AllowSplineSetExtrapolation = false;
      return res;
    }

    /// <summary>
    /// Returns the fan's power curve as a single spline in page coordinates, taken from the Power
    /// spline set at state 1. Any other kind of fan curve, or a graph with no Power spline set,
    /// gives null, and UpdateFanInputPower then does nothing.
    /// </summary>
    private IFunction1<double, double> GetFanInputPowerSplineInterpolation()
    {

      LorsaRa.Physics.Flows.Characteristics.Pressure.VolumeFlowDependantGraphCharacteristic pressureCharacteristic = OriginalFanPressureCharacteristic as LorsaRa.Physics.Flows.Characteristics.Pressure.VolumeFlowDependantGraphCharacteristic;
      if (pressureCharacteristic == null)
      {
        return null;
      }

      LorsaRa.Math.Functions.Interpolations.SplineSetInterpolation splineSetInterpolation = null;

      if (pressureCharacteristic.Page.SingleItem.SplineSets.TryGetValue("Power", out splineSetInterpolation))
      {
        return splineSetInterpolation.Evaluate(_stateOn).Spline;
      }
      return null;
    }

    private Double GetZeroGradientVolumeFlow(IList<Vector2> points)
    {
      Vector2 lastPoint = points.Last();
      Vector2 before = points[points.Count - 2];
      Vector2 direction = lastPoint - before;
      // The last two points are linearly extrapolated to zero pressure. For example, (0.4, 100)
      // and (0.5, 20) give t = -100/-80 = 1.25 and a flow of 0.4 + 0.1·1.25 = 0.525. Equal
      // pressures at both points would divide by zero.
      double t = (0.0 - before.X2) / direction.X2;
      return before.X1 + direction.X1 * t;
    }

    #endregion

    /// <summary>
    /// The same flag goes to every RegisterSubChange call. Only connections with a pressure
    /// characteristic are watched, so pressure-state changes on other connections never clear the
    /// curve caches.
    /// </summary>
    public void RegisterConnectionsChange(Boolean register)
    {
      foreach (IConnection connection in this.Connections)
      {
        if (LorsaRa.Physics.Flows.Connections.Helper.GetCharacteristic<ICharacteristic>(connection) != null)
        {
          //pretechi na zmenu u vsech paktererakteristik
          RegisterSubChange(register, connection, "Connection");
        }
      }
      RegisterSubChange(register, this.InputPort, "InputPort");
      RegisterSubChange(register, this.OutputPort, "OutputPort");
    }

    #region Private interface

    #region Data

    private Interval<double> _domain;
    private Interval<double> _range;
    private bool _outputFlowIsValid = false;
    private Product[] _components;
    private Product[] _allComponents;
    private string _flowConnectionTag;
    private IConnectionPort _inputPort;
    private IConnectionPort _outputPort;
    private UnitData _unitData;
    private IConnection[] _connections;
    private Dictionary<string, IVolumeFlowDependantCharacteristic> _regulatedPressureCharacteristics;
    private Dictionary<string, IVolumeFlowDependantCharacteristic> _pressureCharacteristics;
    private Dictionary<string, IVolumeFlowDependantCharacteristic> _pressureCharacteristicsOfPassiveComponents;
    private IVolumeFlowDependantCharacteristic _fanPressureCharacteristic;
    private IVolumeFlowDependantCharacteristic _originalFanPressureCharacteristic;
    private IFunction1<double, double> _fanInputPowerSplineInterpolation;
    private AlvoNor.Products.IFanRegulator _fanRegulatorSpecification;
    private bool? _hasFanRegulator;
    private IList<HeaterData> _heatersData;
    private IList<DirectEvaporatorData> _directEvaporatorsData;
    private IEnumerable<HeaterData> HeatersData
    {
      get
      {
        // Heaters are collected once from the electric heater processors on the connections, in
        // connection order. That order matters for the force-off chain in
        // RecomputeHeaterRegulatorState.
        if (_heatersData == null)
        {
          _heatersData = new List<HeaterData>();
          foreach (IConnection connection in Connections)
          {
            LorsaRa.Physics.Flows.Characteristics.Heating.Electric.Processor heaterProcessor = LorsaRa.Physics.Flows.Connections.Helper.Processor<LorsaRa.Physics.Flows.Characteristics.Heating.Electric.Processor>(connection);
            if (heaterProcessor != null)
            {
              Product heater = (connection.Owner as LorsaRa.Products.Specifications.Specification).Owner;
              Product regulator = (heater.Specification as LorsaRa.Products.HVAC.Components.Heater.Electric.Specification).Regulator;
              _heatersData.Add(new HeaterData(this, heater, heaterProcessor.Characteristic, regulator));
            }
          }
        }
        return _heatersData;
      }
    }

    private IEnumerable<DirectEvaporatorData> DirectEvaporatorsData
    {
      get
      {
        // This list is collected once, like HeatersData, from the direct evaporation processors on
        // the connections, in connection order. That order decides which evaporators a force-off
        // reaches.
        if (_directEvaporatorsData == null)
        {
          _directEvaporatorsData = new List<DirectEvaporatorData>();
          foreach (IConnection connection in Connections)
          {
            LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.Processor processor = LorsaRa.Physics.Flows.Connections.Helper.Processor<LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.Processor>(connection);
            if (processor != null)
            {
              Product directEvaporator = (connection.Owner as LorsaRa.Products.Specifications.Specification).Owner;
              Product regulator = (directEvaporator.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification).Regulator;
              _directEvaporatorsData.Add(new DirectEvaporatorData(this, directEvaporator, processor.Characteristic, regulator));
            }
          }
        }
        return _directEvaporatorsData;
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Fans are looked up in AllComponents, while HVACUnit and the heater properties search
    /// Components. Fan is the first match, or null when there is none.
    /// </summary>
    public IEnumerable<Product> Fans
    {
      get
      {
        return AllComponents.Where(component => component.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification);
      }
    }

    public Product Fan
    {
      get
      {
        return Fans.FirstOrDefault();
      }
    }

    public LorsaRa.Products.HVAC.Components.Fan.Specification FanSpecification
    {
      get
      {
        Product fan = this.Fan;
        if (fan == null)
        {
          return null;
        }
        return fan.Specification as LorsaRa.Products.HVAC.Components.Fan.Specification;
      }
    }

    /// <summary>
    /// Reading this builds and caches the passive curve for the current context if it is not cached
    /// yet. It is true whenever such a curve could be built.
    /// </summary>
    public Boolean ContainsPassiveComponents
    {
      get
      {
        return GetPressureCharacteristicOfPassiveComponents(UnitData.CurrentContext) != null;
      }
    }

    public bool HasFanRegulator
    {
      get
      {
        // The flag is computed once and cached. A later change of fan or regulator sets the unit
        // anew, which builds new branches.
        if (!_hasFanRegulator.HasValue)
        {
          _hasFanRegulator = false;
          LorsaRa.Products.HVAC.Components.Fan.Specification fanSpec = this.FanSpecification;
          if (fanSpec != null)
          {
            Product fanRegulator = fanSpec.Regulator;
            if (fanRegulator != null)
            {
              _hasFanRegulator = fanRegulator.Specification is AlvoNor.Products.IFanRegulator;
            }
          }
        }
        return _hasFanRegulator.Value;
      }
    }

    public Interval<Double> Domain
    {
      get
      {
        return _domain;
      }
    }

    public Interval<Double> Range
    {
      get
      {
        return _range;
      }
    }

    public IEnumerable<IProperty> ReportFlowProperties
    {
      get
      {
        // For inlet units, each winter value is preceded by an empty cell so the columns line up
        // with the summer/winter layout. The outlet branch relabels its flow speed as outlet
        // output speed.
        if (UnitData.HVACUnitIsInletUnit)
        {
          yield return new EmptyProperty(WinterRequestedVolumeFlowProperty.Metadata);
          yield return WinterRequestedVolumeFlowProperty;
          
          yield return new EmptyProperty(ReportWinterExternPressureLossProperty.Metadata);
          yield return ReportWinterExternPressureLossProperty;

          yield return new EmptyProperty(ReportWinterInputTemperatureProperty.Metadata);
          yield return ReportWinterInputTemperatureProperty;
          yield return new EmptyProperty(ReportWinterOutputTemperatureProperty.Metadata);
          yield return ReportWinterOutputTemperatureProperty;

          yield return new EmptyProperty(ReportWinterInputRelativeHumidityProperty.Metadata);
          yield return ReportWinterInputRelativeHumidityProperty;
          yield return new EmptyProperty(ReportWinterOutputRelativeHumidityProperty.Metadata);
          yield return ReportWinterOutputRelativeHumidityProperty;

          // The comparison with the unit's air outlet branch is by reference. That branch gets a
          // relabelled clone of the winter flow speed, and every other branch gets the shared
          // descriptor.
          if (this == UnitData.AirOutletBranch)
          {
            yield return new EmptyProperty(ReportWinterFlowSpeedProperty.Metadata);
            IProperty p = LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(
              ReportWinterFlowSpeedProperty);
            Metadata.Name.SetValue(
              p.Metadata, 
              new LorsaRa.Common.Collections.ResourceValue<String>("OutletOutputFlowSpeed"));
            yield return p;
          }
          else
          {
            yield return new EmptyProperty(ReportWinterFlowSpeedProperty.Metadata);
            yield return ReportWinterFlowSpeedProperty;
          }
        }
        else
        {
          // Outside inlet units the rows come as summer and winter pairs, with no placeholders.
          // Each enumeration makes new clones for the outlet branch's relabelled flow speeds.
          yield return SummerRequestedVolumeFlowProperty;
          yield return WinterRequestedVolumeFlowProperty;

          yield return ReportSummerExternPressureLossProperty;
          yield return ReportWinterExternPressureLossProperty;

          yield return ReportSummerInputTemperatureProperty;
          yield return ReportWinterInputTemperatureProperty;
          yield return ReportSummerOutputTemperatureProperty;
          yield return ReportWinterOutputTemperatureProperty;

          yield return ReportSummerInputRelativeHumidityProperty;
          yield return ReportWinterInputRelativeHumidityProperty;
          yield return ReportSummerOutputRelativeHumidityProperty;
          yield return ReportWinterOutputRelativeHumidityProperty;

          if (this == UnitData.AirOutletBranch)
          {
            IProperty p = LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(ReportSummerFlowSpeedProperty);
            Metadata.Name.SetValue(
              p.Metadata,
              new LorsaRa.Common.Collections.ResourceValue<String>("OutletOutputFlowSpeed"));
            yield return p;

            p = LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(ReportWinterFlowSpeedProperty);
            Metadata.Name.SetValue(
              p.Metadata,
              new LorsaRa.Common.Collections.ResourceValue<String>("OutletOutputFlowSpeed"));
            yield return p;
          }
          else
          {
            yield return ReportSummerFlowSpeedProperty;
            yield return ReportWinterFlowSpeedProperty;
          }

        }
      }
    }

    /// <summary>
    /// Both members read the stored request of a fixed context, whichever context is current.
    /// </summary>
    public Double SummerRequestedVolumeFlow
    {
      get
      {
        return this.GetRequestedVolumeFlow(Contexts.SummerContextId);
      }
    }

    public Double WinterRequestedVolumeFlow
    {
      get
      {
        return this.GetRequestedVolumeFlow(Contexts.WinterContextId);
      }
    }

    /// <summary>
    /// These report members return formatted objects from Helper rather than numbers, which is why
    /// their type is object.
    /// </summary>
    public object ReportSummerExternPressureLoss
    {
      get
      {
        return
          Helper.FormatPressure(
            GetExterPressureloss(Contexts.SummerContextId));
      }
    }

    public object ReportWinterExternPressureLoss
    {
      get
      {
        return
          Helper.FormatPressure(
            GetExterPressureloss(Contexts.WinterContextId));
      }
    }

    /// <summary>
    /// Both season flow-speed reports read the output port.
    /// </summary>
    public object ReportSummerFlowSpeed
    {
      get
      {
        return Helper.FormatFlowSpeed(
          Helper.GetFlowSpeed(OutputPort, Contexts.SummerContextId));
      }
    }

    public object ReportWinterFlowSpeed
    {
      get
      {
        return Helper.FormatFlowSpeed(
          Helper.GetFlowSpeed(OutputPort, Contexts.WinterContextId));
      }
    }
    

    public object ReportSummerInputTemperature
    {
      get
      {
        return Helper.FormatTemperature(
          Helper.GetTemperature(InputPort, Contexts.SummerContextId));
      }
    }

    public object ReportWinterInputTemperature
    {
      get
      {
        return Helper.FormatTemperature(
          Helper.GetTemperature(InputPort, Contexts.WinterContextId));
      }
    }

    public object ReportSummerOutputTemperature
    {
      get
      {
        return Helper.FormatTemperature(
          Helper.GetTemperature(OutputPort, Contexts.SummerContextId));
      }
    }

    public object ReportWinterOutputTemperature
    {
      get
      {
        return Helper.FormatTemperature(
          Helper.GetTemperature(OutputPort, Contexts.WinterContextId));
      }
    }

    public object ReportSummerInputRelativeHumidity
    {
      get
      {
        return Helper.FormatRelativeHumidity(
          Helper.GetRelativeHumidity(InputPort, Contexts.SummerContextId));
      }
    }

    public object ReportWinterInputRelativeHumidity
    {
      get
      {
        return Helper.FormatRelativeHumidity(
          Helper.GetRelativeHumidity(InputPort, Contexts.WinterContextId));
      }
    }

    public object ReportSummerOutputRelativeHumidity
    {
      get
      {
        return Helper.FormatRelativeHumidity(
          Helper.GetRelativeHumidity(OutputPort, Contexts.SummerContextId));
      }
    }

    public object ReportWinterOutputRelativeHumidity
    {
      get
      {
        return Helper.FormatRelativeHumidity(
          Helper.GetRelativeHumidity(OutputPort, Contexts.WinterContextId));
      }
    }

    /// <summary>
    /// The season noise and flow values read the ports for fixed contexts. They show whatever the
    /// last computation left in those contexts.
    /// </summary>
    public INoise SummerInputNoise
    {
      get
      {
        return Helper.GetNoise(InputPort, Contexts.SummerContextId);
      }
    }

    public INoise WinterInputNoise
    {
      get
      {
        return Helper.GetNoise(InputPort, Contexts.WinterContextId);
      }
    }

    public INoise SummerOutputNoise
    {
      get
      {
        return Helper.GetNoise(OutputPort, Contexts.SummerContextId);
      }
    }

    public INoise WinterOutputNoise
    {
      get
      {
        return Helper.GetNoise(OutputPort, Contexts.WinterContextId);
      }
    }

    public Double SummerVolumeFlow
    {
      get
      {
        return Helper.GetVolumeFlow(InputPort, Contexts.SummerContextId);
      }
    }

    public Double WinterVolumeFlow
    {
      get
      {
        return Helper.GetVolumeFlow(InputPort, Contexts.WinterContextId);
      }
    }

    /// <summary>
    /// Returns the first component in Components with an HVAC unit specification, or null.
    /// </summary>
    public Product HVACUnit
    {
      get
      {
        return Components.FirstOrDefault(p => p.Specification is LorsaRa.Products.HVAC.Units.Specification);
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// On a cache miss, GetCharacteristic builds the unregulated curve. The result, null included,
    /// is kept for the context until the caches are cleared.
    /// </summary>
    public IVolumeFlowDependantCharacteristic GetPressureCharacteristic(String contextId)
    {
      IVolumeFlowDependantCharacteristic characteristic;
      if (!_pressureCharacteristics.TryGetValue(contextId, out characteristic))
      {
        characteristic = GetCharacteristic(false, contextId);
        _pressureCharacteristics[contextId] = characteristic;
      }
      return characteristic;
    }

    /// <summary>
    /// Uses the same caching for the regulated curve. That curve is null for a branch whose fan has
    /// no regulator.
    /// </summary>
    public IVolumeFlowDependantCharacteristic GetRegulatedPressureCharacteristic(String contextId)
    {
      IVolumeFlowDependantCharacteristic characteristic;
      if (!_regulatedPressureCharacteristics.TryGetValue(contextId, out characteristic))
      {
        characteristic = GetCharacteristic(true, contextId);
        _regulatedPressureCharacteristics[contextId] = characteristic;
      }
      return characteristic;
    }

    public IVolumeFlowDependantCharacteristic GetPressureCharacteristicOfPassiveComponents(String contextId)
    {
      IVolumeFlowDependantCharacteristic characteristic;
      if (!_pressureCharacteristicsOfPassiveComponents.TryGetValue(contextId, out characteristic))
      {
        characteristic = GetCharacteristicOfPassiveComponents(contextId);
        _pressureCharacteristicsOfPassiveComponents[contextId] = characteristic;
      }
      return characteristic;
    }

    /// <summary>
    /// Writes only the stored request for the given context. No change event, context
    /// synchronisation or operating-point recomputation follows.
    /// </summary>
    public void SetRequestedVolumeFlow(String context, Double requestedVolumeFlow)
    {
      UnitData.GetBranchData(context, FlowConnectionTag).RequestedVolumeFlow = requestedVolumeFlow;
    }

    public void RecomputeOperatingPoint(String contextId)
    {
      if (UnitData.SkipOperationPointChange)
      {
        return;
      }
      // -1 acts as a sentinel for "no flow computed". Only a result of 0 or more is written to the
      // input flow.
      double volumeFlow = -1;
      // With a regulator, the regulator state is computed first. The regulated curve depends on
      // that state, and the operating point and revolutions are derived from the curve afterwards.
      if (this.HasFanRegulator)
      {
        // The request and the loss are read for contextId, not for the current context, so
        // recomputing another context uses that context's stored values.
        double requestedVolumeFlow = GetRequestedVolumeFlow(contextId);
        double externalPressureLoss = GetExterPressureloss(contextId);

        ComputeFanRegulatorState(requestedVolumeFlow, externalPressureLoss, contextId);
        volumeFlow = ComputeRegulatedVolumeFlow(contextId);
        RecomputeImmediateRevolutions(contextId, volumeFlow);
      }
      else if (Fan != null)
      {
        // Without a regulator the regulated curve is null, so ComputeRegulatedVolumeFlow falls
        // back to the unregulated curve. The fan keeps its nominal revolutions.
        volumeFlow = ComputeRegulatedVolumeFlow(contextId);
        double revolutions = Fan.Revolutions();
        Fan.SetImmediateRevolutions(contextId, revolutions);
      }
      else
      {
        // A branch with no fan simply takes the requested flow.
        volumeFlow = GetRequestedVolumeFlow(contextId);
      }

      if (volumeFlow >= 0.0)
      {
        SetVolumeFlow(volumeFlow, contextId);
      }
    }

    private void RecomputeImmediateRevolutions(String contextId, double volumeFlow)
    {
      // The special fan curve type is left alone here, as it is in the VolumeFlow handler. This
      // method is only reached when HasFanRegulator is true, which the regulator lookup below
      // relies on.
      if (OriginalFanPressureCharacteristic == null ||
        OriginalFanPressureCharacteristic is AlvoNor.Products.FANselect.PressureCharacteristic)
      {
        return;
      }

      double externPressureLoss = 0;

      // The passive components' loss at the operating flow is added to the nominal fan pressure
      // near shut-off. The sum is the pressure the fan has to provide.
      IVolumeFlowDependantCharacteristic passiveComponents = GetPressureCharacteristicOfPassiveComponents(contextId);

      if (passiveComponents != null)
      {
        externPressureLoss = passiveComponents.VolumeFlowToPressureGradient(_stateOn, volumeFlow);
      }
      double revolutions = Fan.Revolutions();
      // A regulator state of exactly 1.0 means no throttling, so the nominal revolutions apply
      // directly.
      if ((Fan.Specification as LorsaRa.Products.HVAC.Components.Fan.Specification).Regulator.Specification.State(contextId) == _stateOn)

      {
        Fan.SetImmediateRevolutions(contextId, revolutions);
      }
      else
      {

        // The curves are compared at a fixed near-zero flow of 5 m³/h, given in m³/s, so that the
        // requested and achieved pressures are read at the same point close to shut-off.
        double requestedVolumeFlow = 5.0 / 3600.0;
        double requestedPressureLoss = OriginalFanPressureCharacteristic.VolumeFlowToPressureGradient(_stateOn, requestedVolumeFlow) + externPressureLoss;

        double alreadyAchievedPressureLoss = 0;
        IVolumeFlowDependantCharacteristic regulatedChar = this.GetRegulatedPressureCharacteristic(contextId);
        if (regulatedChar != null)
        {
          alreadyAchievedPressureLoss = regulatedChar.VolumeFlowToPressureGradient(_stateOn, requestedVolumeFlow);
        }

        // Fan similarity: pressure scales with the square of the revolutions, so n' =
        // n·sqrt(p_achieved / p_requested). For example, n = 3000, p_achieved = 200 and
        // p_requested = 800 give n' = 1500. When the regulated curve already gives more pressure
        // than is needed, the nominal revolutions are kept instead of scaling up.
        double immediateFanPressure =
          alreadyAchievedPressureLoss > requestedPressureLoss ?
          revolutions :
          Math.Sqrt((revolutions * revolutions) * alreadyAchievedPressureLoss / requestedPressureLoss);

        Fan.SetImmediateRevolutions(contextId, immediateFanPressure);
      }

      // Input power is updated only after the immediate revolutions are set, because it scales by
      // the ratio of nominal to immediate revolutions.
      UpdateFanInputPower(contextId);
    }

    /// <summary>
    /// Walks the heaters in connection order for one context and returns whether any regulator
    /// state changed. ComputeState returns whether later heaters are to be forced off, and hands
    /// the new state back through state2, which is only compared here. Heaters without a regulator,
    /// or with a regulator of another kind, are skipped.
    /// </summary>
    public Boolean RecomputeHeaterRegulatorState(String contextId)
    {
      bool state = false;
      bool forceRegulatorOff = false;

      foreach (HeaterData heaterData in HeatersData)
      {
        Product regulator = heaterData.Regulator;
        if (regulator != null)
        {
          if (forceRegulatorOff)
          {
            // Once one regulator asked to force the rest off, every later heater regulator is
            // switched off. The result records whether it was on before.
            state |= regulator.State(contextId) != 0;
            regulator.SetState(contextId, 0.0);
            continue;
          }
          IElectricHeaterRegulator heaterRegulator = heaterData.Regulator.Specification as IElectricHeaterRegulator;
          if (heaterRegulator != null)
          {
            // A heater with no flow at its input for this context is skipped without any change.
            LorsaRa.Physics.Flows.Flow flow = heaterData.InputPort.GetFlow(contextId);
            if (flow != null)
            {
              Double oldValue = regulator.State(contextId);
              double state2 = 0.0;
              forceRegulatorOff = heaterRegulator.ComputeState(flow, RequestedOutputTemperature, heaterData.Characteristic as LorsaRa.Physics.Flows.Characteristics.Heating.Electric.ICharacteristic, contextId, out state2);
              // The result is true when any regulator state moved by more than 1e-6. Callers can
              // use this to decide whether another pass is needed.
              state |= !DoubleHelper.Equal(oldValue, state2, 1E-6);
              continue;
            }
          }
        }
      }
      return state;
    }

    /// <summary>
    /// Follows the same pattern as the heater method, but season rules come first. A non-reversible
    /// evaporator is switched off outside the two summer contexts. In either summer context, every
    /// regulated evaporator is set to -1, which the code comment calls full power. Only outside
    /// summer does ComputeState decide the state.
    /// </summary>
    public Boolean RecomputeDirectEvaporatorRegulatorState(String context)
    {
      // The context without recuperation and direct evaporation never regulates evaporators.
      if (context == Contexts.WinterWithoutRecuperationAndDirectEvaporationId)
      {
        return false;
      }

      bool state = false;
      bool forceRegulatorOff = false;

      bool isSummerContext = ((context == Contexts.SummerContextId) || (context == Contexts.SummerWithoutRecuperationContextId));

      foreach (DirectEvaporatorData directData in DirectEvaporatorsData)
      {
        Product regulator = directData.Regulator;
        if (regulator != null)
        {
          // not regulated in other modes => turn off
          if (!(directData.DirectEvaporator.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification).IsReversible &&
            !isSummerContext)
          {
            // The result records whether the regulator was on before it was switched off.
            state |= regulator.State(context) != 0.0;
            regulator.SetState(context, 0.0);
            continue;
          }
          if (forceRegulatorOff)
          {
            state |= regulator.State(context) != 0.0;
            regulator.SetState(context, 0.0);
            continue;
          }
          IDirectEvaporatorRegulator directEvaporatorRegulator = directData.Regulator.Specification as IDirectEvaporatorRegulator;
          if (directEvaporatorRegulator != null)
          {
            // always full power
            if (isSummerContext)
            {
              // The change test compares with -1, so a regulator already at -1 reports no change.
              // The state is set through the regulator's Specification type.
              state |= regulator.State(context) != -1;
              (directEvaporatorRegulator as LorsaRa.Products.Regulators.Specification).SetState(context, -1);
              continue;
            }
            LorsaRa.Physics.Flows.Flow flow = directData.InputPort.GetFlow(context);
            if (flow != null)
            {
              LorsaRa.Physics.Flows.Flow liquidInputFlow = directData.LiquidInputFlow;
              if (liquidInputFlow != null)
              {
                // The stored state is read from the regulator's dynamic properties for this
                // context and passed by ref, so ComputeState can both read and update it. The
                // change test here uses a tighter tolerance of 1e-9.
                double isOnStateValue = (directEvaporatorRegulator as IHaveDynamicProperties).DP.Value<double>(LorsaRa.Physics.Flows.Helper.StateProperty.ForContext(context));
                // Any positive stored state is treated as on, that is 1, before ComputeState, so a
                // change is only reported when on/off actually flips or a non-positive value
                // changes.
                if (isOnStateValue > 0)
                {
                  isOnStateValue = 1;
                }
                Double oldValue = isOnStateValue;
                forceRegulatorOff = directEvaporatorRegulator.ComputeState(flow, liquidInputFlow, RequestedOutputTemperature, directData.Characteristic as LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.ICharacteristic, context, ref isOnStateValue);
                state |= !DoubleHelper.Equal(oldValue, isOnStateValue, 1E-9);
                continue;
              }
            }
          }
        }
      }
      return state;
    }

    public void Set(double requestedVolumeFlow, double externPressureLoss)
    {
      // While only the flow changes, the operating point is recomputed once by the
      // RequestedVolumeFlow setter. When the pressure loss also changes, that recomputation is
      // suppressed, and the flag is reset before the ExternPressureLoss setter so that its own
      // recomputation sees both new values.
      this.UnitData.SkipOperationPointChange = (ExternPressureLoss != externPressureLoss);
      RequestedVolumeFlow = requestedVolumeFlow;
      this.UnitData.SkipOperationPointChange = false;
      ExternPressureLoss = externPressureLoss;
    }

    /// <summary>
    /// A null context does nothing. Otherwise the noise is spread between the two ports for that
    /// context, both noise values are announced, and UnitData is told that the ambient noise
    /// changed.
    /// </summary>
    public void DistributeNoise(String contextId)
    {
      if (contextId == null)
      {
        return;
      }
      LorsaRa.Physics.Noises.Helper.DistributeNoiseBetweenPorts(InputPort, OutputPort, contextId);

      OnPropertyChanged("InputNoise");
      OnPropertyChanged("OutputNoise");


      this.UnitData.NotifyAmbienceNoiseChanged();
    }

    /// <summary>
    /// Writes the requested output temperature of the given context into the input flow, where it
    /// is stored as a flow value. A branch with no input flow for that context is left unchanged.
    /// </summary>
    public void SetRequestedOutputTemperatureToFlow(String contextId)
    {
      LorsaRa.Physics.Flows.Flow flow = InputPort.GetFlow(contextId);
      if (flow == null)
      {
        return;
      }
      Product hvacUnit = this.HVACUnit;
      // With an HVAC unit that has no regulator, the requested temperature is cleared from the
      // flow, so nothing regulates towards it.
      if (hvacUnit != null)
      {
        ISpecificationWithRegulator hvacUnitReg = hvacUnit.Specification as ISpecificationWithRegulator;
        if (hvacUnitReg != null && hvacUnitReg.Regulator != null)
        {
          flow.SetValue(LorsaRa.Physics.Flows.Helper.RequestedOutputTemperatureProperty, this.GetRequestedOutputTemperature(contextId));
        }
        else
        {
          flow.ClearValue(LorsaRa.Physics.Flows.Helper.RequestedOutputTemperatureProperty);
        }
      }
      else
      {
        // A branch with no HVAC unit always gets the requested temperature written.
        flow.SetValue(LorsaRa.Physics.Flows.Helper.RequestedOutputTemperatureProperty, this.GetRequestedOutputTemperature(contextId));
      }
    }

    /// <summary>
    /// These three getters read the stored branch data for any context. The current-context
    /// properties above wrap them.
    /// </summary>
    public double GetRequestedOutputTemperature(String contextId)
    {
      return UnitData.GetBranchData(contextId, FlowConnectionTag).RequestedOutputTemperature;
    }

    public double GetRequestedVolumeFlow(string contextId)
    {
      return UnitData.GetBranchData(contextId, FlowConnectionTag).RequestedVolumeFlow;
    }

    public double GetExterPressureloss(string contextId)
    {
      return UnitData.GetBranchData(contextId, FlowConnectionTag).ExternPressureLoss;
    }



    /// <summary>
    /// Subscribes the same senders as the constructor does.
    /// </summary>
    public void RegisterEventHandlers()
    {
      this.RegisterConnectionsChange(true);
    }

    /// <summary>
    /// Each tuple holds the characteristic, the state to evaluate it at, and an inlet area taken
    /// from the region of the connection input, or 0 when there is none. regulated and onlyPassive
    /// choose which components enter and at which state. The connections array must not be null.
    /// </summary>
    public static IList<Tuple<ICharacteristic, double, double>> GetPressureCharacteristics(IConnection[] connections, bool regulated, bool onlyPassive, String contextId)
    {
      ValidationHelper.ValidateNonNullArgument(connections, "connections");
      List<Tuple<ICharacteristic, double, double>> res = new List<Tuple<ICharacteristic, double, double>>();
      foreach (IConnection connection in connections)
      {
        ICharacteristic char0 = LorsaRa.Physics.Flows.Connections.Helper.GetCharacteristic<ICharacteristic>(connection);
        if (char0 != null)
        {
          bool isActive = char0.IsActive;
          // When onlyPassive is set, active components are left out entirely.
          if (!(onlyPassive && isActive))
          {
            double connectionArea = 0.0;
            LorsaRa.Math.LinearAlgebra.Geometry.IRegion area = LorsaRa.Math.Connections.Helper.Region(connection.Input);
            if (area != null)
            {
              connectionArea = area.Area;
            }
            double state = 1.0;
            // Active components (fans) use full state 1 unless the regulated curve is requested.
            // Passive components always use their own pressure state for the context.
            if (!isActive || regulated)
            {
              state = connection.PressureState(contextId);
            }
            // The area is only used by SumPressureGradient, to turn volume flow into speed for
            // flow-speed dependant characteristics.
            res.Add(new Tuple<ICharacteristic, double, double>(char0, state, connectionArea));
          }
        }
      }
      // An empty list is returned as null, so callers only need to check for null.
      if (res.Count == 0)
      {
        return null;
      }
      return res;
    }

    /// <summary>
    /// Works out a sampling domain for volume flow and a pressure range from a set of connections.
    /// The domain is the intersection of all graph curve domains and valid-flow intervals. It is
    /// then cut where the summed winter pressure turns negative after a positive value. The range
    /// starts as the fan graph's Y range, with its top replaced by the highest summed pressure
    /// rounded up.
    /// </summary>
    public static void GetDommain(IConnection[] connections, out Interval<double> domain, out Interval<double> range)
    {
      //not restricted:
      ValidationHelper.ValidateNonNullOrEmptyArgument(connections, "connections");
      // The domain starts unbounded and is only narrowed by intersecting it with each
      // characteristic domain, then with each valid-flow interval. If no connection has a graph
      // characteristic, it stays [0, double.MaxValue].
      domain = new Interval<double>(0, true, double.MaxValue, true, false); //m3s
      range = null;
      VolumeFlowDependantGraphCharacteristic fanCharacteristic = null;

      ///////////////
      // DOMAIN
      ///////////////

      // collect already estimated domain
      foreach (IConnection connection in connections)
      {
        VolumeFlowDependantGraphCharacteristic pressureCharacteristic = LorsaRa.Physics.Flows.Connections.Helper.GetCharacteristic<ICharacteristic>(connection) as VolumeFlowDependantGraphCharacteristic;
        if (pressureCharacteristic != null)
        {
          if (connection.Owner is LorsaRa.Products.HVAC.Components.Fan.Specification)
          {
            fanCharacteristic = pressureCharacteristic;
          }
          // This line assumes every graph characteristic exposes its domain as IInterval<double>.
          // If one does not, the cast yields null and the next line throws.
          IInterval<double> domainOfCharacteristic = pressureCharacteristic?.Domain as IInterval<double>;

          // Both bounds become inclusive. For example, [0, MaxValue] intersected with a curve
          // domain of [0.05, 1.2] gives [0.05, 1.2], and a second curve on [0, 0.9] narrows it to
          // [0.05, 0.9].
          domain.Set(Math.Max(domain.FromValue, domainOfCharacteristic.FromValue), true,
                     Math.Min(domain.ToValue, domainOfCharacteristic.ToValue), true);
        }
      }


      ////////
      // RANGE 
      ////////
      IInterval<double> yRange = fanCharacteristic?.YAxis?.Range;
      // Without a fan graph characteristic that has a Y range, range stays null, and the
      // valid-flow narrowing and pressure scan below are not run.
      if (yRange == null)
      {
        return;
      }
      // range is a new interval, so the later change to its top leaves the fan graph's Y range
      // untouched.
      range = new Interval<double>(yRange.FromValue, yRange.IncludingFrom, yRange.ToValue, yRange.IncludingTo, false); //Pa

      // collect already estimated domain of validVolumeFlow
      foreach (IConnection connection in connections)
      {
        // When a connection input's valid-flow interval has a volume-flow part, it narrows the
        // domain the same way as the curve domains above.
        IFlowInterval flowInterval = LorsaRa.Physics.Flows.Connections.Helper.GetValidFlow(connection.Input);
        if (flowInterval != null)
        {
          IInterval<double> volumeFlowInterval = flowInterval.Interval<double>(LorsaRa.Physics.Flows.Helper.VolumeFlowProperty);
          if (volumeFlowInterval != null)
          {
            domain.Set(Math.Max(domain.FromValue, volumeFlowInterval.FromValue), true,
                       Math.Min(domain.ToValue, volumeFlowInterval.ToValue), true);
          }
        }
      }

      // collect already estimated maximum pressure
      
      IList<Tuple<ICharacteristic, double, double>> pressureCharacteristics =
        GetPressureCharacteristics(connections, false, false, Contexts.WinterContextId);

      // Pressure states are taken from the winter context and fans enter at full state, so the
      // domain end and the range follow the unregulated winter curve. With no pressure
      // characteristic at all, range keeps the fan graph's Y range unchanged.
      if (pressureCharacteristics == null)
      {
        return;
      }

      double step = GetStep(domain);
      double volumeFlowMin = domain.FromValue;
      // + step v pripade, ze je offset 0 to by kvuli nepresnosti desetinych cisel mohl byt volume flow mensi nez minimalni
      double volumeFlowMax = domain.ToValue + step;
      // maximum tracks the highest summed pressure seen. At the end, the range's top becomes that
      // value rounded up to the next whole 100 Pa. For example, 734 Pa gives Floor(7.34 + 1) · 100
      // = 800 Pa, an exact 700 Pa also gives 800 Pa, and no positive sum gives 100 Pa.
      double maximum = 0;
      // The extra 1e-9 on the bound lets the last step through when rounding leaves the summed
      // volume flow just above domain.ToValue + step. Once the total pressure goes negative after
      // a positive maximum, the domain end is rounded up to the next whole 100 m³/h. For example,
      // 0.5 m³/s is 1800 m³/h, and Floor(18 + 1) * 100 gives 1900 m³/h, stored as about 0.528
      // m³/s.
      for (double volumeFlow = volumeFlowMin; volumeFlow <= volumeFlowMax + 0.000000001; volumeFlow += step)
      {
        double pressureGradient = SumPressureGradient(pressureCharacteristics, volumeFlow);
        // Negative sums are skipped until some positive pressure has been seen, so a
        // characteristic that starts below zero does not cut the domain down to its first sample.
        if (pressureGradient < 0)
        {
          if (maximum <= 0)
          {
            continue;
          }
          double i = volumeFlow * 3600;

          i /= 100.0;
          i = Math.Floor(i + 1) * 100;
          i /= 3600.0;

          domain.ToValue = i;
          break;
        }
        if (maximum < pressureGradient)
        {
          maximum = pressureGradient;
        }
      }

      ////////////////
      // RANGE
      ////////////////

      //... protoze to je v rozmezi ovlivnene domain
      //zaokrouhleni na nejblizsi stovku + 1
      range.ToValue = Math.Floor((maximum / 100) + 1) * 100;
    }

    static private double GetStep(IInterval<double> domain)
    {
      // The domain is sampled in 20 equal steps, so a domain of 0 to 1 m³/s gives a step of 0.05.
      // A zero-length domain gives a zero step, and the sampling loops would then never advance.
      return domain.Length() / 20;
    }

    /// <summary>
    /// Adds the losses of all characteristics at one volume flow, each evaluated at the state from
    /// its tuple. Volume-flow curves get the flow directly. Flow-speed curves get the flow divided
    /// by the area and are skipped at zero or negative flow. For example, 0.5 m³/s over 0.25 m²
    /// gives 2 m/s.
    /// </summary>
    static private double SumPressureGradient(IList<Tuple<ICharacteristic, double, double>> pressureCharacteristics, double volumeFlow)
    {
      Double pressureGradient = 0.0;
      foreach (Tuple<ICharacteristic, double, double> data in pressureCharacteristics)
      {
        double value = 0.0;
        IVolumeFlowDependantCharacteristic pressureCharacteristicForVolumeFlow = data.Item1 as IVolumeFlowDependantCharacteristic;
        if (pressureCharacteristicForVolumeFlow != null)
        {
          // A component that throws counts as zero loss instead of aborting the whole sum. NaN
          // values are skipped for the same reason.
          try
          {
            value = pressureCharacteristicForVolumeFlow.VolumeFlowToPressureGradient(data.Item2, volumeFlow);
          }
          catch (Exception)
          {
            value = 0.0;
          }
        }
        else if (volumeFlow > 0.0)
        {
          IFlowSpeedDependantCharacteristic pressureCharacteristicForFlowSpeed = data.Item1 as IFlowSpeedDependantCharacteristic;
          if (pressureCharacteristicForFlowSpeed != null)
          {
            try
            {
              value = pressureCharacteristicForFlowSpeed.FlowSpeedToPressureGradient(data.Item2, volumeFlow / data.Item3);
            }
            catch (Exception)
            {
              value = 0.0;
            }
          }
        }
        if (!double.IsNaN(value))
        {
          pressureGradient += value;
        }
      }
      return pressureGradient;
    }

    private bool ComputeFanRegulatorState(double volumeFlow, double externalPressureLoss, string contextId)
    {
      IFanRegulator regulator = this.FanRegulatorSpecification;
      if (regulator == null)
      {
        return false;
      }

      IVolumeFlowDependantCharacteristic passiveComponents = GetPressureCharacteristicOfPassiveComponents(contextId);
      if (passiveComponents != null)
      {
        // The passive components' pressure drop at the requested flow is subtracted, so the
        // regulator sees only the loss it still has to cover. This can go negative.
        externalPressureLoss -= passiveComponents.VolumeFlowToPressureGradient(Branch._stateOn, volumeFlow);
      }
      if (OriginalFanPressureCharacteristic != null)
      {
        // The regulator is given the original fan curve, not the sampled derived one. Without an
        // original fan curve the regulator is not called at all.
        regulator.ComputeState(volumeFlow, externalPressureLoss, OriginalFanPressureCharacteristic, contextId);
      }

      // The result is always false, even when the regulator recomputed its state.
      return false; // we don't change state of fan regulator
    }

    /// <summary>
    /// Finds the operating flow for one context. The curve comes from the regulated cache, or else
    /// the unregulated one, and only a graph characteristic can be used. With neither, the stored
    /// request is returned unchanged. CreateSystemFunction builds a quadratic spline from the
    /// requested point, and the spline's intersection with it inside 0..1 gives the flow.
    /// </summary>
    private double ComputeRegulatedVolumeFlow(string contextId)
    {
      VolumeFlowDependantGraphCharacteristic characteristic = GetRegulatedPressureCharacteristic(contextId) as VolumeFlowDependantGraphCharacteristic;
      if (characteristic == null)
      {
        characteristic = GetPressureCharacteristic(contextId) as VolumeFlowDependantGraphCharacteristic;
      }
      if (characteristic == null)
      {
        return this.GetRequestedVolumeFlow(contextId);
      }
      // The spline and the system curve are intersected in normalised 0..1 axis coordinates, not
      // in SI units. That is why the requested point is first mapped through the axis functions.
      SplineInterpolation splineInterpolation = characteristic.SplineSetInterpolation.Evaluate(_stateOn).Spline;
      double volumeFlow = this.GetRequestedVolumeFlow(contextId); //m3/s

      double pressureLoss = this.GetExterPressureloss(contextId); //Pa

      double x0 = characteristic.XAxis.GetValue(volumeFlow.Convert(SI.Derived.CubicMeterPerSecond, characteristic.XAxisQuality));
      // The requested flow and loss are converted to the graph's units and mapped to 0..1. This
      // gives the point (x0, y0) that is handed to CreateSystemFunction.
      double y0 = characteristic.YAxis.GetValue(pressureLoss.Convert(SI.Derived.PascalDifference, characteristic.YAxisQuality));
      // y1 is the normalised X coordinate of zero flow. It is passed as the system function's
      // third argument.
      double y1 = characteristic.XAxis.Function.Evaluate(0.0);
      QuadraticSplineInterpolation system = FlowConnectionReactor.CreateSystemFunction(x0, y0, y1);
      if (system != null)
      {
        IList<double> result = splineInterpolation.Intersect(system, _zeroToOneInterval);
        if (!result.IsNullOrEmpty())
        {
          // Only the first intersection found is used. It is mapped back through the X axis and
          // converted to m³/s.
          Double value = characteristic.XAxis.GetInverseValue(result[0]).Convert(characteristic.XAxisQuality, SI.Derived.CubicMeterPerSecond);
          // A result within 1% of the requested flow snaps to the requested value exactly. For
          // example, with a request of 1.0 m³/s, a tolerance of 0.01 turns 0.995 into 1.0, which
          // avoids repeated tiny flow updates.
          if (DoubleHelper.Equal(value, volumeFlow, (volumeFlow / 100) * _volumeFlowNearTolerancePerc))
          {
            value = volumeFlow;
          }
          return value;
        }
      }
      // -1 means no operating point was found. RecomputeOperatingPoint only applies non-negative
      // flows, so the current flow is kept.
      return -1;
    }
    #endregion
    #region Fields
    /// <summary>
    /// State 1.0 is the full state passed to every characteristic and spline set evaluated here.
    /// The near-tolerance is a percentage of the requested flow. The closed 0..1 interval bounds
    /// intersection searches in normalised axis space.
    /// </summary>
    private const double _stateOn = 1.0;
    private const double _volumeFlowNearTolerancePerc = 1.0;
    private static DoubleInterval _zeroToOneInterval = new DoubleInterval(0, true, 1, true);
    #endregion

    /// <summary>
    /// Recomputed from the current context's output flow each time the output values are refreshed.
    /// </summary>
    public void UpdateOutputFlowIsValid()
    {
      OutputIsValid = OutputFlow != null ? true : false;
    }

    /// <summary>
    /// Writes the flow only into the input port's flow object for the given context. This method
    /// raises no event itself.
    /// </summary>
    private void SetVolumeFlow(double value, string context)
    {
      LorsaRa.Physics.Flows.Flow flow = InputPort.GetFlow(context);
      // A missing flow or an unchanged value is left alone, which avoids raising change events for
      // nothing.
      if (flow == null)
      {
        return;
      }
      if (flow.VolumeFlow() == value)
      {
        return;
      }
      flow.SetVolumeFlow(value);
    }



    private void SynchronizeContexts()
    {
      if (this.UnitData.RegeneratingBranches)
      {
        return;
      }
      // Only edits made in the combined, winter or summer context are spread. An edit in any other
      // context stays in that context.
      String context = UnitData.CurrentContext;
      String branchTag = FlowConnectionTag;
      // In the combined winter-summer context, all values are copied into every winter context.
      // The summer contexts only receive flow and pressure loss, so their temperatures and input
      // flows stay their own.
      if (context == Contexts.WinterSummerContextId)
      {
        UnitData.BranchData unitContextBranchData = UnitData.GetBranchData(Contexts.WinterSummerContextId, branchTag);
        UnitData.BranchData winterContextBranchData = UnitData.GetBranchData(Contexts.WinterContextId, branchTag);
        UnitData.BranchData summerContextBranchData = UnitData.GetBranchData(Contexts.SummerContextId, branchTag);
        UnitData.BranchData winterWithooutRecuperationBranchData = UnitData.GetBranchData(Contexts.WinterWithoutRecuperationContextId, branchTag);
        UnitData.BranchData summerWithooutRecuperationBranchData = UnitData.GetBranchData(Contexts.SummerWithoutRecuperationContextId, branchTag);
        UnitData.BranchData winterWithooutRecuperationAndDirectEvaporationBranchData = UnitData.GetBranchData(Contexts.WinterWithoutRecuperationAndDirectEvaporationId, branchTag);
        CopyValues(unitContextBranchData, winterContextBranchData);
        CopyValues(unitContextBranchData, winterWithooutRecuperationBranchData);
        CopyValues(unitContextBranchData, winterWithooutRecuperationAndDirectEvaporationBranchData);
        summerContextBranchData.RequestedVolumeFlow = unitContextBranchData.RequestedVolumeFlow;
        summerContextBranchData.ExternPressureLoss = unitContextBranchData.ExternPressureLoss;
        summerWithooutRecuperationBranchData.RequestedVolumeFlow = unitContextBranchData.RequestedVolumeFlow;
        summerWithooutRecuperationBranchData.ExternPressureLoss = unitContextBranchData.ExternPressureLoss;
        return;
      }
      // Editing in winter writes back into the combined context as well as into the other winter
      // variants.
      if (context == Contexts.WinterContextId)
      {
        UnitData.BranchData unitContextBranchData = UnitData.GetBranchData(Contexts.WinterSummerContextId, branchTag);
        UnitData.BranchData winterContextBranchData = UnitData.GetBranchData(Contexts.WinterContextId, branchTag);
        UnitData.BranchData winterWithooutRecuperationBranchData = UnitData.GetBranchData(Contexts.WinterWithoutRecuperationContextId, branchTag);
        UnitData.BranchData winterWithooutRecuperationAndDirectEvaporationBranchData = UnitData.GetBranchData(Contexts.WinterWithoutRecuperationAndDirectEvaporationId, branchTag);
        CopyValues(winterContextBranchData, unitContextBranchData);
        CopyValues(winterContextBranchData, winterWithooutRecuperationBranchData);
        CopyValues(winterContextBranchData, winterWithooutRecuperationAndDirectEvaporationBranchData);
        return;
      }
      // Summer edits only reach the summer context without recuperation.
      if (context == Contexts.SummerContextId)
      {
        UnitData.BranchData summerContextBranchData = UnitData.GetBranchData(Contexts.SummerContextId, branchTag);
        UnitData.BranchData summerWithooutRecuperationBranchData = UnitData.GetBranchData(Contexts.SummerWithoutRecuperationContextId, branchTag);
        CopyValues(summerContextBranchData, summerWithooutRecuperationBranchData);
      }
    }

    /// <summary>
    /// Runs when the output port's current-context flow changes. It announces every output value
    /// and also VolumeFlow, which is read at the input port. It then updates OutputIsValid and
    /// regenerates the unit's warnings.
    /// </summary>
    private void NotifyOutpuPortValuesChange()
    {
      OnPropertyChanged("VolumeFlow");
      OnPropertyChanged("OutputPressure");
      OnPropertyChanged("OutputTemperature");
      OnPropertyChanged("OutputFlowSpeed");
      OnPropertyChanged("OutputRelativeHumidity");
      OnPropertyChanged("OutputHumidityRatio");
      OnPropertyChanged("OutputDewPointTemperature");
      OnPropertyChanged("OutputEnthalpy");
      UpdateOutputFlowIsValid();

      WarningsService.RegenerateWarnings(UnitData);
    }

    /// <summary>
    /// The regeneration guard from OnSubChanged is repeated here. VolumeFlow is not among these
    /// names, because it is announced from the output side.
    /// </summary>
    private void NotifyInputPortValuesChange()
    {
      if (this.UnitData.RegeneratingBranches)
      {
        return;
      }
      OnPropertyChanged("InputPressure");
      OnPropertyChanged("InputTemperature");
      OnPropertyChanged("InputFlowSpeed");
      OnPropertyChanged("InputIsValid");
      OnPropertyChanged("InputRelativeHumidity");
      OnPropertyChanged("InputHumidityRatio");
      OnPropertyChanged("InputDewPointTemperature");
      OnPropertyChanged("InputEnthalpy");
    }


    /// <summary>
    /// When either branch data is missing, the copy does nothing. The requested temperature, flow
    /// and loss are copied as values. The input flow's properties are copied into the target's own
    /// flow, so both sides must have an input flow.
    /// </summary>
    private static void CopyValues(UnitData.BranchData source, UnitData.BranchData target)
    {
      if (source == null || target == null)
      {
        return;
      }
      target.RequestedOutputTemperature = source.RequestedOutputTemperature;
      target.RequestedVolumeFlow = source.RequestedVolumeFlow;
      target.ExternPressureLoss = source.ExternPressureLoss;
      // The input flow properties are copied as well, so the input conditions follow the source
      // context.
      source.InputFlow.CopyTo(target.InputFlow.DP, false, null);
    }

    #endregion
  }
}
