/*
 * Models a heat recuperator as a characteristic that turns a cold inlet air stream and a warm
 * outlet air stream into two outgoing streams, based on five byte or double settings. Compute
 * packs both input flows' temperature, volume flow and relative humidity, together with these
 * settings, into an RVInputData and hands it to ProcessWithService. It writes the returned
 * temperatures and humidities onto the output flows. It also appends effectivity figures, an
 * energy efficiency class and, when a GraphHxDiagram is registered, wet and dry heat recovery to
 * the caller's list. Serialize and the nested Activator store and restore the settings under
 * matching keys.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.HxDiagram;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using LorsaRa.Physics.Flows.Connections;
using AlvoNor.Service.Common;
using ERICEC.Enums;
using System.Collections.Generic;
using System.Linq;
using Helper = LorsaRa.Common.Helper;

namespace AlvoNor.Products.RV
{
  public class RecuperationCharacteristic : ValidStatesBase<double>, ISerializable, IHaveAvailableProperties, ICharacteristic
  {
    public static readonly IProperty SealingProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<RecuperationCharacteristic>("Sealing");
    private byte _sealing;
    public static readonly IProperty MaterialProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<RecuperationCharacteristic>("Material");
    private byte _material;
    public static readonly IProperty WheelDiameterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<RecuperationCharacteristic>("WheelDiameter");
    public static readonly IProperty WaveHeightProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<RecuperationCharacteristic>("WaveHeight");
    private byte _waveHeight;
    /// <summary>
    /// Unlike the other settings, _enthalpic has no IProperty descriptor, so AvailableProperties
    /// does not list it, yet it is serialized and passed to the computation.
    /// </summary>
    private byte _enthalpic;
    private double _wheelDiameter;

    public string Name => "Heatex DLL.";

    /// <summary>
    /// The full interval accepts every double state, so Compute decides by itself: exactly 0.0 is
    /// the idle case, and any other value, negatives included, triggers a computation.
    /// </summary>
    public override IContainment<double> ValidStates => Interval<double>.Full;

    public IEnumerable<IProperty> AvailableProperties
    {
      get
      {
        yield return RecuperationCharacteristic.WheelDiameterProperty;
        yield return RecuperationCharacteristic.WaveHeightProperty;
        yield return RecuperationCharacteristic.MaterialProperty;
        yield return RecuperationCharacteristic.SealingProperty;
      }
    }

    public byte Sealing
    {
      get => this._sealing;
      // Every setter passes SetValue the property name, a flag saying whether the value differs
      // from the stored one, the new value and a ref to the backing field.
      set => this.SetValue("Sealing", (this._sealing != value), value, ref this._sealing);
    }

    public byte Material
    {
      get => this._material;
      set => this.SetValue("Material", (this._material != value), value, ref this._material);
    }

    public double WheelDiameter
    {
      get => this._wheelDiameter;
      set => this.SetValue("WheelDiameter", (this._wheelDiameter != value), value, ref this._wheelDiameter);
    }

    public byte WaveHeight
    {
      get => this._waveHeight;
      set => this.SetValue("WaveHeight", (this._waveHeight != value), value, ref this._waveHeight);
    }

    public byte Enthalpic
    {
      get => this._enthalpic;
      set => this.SetValue("Enthalpic", (this._enthalpic != value), value, ref this._enthalpic);
    }

    public string Description { get; }

    /// <summary>
    /// The RVInputData mapping treats inletInputFlow as the cold air and outletInputFlow as the
    /// warm air. inletOutputFlow must be non-null because it is modified in place, while
    /// outletOutputFlow may be null and is then created here. The method returns false only when
    /// the result is invalid.
    /// </summary>
    public bool Compute(Flow inletInputFlow, Flow outletInputFlow, Flow inletOutputFlow, ref Flow outletOutputFlow, double state, List<PropertyValue> propertyValues)
    {
      // In the idle case, inletOutputFlow is left untouched, outletOutputFlow becomes a copy of
      // the outlet input if none was supplied, and the list receives zero effectivities.
      if (state == 0.0)
      {
        if (outletOutputFlow == null)
          outletOutputFlow = LorsaRa.Physics.Flows.Connections.Helper.CloneOrDefault(outletInputFlow);
        RecuperationCharacteristic.AddDefaultPropertyValues(propertyValues);
        return true;
      }
      // Both figures come from the cold inlet stream only and are reused for the wet and the dry
      // heat recovery below.
      double thermalCapacity = inletInputFlow.Value<double>(LorsaRa.Physics.Flows.Helper.ThermalCapacityProperty);
      double airDensity = inletInputFlow.Value<double>(LorsaRa.Physics.Flows.Helper.AirDensityProperty);
      RVInteroptResultData interoptResultData = AlvoNor.Service.Common.Helper.ProcessWithService<RVInputData, RVInteroptResultData>(new RVInputData()
      {
        WarmAirTemperature = outletInputFlow.Temperature(),
        WarmAirVolumeFlow = outletInputFlow.VolumeFlow(),
        WarmAirRelativeHumidity = outletInputFlow.RelativeHumidity(),
        ColdAirTemperature = inletInputFlow.Temperature(),
        ColdAirVolumeFlow = inletInputFlow.VolumeFlow(),
        ColdAirRelativeHumidity = inletInputFlow.RelativeHumidity(),
        Material = this.Material,
        Sealing = this.Sealing,
        WaveHeight = this.WaveHeight,
        Diameter = this.WheelDiameter,
        Enthalpic = this.Enthalpic,
        AtmosphericPressure = LorsaRa.Physics.Flows.Helper.StandardAtmosphericPressure
      });
      // On an invalid result, a caller-supplied outletOutputFlow is discarded as well, and
      // inletOutputFlow keeps whatever values it had.
      if (!interoptResultData.IsValid)
      {
        outletOutputFlow = null;
        RecuperationCharacteristic.AddDefaultPropertyValues(propertyValues);
        return false;
      }
      inletOutputFlow.SetTemperatureFast(interoptResultData.ColdAirTemperature);
      inletOutputFlow.SetRelativeHumidityFast(interoptResultData.ColdAirRelativeHumidity);
      // Only temperature and relative humidity are set below; the rest of the outlet output is
      // whatever CloneOrDefault returned or the caller supplied.
      if (outletOutputFlow == null)
        outletOutputFlow = LorsaRa.Physics.Flows.Connections.Helper.CloneOrDefault(outletInputFlow);
      outletOutputFlow.SetTemperatureFast(interoptResultData.WarmAirTemperature);
      outletOutputFlow.SetRelativeHumidityFast(interoptResultData.WarmAirRelativeHumidity);
      // A null list skips all reporting, but the flows above are still updated.
      if (propertyValues != null)
      {
        propertyValues.Add(new PropertyValue("ImmediateRecuperationEffectivity", interoptResultData.Efficiency));
        propertyValues.Add(new PropertyValue("ImmediateHumidityEffectivity", interoptResultData.HumidityEfficiency));
        propertyValues.Add(new PropertyValue("ImmediateRecuperationEffectivityWithoutCondensation", interoptResultData.EfficiencyWithoutCondensation));
        // For example, an efficiency of 60.0 fails the 71 and 64 checks and passes the 55 check,
        // which gives L07B.
        propertyValues.Add(new PropertyValue("ImmediateEnergyEfficiencyClass", RecuperationCharacteristic.GetEnergyEfficiencyClass(interoptResultData.Efficiency)));
        IEnumerable<IHxDiagram> source = LorsaRa.Physics.Flows.Characteristics.HxDiagram.Provider.Instance.Diagrams;
        GraphHxDiagram diagram;
        // Without diagrams or without a GraphHxDiagram among them, the wet and dry entries are
        // omitted, so the list receives four entries instead of six.
        if (source == null)
        {
          diagram = null;
        }
        else
        {
          diagram = source.OfType<GraphHxDiagram>().FirstOrDefault<GraphHxDiagram>();
        }
        GraphHxDiagram graphHxDiagram = diagram;
        if (graphHxDiagram != null)
        {
          double relativeHumidity = inletInputFlow.RelativeHumidity();
          double temperature1 = inletInputFlow.Temperature();
          // The enthalpies before and after the recuperator on the cold side feed the wet figure,
          // whereas the dry figure below uses only the two temperatures. Both helpers take the
          // output value before the input value.
          double inletEnthalpy = graphHxDiagram.ComputeEnthalpy(temperature1, relativeHumidity);
          double temperature2 = inletOutputFlow.Temperature();
          double relativeHumidity1 = inletOutputFlow.RelativeHumidity();
          double outletEnthalpy = graphHxDiagram.ComputeEnthalpy(temperature2, relativeHumidity1);
          double wetHeatRecovery = LorsaRa.Physics.Flows.Characteristics.Helper.ComputeCoolingPower(inletInputFlow.VolumeFlow(), thermalCapacity, airDensity, outletEnthalpy, inletEnthalpy);
          double dryHeatRecovery = LorsaRa.Physics.Flows.Characteristics.Helper.ComputePerceptibleCoolingPower(inletInputFlow.VolumeFlow(), thermalCapacity, airDensity, inletOutputFlow.Temperature(), inletInputFlow.Temperature());
          propertyValues.Add(new PropertyValue("ImmediateInletHeatRecoveryWet", wetHeatRecovery));
          propertyValues.Add(new PropertyValue("ImmediateInletHeatRecoveryDry", dryHeatRecovery));
        }
      }
      return true;
    }

    public void Serialize(ISerializationData data)
    {
      // The key "Seal" differs from the property name "Sealing". Activator.FillProperties reads
      // the same key, so the two must change together.
      data.AddValueType(this.Sealing, "Seal");
      data.AddValueType(this.Material, "Material");
      data.AddValueType(this.WaveHeight, "WaveHeight");
      data.AddValueType(this.WheelDiameter, "WheelDiameter");
      data.AddValueType(this.Enthalpic, "Enthalpic");
    }

    /// <summary>
    /// Only the three effectivities are added, with no energy efficiency class, so idle and failed
    /// computations report no class.
    /// </summary>
    private static void AddDefaultPropertyValues(List<PropertyValue> propertyValues)
    {
      if (propertyValues == null)
        return;
      propertyValues.Add(new PropertyValue("ImmediateRecuperationEffectivity", 0.0));
      propertyValues.Add(new PropertyValue("ImmediateHumidityEffectivity", 0.0));
      propertyValues.Add(new PropertyValue("ImmediateRecuperationEffectivityWithoutCondensation", 0.0));
    }

    /// <summary>
    /// The thresholds are tested from the highest down, so the first one reached decides. For
    /// example, 71.0 gives L10H, while 70.9 falls through to L10B.
    /// </summary>
    private static EnergyEfficiencyClass GetEnergyEfficiencyClass(
      double recuperationEfficiency)
    {
      if (recuperationEfficiency >= 71.0)
        return EnergyEfficiencyClass.L10H;
      if (recuperationEfficiency >= 64.0)
        return EnergyEfficiencyClass.L10B;
      if (recuperationEfficiency >= 55.0)
        return EnergyEfficiencyClass.L07B;
      // Any efficiency below 45.0, including negative values, maps to None.
      return recuperationEfficiency >= 45.0 ? EnergyEfficiencyClass.L05E : EnergyEfficiencyClass.None;
    }

    /// <summary>
    /// Deserialization calls CreateObject for an empty instance and then FillProperties.
    /// FillProperties writes the backing fields directly, so SetValue is not invoked while loading.
    /// </summary>
    public class Activator : IObjectActivator
    {
      public bool CanFillProperties => true;

      public object CreateObject(IDeserializationData data) => new RecuperationCharacteristic();

      /// <summary>
      /// The keys mirror Serialize, and each call passes a zero default of the field's type as its
      /// second argument.
      /// </summary>
      public void FillProperties(IDeserializationData data, object item)
      {
        (item as RecuperationCharacteristic)._sealing = data.GetPropertyValue("Seal", (byte) 0);
        (item as RecuperationCharacteristic)._material = data.GetPropertyValue("Material", (byte) 0);
        (item as RecuperationCharacteristic)._waveHeight = data.GetPropertyValue("WaveHeight", (byte) 0);
        (item as RecuperationCharacteristic)._enthalpic = data.GetPropertyValue("Enthalpic", (byte) 0);
        (item as RecuperationCharacteristic)._wheelDiameter = data.GetPropertyValue("WheelDiameter", 0.0);
      }
    }
  }
}
