/*
 * Builds the report entry for an electric heater: the constructor picks one inlet and one outlet
 * air port, the three Create… overrides then list its editable, report and per-context properties,
 * and HumidityData and AirStaticPressureDrop are recomputed from those ports on every read. A flow
 * change on the outlet port raises change notifications for both values, so views bound to them
 * refresh.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using AlvoNor.Core.Project;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DesignProductHelper = AlvoNor.Products.Helper;
using ProductHelper = LorsaRa.Products.Helper;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace AlvoNor.Core.Report.ProductData
{
    public class ElectricHeaterData : BaseItem
    {
        /// <summary>
        /// Registered once per type by the static constructor and added at the end of
        /// CreateProperties, so the humidity line list appears among the heater's properties.
        /// </summary>
        public static readonly IProperty HumidityDataProperty;

        static ElectricHeaterData()
        {
            HumidityDataProperty = CreateHumidityDataProperty<ElectricHeaterData>();
        }

        /// <summary>
        /// A port is kept only when it is the single match; if there are zero or two input air
        /// ports, for example, inlet is null and SetPorts receives null for that side.
        /// </summary>
        public ElectricHeaterData(Product electricHeater, UnitData unitData, bool isComponent) : base(electricHeater, unitData, isComponent)
        {
            var ports = Value.Ports();
            var inlets = ports.Where(p => Value.IsInput(p) && p.IsAirFlowPort());
            var inlet = inlets.IsNullOrEmpty() || inlets.Count() > 1 ? null : inlets.FirstOrDefault();
            var outlets = ports.Where(p => !Value.IsInput(p) && p.IsAirFlowPort());
            var outlet = outlets.IsNullOrEmpty() || outlets.Count() > 1 ? null : outlets.FirstOrDefault();
            SetPorts(inlet, outlet);
            // The outlet port also gets a handler, and that one is the only sender the handler
            // acts on.
            InletInputPort.PropertyChanged += OnPortPortPropertyChanged;
            InletOutputPort.PropertyChanged += OnPortPortPropertyChanged;
        }

        public IEnumerable<HumidityLine> HumidityData => GetHumidityData(Context);

        public double AirStaticPressureDrop => Helper.GetStaticPressureDrop(InletInputPort, InletOutputPort, Context);

        /// <summary>
        /// This is a lazy iterator, so nothing is read until enumerated. It yields no line when the
        /// air flow is invalid, otherwise exactly one line from inlet to outlet state for the given
        /// context. branch is null when Branches is empty and is passed on that way.
        /// </summary>
        public IEnumerable<HumidityLine> GetHumidityData(string contextId)
        {
            if (!IsAirFlowValid) { yield break; }
            var branch = Branches.FirstOrDefault();

            yield return new HumidityLine()
            {
                StartHumidity = Helper.GetRelativeHumidity(InletInputPort, contextId),
                StartTemperature = Helper.GetTemperature(InletInputPort, contextId),
                EndHumidity = Helper.GetRelativeHumidity(InletOutputPort, contextId),
                EndTemperature = Helper.GetTemperature(InletOutputPort, contextId),
                Color = Helper.GetBranchBrush(branch),
                IsInlet = GetIsInlet(branch),
                Name = GetProductText()
            };
        }

        protected override void CreateProperties(IList<IProperty> properties)
        {
            base.CreateProperties(properties);

            // p is reused below to hold the last added sub-property, so each metadata change that
            // follows applies to the entry just added.
            var value = ValueProperty;
            properties.Add(InletInputTemperatureProperties[Context]);
            properties.Add(InletOutputTemperatureProperties[Context]);
            properties.Add(InletInputRelativeHumidityProperties[Context]);
            properties.Add(InletOutputRelativeHumidityProperties[Context]);
            properties.Add(CreateAirStaticPressureDrop<ElectricHeaterData>("AirStaticPressureDrop"));

            SubProperty p;
            // The rated voltage entry is given the Voltage_Name resource as its display name.
            var ratedVoltageProperty = value.SubProperty(ProductHelper.RatedVoltageProperty.Property.CloneWithForcedMetadata());
            properties.Add(p = ratedVoltageProperty);
            Metadata.Name.SetValue(p.Metadata, new ResourceValue<string>("Voltage_Name"));

            var ratedFrequencyProperty = value.SubProperty(ProductHelper.VoltageFrequencyProperty.Property.CloneWithForcedMetadata());
            properties.Add(p = ratedFrequencyProperty);
            Metadata.Name.SetValue(p.Metadata, new ResourceValue<string>("Frequency_Name"));

            // Rated current is shown only when nonzero; a heater whose current is 0 gets no
            // current row here, though the report list adds it unconditionally.
            var ratedCurrent = Value.RatedCurrent();
            if (ratedCurrent != 0)
            {
                var ratedCurrentProperty = value.SubProperty(ProductHelper.RatedCurrentProperty.Property.CloneWithForcedMetadata());
                properties.Add(p = ratedCurrentProperty);
                Metadata.Name.SetValue(p.Metadata, new ResourceValue<string>("ElectricCurrent_Name"));
            }

            var inputPowerProperty = value.SubProperty(ProductHelper.InputPowerProperty.Property.CloneWithForcedMetadata());
            properties.Add(p = inputPowerProperty);

            // Input power is displayed in kilowatts, so a stored 3000 W reads as 3 kW.
            Metadata.DisplayQuality[p.Metadata] = SI.Derived.Watt.Multiply(SI.Prefixes.Kilo);

            // Pole count is listed only for a nonzero value, matching the same check in
            // CreateReportProperties.
            if (Value.Value<int>(DesignProductHelper.PoleCountProperty) != 0)
            {
                var poleCountProperty = value.SubProperty(DesignProductHelper.PoleCountProperty.Property);
                properties.Add(p = poleCountProperty);
            }

            // Immediate input power is bound to the current Context only;
            // CreateContextualProperties adds one such entry for each context.
            var immediateInputPowerProperty = value.SubProperty(ProductHelper.ImmediateInputPowerProperty.ForContext(Context).Property);
            properties.Add(p = immediateInputPowerProperty);

            Metadata.DisplayQuality[p.Metadata] = SI.Derived.Watt.Multiply(SI.Prefixes.Kilo);

            properties.Add(HumidityDataProperty);
            properties.Add(CustomComputationProperty);
        }

        protected override void CreateReportProperties(List<IProperty> reportProperties)
        {
            var value = ValueProperty;

            reportProperties.Add(value.SubProperty(ProductHelper.RatedVoltageProperty.Property));
            reportProperties.Add(value.SubProperty(ProductHelper.RatedCurrentProperty.Property));
            reportProperties.Add(value.SubProperty(ProductHelper.InputPowerProperty.Property));

            if (Value.Value<int>(DesignProductHelper.PoleCountProperty) != 0)
            {
                reportProperties.Add(value.SubProperty(DesignProductHelper.PoleCountProperty.Property));
            }

            base.CreateReportProperties(reportProperties);
        }

        /// <summary>
        /// Volume flow properties are added only when the unit has no HVAC unit. Then come inlet
        /// and outlet temperature and humidity, pressure gradients, and finally one immediate input
        /// power entry per context, so contexts {A, B} yield two power entries after the others.
        /// </summary>
        protected override void CreateContextualProperties(List<IProperty> contextualProperties, string[] contexts)
        {
            if (UnitData.HVACUnit == null)
            {
                AddVolumeFlowProperties(contextualProperties, contexts);
            }

            AddInletInputTemperatureProperties(contextualProperties, contexts);
            AddInletInputRelativeHumidityProperties(contextualProperties, contexts);
            AddInletOutputTemperatureProperties(contextualProperties, contexts);
            AddInletOutputRelativeHumidityProperties(contextualProperties, contexts);
            AddInletPressureGradients(contextualProperties, contexts, true);

            var value = ValueProperty;
            foreach (var context in contexts)
            {
                contextualProperties.Add(value.SubProperty(ProductHelper.ImmediateInputPowerProperty.ForContext(context).Property));
            }
        }

        protected override BaseItem CreateClone(Product product, UnitData unitData)
        {
            // A clone is always created as a non-component entry, whatever the source's
            // isComponent was.
            return new ElectricHeaterData(product, unitData, false);
        }

        /// <summary>
        /// Only property names containing "Flow" are handled, and only when the outlet port sent
        /// them; inlet events pass this method and are ignored.
        /// </summary>
        private void OnPortPortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Contains("Flow"))
            {
                if (sender == InletOutputPort)
                {
                    OnPropertyChanged(nameof(HumidityData));
                    OnPropertyChanged(nameof(AirStaticPressureDrop));
                }
            }
        }
    }
}
