/*
 * Wraps a water cooler product for reports and property grids, linking its air side and water side
 * to flow data. The constructor sorts the product's ports into air and water, inlet and outlet,
 * and subscribes to flow changes on them. It also seeds the water temperature pair. Property
 * definitions are built in separate passes for the editor, the report, per-context values and
 * invalid state. Flow-related port changes raise change notifications for the computed values.
 * Writing the temperature pair goes through UnitData, which also queues a new flow distribution.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Physics.Flows.Characteristics.Cooling.Water;
using LorsaRa.Physics.Flows.Connections;
using AlvoNor.Core.Project;
using AlvoNor.Products;

namespace AlvoNor.Core.Report.ProductData;

public class WaterCoolerData : BaseItem
{
    /// <summary>
    /// Shared definitions built once in the static constructor and added by every instance to its
    /// property lists.
    /// </summary>
    public static readonly IProperty WaterTemperatureDataProperty;
    public static readonly IProperty HumidityDataProperty;
    
    private IList<WaterTemperatureData> _allWaterTemperatureData;
    private WaterProcessor _waterProcessor;

    private IConnectionPort _inputWaterPort;
    private IConnectionPort _outputWaterPort;

    static WaterCoolerData()
    {
        WaterTemperatureDataProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<WaterCoolerData>(nameof(WaterTemperatureData), true, false, new ResourceValue<string>("WaterTemperatureDrop"));
        // The property is given a technical group, and its value is flagged read-only while the
        // property itself is not.
        LorsaRa.Common.Metadata.Group[WaterTemperatureDataProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
        LorsaRa.Common.Metadata.IsReadOnly[WaterTemperatureDataProperty.Metadata] = false;
        LorsaRa.Common.Metadata.IsReadOnlyValue[WaterTemperatureDataProperty.Metadata] = true;
        LorsaRa.Common.Metadata.IsReadOnlyValueAccess[WaterTemperatureDataProperty.Metadata] = false;
        HumidityDataProperty = CreateHumidityDataProperty<WaterCoolerData>();
    }

    public WaterCoolerData(Product waterCooler, UnitData unitData, bool isComponent) : base(waterCooler, unitData, isComponent)
    {
        var ports = Value.Ports();
        if (ports != null)
        {
            // Each of the four port roles is chosen the same way: exactly one matching port is
            // kept, and zero or several matches give null. For example, two input air ports leave
            // the inlet air port null.
            var ap = ports.Where(p => Value.IsInput(p) && p.IsAirFlowPort());
            var inputAirPort = ap.IsNullOrEmpty() || ap.Count() > 1 ? null : ap.FirstOrDefault();
            ap = ports.Where(p => !Value.IsInput(p) && p.IsAirFlowPort());
            var outputAirPort = ap.IsNullOrEmpty() || ap.Count() > 1 ? null : ap.FirstOrDefault();
            SetPorts(inputAirPort, outputAirPort);

            ap = ports.Where(p => Value.IsInput(p) && !p.IsAirFlowPort());
            _inputWaterPort = ap.IsNullOrEmpty() || ap.Count() > 1 ? null : ap.FirstOrDefault();
            ap = ports.Where(p => !Value.IsInput(p) && !p.IsAirFlowPort());
            _outputWaterPort = ap.IsNullOrEmpty() || ap.Count() > 1 ? null : ap.FirstOrDefault();
            // Only the air outlet and the two water ports are watched, so changes on the air inlet
            // port raise no notifications here.
            if (InletOutputPort != null)
            {
                InletOutputPort.PropertyChanged += OnPortPortPropertyChanged;
            }
            if (_inputWaterPort != null)
            {
                _inputWaterPort.PropertyChanged += OnPortPortPropertyChanged;
            }
            if (_outputWaterPort != null)
            {
                _outputWaterPort.PropertyChanged += OnPortPortPropertyChanged;
            }

            // The getter may already have fallen back to UnitData's stored data for the current
            // context.
            var waterTemperatureData = WaterTemperatureData;
            var validWaterTemperatureData = AlvoNor.Products.Helper.ValidWaterTemperatureData(Value);
            if (waterTemperatureData.InputTemperature == waterTemperatureData.OutputTemperature// only initialize if there's no default (zero drop) temperature data
                && !validWaterTemperatureData.IsNullOrEmpty())
            {
                waterTemperatureData = validWaterTemperatureData.First();
            }
            // The chosen pair is always written back, even when unchanged. Unlike the public
            // setter, this does not queue a flow distribution.
            SetWaterTemperatureData(waterTemperatureData);
        }

        // Runs even when the product reports no ports, as does the air-flow validity check below.
        WaterHeaterData.InitializeFluidProperties(Value);

        UpdateIsAirFlowValid();
    }

    public WaterTemperatureData WaterTemperatureData
    {
        get
        {
            // A value equal to the default struct counts as unset, so the data for this context
            // held by UnitData is used instead.
            var data = Value.Value(AlvoNor.Products.Helper.WaterTemperatureDataProperty);
            if (data.Equals(default(WaterTemperatureData)))
            {
                data = UnitData.GetWaterTemperatureData(Value, Context, LorsaRa.Physics.Flows.Helper.WaterCoolingFlowConditionTag);
            }
            return data;
        }
        set
        {
            // The comparison uses the getter, fallback included, so assigning the value already in
            // effect neither writes nor redistributes flow.
            if (value.Equals(WaterTemperatureData))
            {
                return;
            }
            
            // calculate the fluid movement
            SetWaterTemperatureData(value);
            
            UnitData.EnqueDistributeFlow();
        }
    }

    public double WaterPressureGradient => LorsaRa.Physics.Flows.Characteristics.Helper.PressureGradient(WaterProcessor, Context);

    public IEnumerable<WaterTemperatureData> AvailableWaterTemperatureData
    {
        get
        {
            // Built on first access and reused afterward. The five pairs are always listed in this
            // order.
            if (_allWaterTemperatureData == null)
            {
                _allWaterTemperatureData = new List<WaterTemperatureData>();
                _allWaterTemperatureData.Add(new WaterTemperatureData(277.15, 281.15));
                _allWaterTemperatureData.Add(new WaterTemperatureData(279.15, 285.15));
                _allWaterTemperatureData.Add(new WaterTemperatureData(280.15, 285.15));
                _allWaterTemperatureData.Add(new WaterTemperatureData(281.15, 285.15));
                _allWaterTemperatureData.Add(new WaterTemperatureData(285.15, 289.15));
            }

            return _allWaterTemperatureData;
        }
    }

    /// <summary>
    /// Reads the flow at the water outlet port for the current context, so it depends on that port
    /// having been found in the constructor.
    /// </summary>
    public double WaterVolumeFlow => _outputWaterPort.GetVolumeFlow(Context);
    public double Condensation => Helper.Condesation(InletInputPort, InletOutputPort, Context);
    public double AirStaticPressureDrop => InletInputPort.GetStaticPressureDrop(InletOutputPort, Context);

    public IEnumerable<HumidityLine> HumidityData => GetHumidityData(Context);

    public object ReportTemperatureGradient => WaterTemperatureData.ToString();
    public object ReportWaterPortDescription => Value.WaterPortDescription();

    /// <summary>
    /// As an iterator this runs only when enumerated, so the ports and validity are read at that
    /// time. It yields a single line when air flow is valid and an empty sequence otherwise.
    /// </summary>
    public IEnumerable<HumidityLine> GetHumidityData(string contextId)
    {
        if (IsAirFlowValid)
        {
            // The first branch supplies both the line colour and the inlet flag.
            var outputBranch = Branches.FirstOrDefault();
            yield return new HumidityLine
            {
                StartHumidity = InletInputPort.GetRelativeHumidity(contextId),
                StartTemperature = InletInputPort.GetTemperature(contextId),
                EndHumidity = InletOutputPort.GetRelativeHumidity(contextId),
                EndTemperature = InletOutputPort.GetTemperature(contextId),
                Color = outputBranch.GetBranchBrush(),
                IsInlet = GetIsInlet(outputBranch),
                Name = GetProductText()
            };
        }
    }

    protected override void CreateProperties(IList<IProperty> properties)
    {
        base.CreateProperties(properties);

        IProperty property = null;

        var valueProperty = ValueProperty;

        // The inlet and outlet temperature and humidity properties are looked up by the current
        // context.
        properties.Add(InletInputTemperatureProperties[Context]);
        properties.Add(InletOutputTemperatureProperties[Context]);

        properties.Add(InletInputRelativeHumidityProperties[Context]);
        properties.Add(InletOutputRelativeHumidityProperties[Context]);

        properties.Add(CreateAirStaticPressureDrop<WaterCoolerData>(nameof(AirStaticPressureDrop)));

        // Water flow and pressure gradient are read-only computed values in the Computation group.
        // The gradient is shown in kilopascals while its quality stays pascals.
        property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<WaterCoolerData>(nameof(WaterVolumeFlow), true);
        LorsaRa.Common.Metadata.Name[property.Metadata] = AlvoNor.Core.Properties.Resources.WaterVolumeFlow;
        LorsaRa.Common.Metadata.Group.SetValue(property.Metadata, new ResourceValue<string>("Computation"), null, null);
        LorsaRa.Common.Metadata.Quality[property.Metadata] = SI.Derived.CubicMeterPerSecond;
        LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = true;
        LorsaRa.Common.Metadata.NumberFormat[property.Metadata] = "F2";
        properties.Add(property);

        property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<WaterCoolerData>(nameof(WaterPressureGradient), true);
        LorsaRa.Common.Metadata.Name[property.Metadata] = AlvoNor.Core.Properties.Resources.WaterPressureGradient;
        LorsaRa.Common.Metadata.Group.SetValue(property.Metadata, new ResourceValue<string>("Computation"), null, null);
        LorsaRa.Common.Metadata.Quality[property.Metadata] = SI.Derived.Pascal;
        LorsaRa.Common.Metadata.DisplayQuality[property.Metadata] = SI.Derived.Pascal.Multiply(SI.Prefixes.Kilo);
        LorsaRa.Common.Metadata.NumberFormat[property.Metadata] = "F2";
        LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = true;
        properties.Add(property);

        // Power sub-properties use the current context and are shown in kilowatts with one
        // decimal. The input power is renamed as total power.
        property = valueProperty.SubProperty(LorsaRa.Products.Helper.ImmediateInputPowerProperty.ForContext(Context).Property.CloneWithForcedMetadata());
        LorsaRa.Common.Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>("TotalPower"), null, null);
        LorsaRa.Common.Metadata.NumberFormat[property.Metadata] = "F1";
        LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = true;
        LorsaRa.Common.Metadata.DisplayQuality[property.Metadata] = SI.Derived.Watt.Multiply(SI.Prefixes.Kilo);
        properties.Add(property);

        property = valueProperty.SubProperty(AlvoNor.Products.Helper.PerceptiblePowerProperty.ForContext(Context).Property);
        LorsaRa.Common.Metadata.NumberFormat[property.Metadata] = "F1";
        LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = true;
        LorsaRa.Common.Metadata.DisplayQuality[property.Metadata] = SI.Derived.Watt.Multiply(SI.Prefixes.Kilo);
        properties.Add(property);

        property = valueProperty.SubProperty(AlvoNor.Products.Helper.FluidTypeProperty.Property);
        LorsaRa.Common.Metadata.Group.SetValue(property.Metadata, new ResourceValue<string>("Group_Technical"), null, null);
        properties.Add(property);

        property = valueProperty.SubProperty(AlvoNor.Products.Helper.GlycolConcentrationProperty.Property);
        properties.Add(property);
        
        properties.Add(CreateCondensationProperty<WaterCoolerData>(new ResourceValue<string>("Computation")));

        // The shared static definitions come after the per-instance ones, so these rows appear
        // last apart from the custom computation row.
        properties.Add(HumidityDataProperty);

        properties.Add(WaterTemperatureDataProperty);

        properties.Add(CustomComputationProperty);
    }
    
    protected override void CreateReportProperties(List<IProperty> reportProperties)
    {
        // The temperature drop row is placed before the base report rows, and the water port
        // description follows them.
        reportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<WaterCoolerData>(nameof(ReportTemperatureGradient),
            new ResourceValue<string>("WaterTemperatureDrop")));

        base.CreateReportProperties(reportProperties);

        reportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<WaterCoolerData>(nameof(ReportWaterPortDescription),
            new ResourceValue<string>("WaterPortDescription")));
        
        var property = ValueProperty.SubProperty(AlvoNor.Products.Helper.FluidTypeProperty.Property);
        ReportProperties.Add(property);

        // Glycol concentration is reported only when it is above zero. At zero the row is left out
        // and only the fluid type appears.
        if (Value.Value(AlvoNor.Products.Helper.GlycolConcentrationProperty) > 0)
        {
            ReportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<WaterHeaterData>(nameof(Value))
                .SubProperty(AlvoNor.Products.Helper.GlycolConcentrationProperty.Property));
        }
    }

    protected override void CreateContextualProperties(List<IProperty> contextualProperties, string[] contexts)
    {
        // Volume flow rows are added only when there is no HVAC unit, and inlet pressure gradients
        // only when there is one.
        if (UnitData.HVACUnit == null)
        {
            AddVolumeFlowProperties(contextualProperties, contexts);
        }
        AddInletInputTemperatureProperties(contextualProperties, contexts);
        AddInletInputRelativeHumidityProperties(contextualProperties, contexts);
        AddInletOutputTemperatureProperties(contextualProperties, contexts);
        AddInletOutputRelativeHumidityProperties(contextualProperties, contexts);

        if (UnitData.HVACUnit != null)
        {
            AddInletPressureGradients(contextualProperties, contexts, false);
        }
        
        // Each kind gets its own loop so that all contexts of one kind sit together. With contexts
        // A and B the order is total power A, total power B, perceptible power A, perceptible
        // power B, and so on.
        foreach (var context in contexts)
        {
            var totalPower = ValueProperty.SubProperty(LorsaRa.Products.Helper.ImmediateInputPowerProperty.ForContext(context).Property).CloneWithForcedMetadata();
            LorsaRa.Common.Metadata.Name.SetValue(totalPower.Metadata, new ResourceValue<string>("TotalPower"), null, null);
            contextualProperties.Add(totalPower);
        }

        foreach (var context in contexts)
        {
            contextualProperties.Add(ValueProperty.SubProperty(AlvoNor.Products.Helper.PerceptiblePowerProperty.ForContext(context).Property));
        }

        foreach (var context in contexts)
        {
            contextualProperties.Add(new VolumeFlowProperty(_outputWaterPort, context, new ResourceValue<string>("WaterVolumeFlow")));
        }

        foreach (var context in contexts)
        {
            contextualProperties.Add(new WaterPressureGradientProperty(WaterProcessor, context));
        }

        foreach (var context in contexts)
        {
            contextualProperties.Add(new CondensationProperty(InletInputPort, InletOutputPort, context));
        }
    }

    protected override void CreateInvalidStateProperties(List<IProperty> invalidStateProperties)
    {
        // Only the water temperature property is tracked for invalid state.
        invalidStateProperties.Add(WaterTemperatureDataProperty);
    }

    protected override BaseItem CreateClone(Product product, UnitData unitData)
    {
        // A clone is always created with isComponent set to false, whatever the source item had.
        return new WaterCoolerData(product, unitData, false);
    }

    private WaterProcessor WaterProcessor
    {
        get
        {
            // Created once from the water ports captured in the constructor and then cached for
            // all later pressure gradient reads.
            if (_waterProcessor == null)
            {
                _waterProcessor = LorsaRa.Products.HVAC.Components.Cooler.Water.Specification.WaterProcessor(_inputWaterPort, _outputWaterPort);
            }
            return _waterProcessor;
        }
    }

    private void OnPortPortPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Any property name containing "Flow" counts, so names such as VolumeFlow trigger the
        // refresh. Other names are ignored.
        if (e.PropertyName.Contains("Flow"))
        {
            if (sender == InletOutputPort)
            {
                // An air outlet change refreshes both the air and the water computed values and
                // rechecks air-flow validity. A water port change refreshes only the water flow
                // and pressure gradient.
                OnPropertyChanged(nameof(WaterVolumeFlow));
                OnPropertyChanged(nameof(WaterPressureGradient));
                OnPropertyChanged(nameof(HumidityData));
                OnPropertyChanged(nameof(Condensation));
                OnPropertyChanged(nameof(AirStaticPressureDrop));
                UpdateIsAirFlowValid();
            }
            else if (sender == _inputWaterPort || sender == _outputWaterPort)
            {
                OnPropertyChanged(nameof(WaterVolumeFlow));
                OnPropertyChanged(nameof(WaterPressureGradient));
            }
        }
    }
    
    private void SetWaterTemperatureData(WaterTemperatureData value)
    {
        // Stores the pair under the water cooling flow tag, the same tag the getter uses for its
        // fallback lookup.
        UnitData.SetWaterTemperatureData(Value, value, LorsaRa.Physics.Flows.Helper.WaterCoolingFlowConditionTag);
    }
}
