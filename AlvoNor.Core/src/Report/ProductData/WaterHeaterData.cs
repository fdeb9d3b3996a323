/*
 * Wraps a water heater product for reporting, finds its air and water ports, and exposes derived
 * air and water values such as pressure drop, water volume flow, pressure gradient and humidity
 * change. The constructor sorts the product's ports into air inlet/outlet and water input/output.
 * It then subscribes to port and product change events, so flow changes raise property notices and
 * fluid edits are pushed onto the input water flow. Water temperature data is read from the
 * product, falling back to UnitData, and is written back through UnitData. Property-list overrides
 * build the editable, report, per-context and invalid-state property sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.Physics.Flows.Characteristics.Heating.Water;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using AlvoNor.Core.Project;
using AlvoNor.Core.Properties;
using AlvoNor.Products;
using AlvoNor.Service.Common;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace AlvoNor.Core.Report.ProductData
{
	public class WaterHeaterData : BaseItem
	{
		public static readonly IProperty WaterTemperatureDataProperty;
		public static readonly IProperty FluidTypeProperty;
		public static readonly IProperty HumidityDataProperty;
		/// <summary>
		/// Created lazily from the two water ports; stays null until WaterProcessor is first read.
		/// </summary>
		private WaterProcessor _waterProcessor;
		private IConnectionPort _inputWaterPort;
		private IConnectionPort _outputWaterPort;
		/// <summary>
		/// Cache for AvailableWaterTemperatureData, filled on first read and then reused.
		/// </summary>
		private IEnumerable<WaterTemperatureData> _allWaterTemperatureData;

		private WaterProcessor WaterProcessor
		{
			get
			{
				// The ports are assigned in the constructor, which never reads this property, so
				// the processor is built from the final water ports.
				if (_waterProcessor == null)
				{
					_waterProcessor = Specification.WaterProcessor(_inputWaterPort, _outputWaterPort);
				}
				return _waterProcessor;
			}
		}

		public WaterTemperatureData WaterTemperatureData
		{
			get
			{
				WaterTemperatureData value = Value.Value(AlvoNor.Products.Helper.WaterTemperatureDataProperty);
				// A default value means the product holds no setting, so the value UnitData keeps
				// under the water flow condition tag is used instead.
				if (value.Equals(default(WaterTemperatureData)))
				{
					value = UnitData.GetWaterTemperatureData(Value, Context, LorsaRa.Physics.Flows.Helper.WaterFlowConditionTag);
				}
				return value;
			}
			set
			{
				// The comparison goes through the getter, so it includes the UnitData fallback;
				// flow redistribution is queued only on a real change.
				if (!value.Equals(WaterTemperatureData))
				{
					SetWaterTemperaturedata(value);
					UnitData.EnqueDistributeFlow();
				}
			}
		}

		public double WaterPressureGradient => WaterProcessor.PressureGradient(base.Context);

		public IEnumerable<WaterTemperatureData> AvailableWaterTemperatureData
		{
			get
			{
				// The list is built once per instance; later reads return the same list.
				if (_allWaterTemperatureData == null)
				{
					// Seven fixed temperature pairs; in each pair the first value is higher than
					// the second.
					List<WaterTemperatureData> list = new List<WaterTemperatureData>();
					list.AddNotContained(new WaterTemperatureData(318.15, 308.15));
					list.AddNotContained(new WaterTemperatureData(333.15, 323.15));
					list.AddNotContained(new WaterTemperatureData(333.15, 313.15));
					list.AddNotContained(new WaterTemperatureData(343.15, 333.15));
					list.AddNotContained(new WaterTemperatureData(343.15, 323.15));
					list.AddNotContained(new WaterTemperatureData(353.15, 343.15));
					list.AddNotContained(new WaterTemperatureData(353.15, 333.15));
					_allWaterTemperatureData = list;
				}
				return _allWaterTemperatureData;
			}
		}

		public double WaterVolumeFlow => Helper.GetVolumeFlow(_outputWaterPort, Context);

		public double AirStaticPressureDrop => Helper.GetStaticPressureDrop(InletInputPort, InletOutputPort, Context);

		public IEnumerable<HumidityLine> HumidityData => GetHumidityData(Context);

		public object ReportWaterPortDescription => AlvoNor.Products.Helper.WaterPortDescription(Value);

		private FluidType FluidType => Value.Value(AlvoNor.Products.Helper.FluidTypeProperty);

		static WaterHeaterData()
		{
			IProperty property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<WaterHeaterData>("WaterTemperatureData", true, false, new ResourceValue<string>("WaterTemperatureDrop"), null);
			WaterTemperatureDataProperty = property;
			Metadata.Group.SetValue(property.Metadata, new ResourceValue<string>("Group_Technical"), null, null);
			Metadata.IsReadOnly[property.Metadata] = false;
			Metadata.IsReadOnlyValue[property.Metadata] = true;
			Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
			HumidityDataProperty = CreateHumidityDataProperty<WaterHeaterData>();
		}

		public WaterHeaterData(LorsaRa.Products.Product waterHeater, UnitData unitData, bool isComponent)
			: base(waterHeater, unitData, isComponent)
		{
			// Ports are sorted by direction (input or not) and by air or non-air flow; within each
			// group a port is kept only when exactly one matches. Example: two air input ports
			// leave the air inlet port null, and none also gives null.
			IList<IConnectionPort> list = LorsaRa.Products.Helper.Ports(base.Value);
			IEnumerable<IConnectionPort> enumerable = list.Where((IConnectionPort p) => base.Value.IsInput(p) && p.IsAirFlowPort());
			IConnectionPort inletInputPort = ((!enumerable.IsNullOrEmpty() && enumerable.Count() <= 1) ? enumerable.FirstOrDefault() : null);
			enumerable = list.Where((IConnectionPort p) => !base.Value.IsInput(p) && p.IsAirFlowPort());
			IConnectionPort inletOutputPort = ((!enumerable.IsNullOrEmpty() && enumerable.Count() <= 1) ? enumerable.FirstOrDefault() : null);
			SetPorts(inletInputPort, inletOutputPort);
			enumerable = list.Where((IConnectionPort p) => base.Value.IsInput(p) && !p.IsAirFlowPort());
			_inputWaterPort = ((!enumerable.IsNullOrEmpty() && enumerable.Count() <= 1) ? enumerable.FirstOrDefault() : null);
			enumerable = list.Where((IConnectionPort p) => !base.Value.IsInput(p) && !p.IsAirFlowPort());
			_outputWaterPort = ((!enumerable.IsNullOrEmpty() && enumerable.Count() <= 1) ? enumerable.FirstOrDefault() : null);
			// The air inlet input port gets no handler; only the air outlet and both water ports
			// are watched.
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
			((INotifyPropertyChanged)base.Value).PropertyChanged += OnProductPropertyChanged;
			// Runs after the ports are set and before the fluid defaults, so the temperature value
			// is settled before any fluid property is filled in.
			InitializeWaterTemperatureValue();
			InitializeFluidProperties(base.Value);
			UpdateIsAirFlowValid();
		}

		private void OnPortPortPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only properties whose name contains "Flow" matter; any other port change is ignored.
			if (e.PropertyName.Contains("Flow"))
			{
				// An air outlet flow change affects the pressure drop, the humidity line and
				// whether the air flow is valid.
				if (sender == InletOutputPort)
				{
					OnPropertyChanged("AirStaticPressureDrop", null, null);
					OnPropertyChanged("HumidityData", null, null);
					OnPropertyChanged("AirStaticPressureDrop", null, null);
					UpdateIsAirFlowValid();
				}
				else if (sender == _outputWaterPort)
				{
					OnPropertyChanged("WaterVolumeFlow", null, null);
					OnPropertyChanged("WaterPressureGradient", null, null);
				}
			}
		}

		private void OnProductPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string text = e.SinglePropertyName();
			switch (text)
			{
			case "FluidType":
			{
				// Switching to AirWater resets the glycol concentration to zero on the product.
				if (FluidType == FluidType.AirWater)
				{
					base.Value.SetValue(AlvoNor.Products.Helper.GlycolConcentrationProperty, 0.0);
				}
				// The new fluid type is copied onto the input water flow when one exists.
				// Redistribution is skipped while UnitData is regenerating branches.
				Flow flow2 = _inputWaterPort.GetFlow(Context);
				flow2?.SetValue(AlvoNor.Products.Helper.FluidTypeProperty, FluidType);
				if (!UnitData.RegeneratingBranches)
				{
					UnitData.EnqueDistributeFlow();
				}
				break;
			}
			case "GlycolPercentVolume":
			{
				// Copies the product's glycol concentration onto the input water flow, or 0.0 when
				// the product has none; nothing is sent if there is no flow.
				Flow flow = _inputWaterPort.GetFlow(Context);
				if (flow != null)
				{
					if (Value.Contains(AlvoNor.Products.Helper.GlycolConcentrationProperty))
					{
						flow.SetValue(AlvoNor.Products.Helper.GlycolConcentrationProperty, Value.GetValue(AlvoNor.Products.Helper.GlycolConcentrationProperty, true));
					}
					else
					{
						flow.SetValue(AlvoNor.Products.Helper.GlycolConcentrationProperty, 0.0);
					}
					if (!UnitData.RegeneratingBranches)
					{
						UnitData.EnqueDistributeFlow();
					}
				}
				break;
			}
			}
		}

		public void InitializeWaterTemperatureValue()
		{
			WaterTemperatureData waterTemperatureData = WaterTemperatureData;
			IEnumerable<WaterTemperatureData> enumerable = Value.ValidWaterTemperatureData();
			// Equal input and output temperatures are taken as unset. In that case the first valid
			// pair for the product is used, if the product offers any.
			if (waterTemperatureData.InputTemperature == waterTemperatureData.OutputTemperature && !enumerable.IsNullOrEmpty())
			{
				SetWaterTemperaturedata(enumerable.First());
			}
			else
			{
				// Otherwise the current value, possibly taken from the UnitData fallback, is
				// written back through the same path.
				SetWaterTemperaturedata(waterTemperatureData);
			}
		}

		public IEnumerable<HumidityLine> GetHumidityData(string contextId)
		{
			// Yields at most one line, and none when the air flow is invalid; being an iterator,
			// it reads the ports again on each enumeration.
			if (IsAirFlowValid)
			{
				// Colour and inlet flag come from the first branch, which may be null.
				Branch branch = Branches.FirstOrDefault();
				yield return new HumidityLine
				{
					StartHumidity = InletInputPort.GetRelativeHumidity(contextId),
					StartTemperature = InletInputPort.GetTemperature(contextId),
					EndHumidity = InletOutputPort.GetRelativeHumidity(contextId),
					EndTemperature = InletOutputPort.GetTemperature(contextId),
					Color = Helper.GetBranchBrush(branch),
					IsInlet = BaseItem.GetIsInlet(branch),
					Name = GetProductText()
				};
			}
		}

		/// <summary>
		/// Fills missing fluid settings: with no fluid type, it sets AirWater and zero glycol; with
		/// a fluid type but no glycol, it sets zero glycol; when both exist, nothing changes.
		/// </summary>
		public static void InitializeFluidProperties(LorsaRa.Products.Product component)
		{
			if (!component.Contains(AlvoNor.Products.Helper.FluidTypeProperty))
			{
				component.SetValueFast(AlvoNor.Products.Helper.FluidTypeProperty, FluidType.AirWater);
				component.SetValueFast(AlvoNor.Products.Helper.GlycolConcentrationProperty, 0.0);
			}
			else if (!component.Contains(AlvoNor.Products.Helper.GlycolConcentrationProperty))
			{
				component.SetValueFast(AlvoNor.Products.Helper.GlycolConcentrationProperty, 0.0);
			}
		}

		protected override void CreateProperties(IList<IProperty> properties)
		{
			base.CreateProperties(properties);
			IProperty property = null;
			IProperty parentProperty = ValueProperty;
			// Air-side temperature and humidity properties for the current context only.
			properties.Add(InletInputTemperatureProperties[base.Context]);
			properties.Add(InletOutputTemperatureProperties[base.Context]);
			properties.Add(InletInputRelativeHumidityProperties[base.Context]);
			properties.Add(InletOutputRelativeHumidityProperties[base.Context]);
			properties.Add(CreateAirStaticPressureDrop<WaterHeaterData>("AirStaticPressureDrop", null));
			// WaterVolumeFlow and WaterPressureGradient are read-only computed values. The
			// gradient is stored in pascals and shown in kilopascals.
			property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<WaterHeaterData>("WaterVolumeFlow", true, false, null);
			Metadata.Name[property.Metadata] = Resources.WaterVolumeFlow;
			Metadata.Group.SetValue(property.Metadata, new ResourceValue<string>("Computation"), null, null);
			Metadata.Quality[property.Metadata] = LorsaRa.Common.Qualities.SI.Derived.CubicMeterPerSecond;
			Metadata.IsReadOnly[property.Metadata] = true;
			Metadata.NumberFormat[property.Metadata] = "F2";
			properties.Add(property);
			property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<WaterHeaterData>("WaterPressureGradient", true, false, null);
			Metadata.Name[property.Metadata] = Resources.WaterPressureGradient;
			Metadata.Group.SetValue(property.Metadata, new ResourceValue<string>("Computation"), null, null);
			Metadata.Quality[property.Metadata] = LorsaRa.Common.Qualities.SI.Derived.Pascal;
			Metadata.DisplayQuality[property.Metadata] = LorsaRa.Common.Qualities.SI.Derived.Pascal.Multiply(LorsaRa.Common.Qualities.SI.Prefixes.Kilo);
			Metadata.NumberFormat[property.Metadata] = "F2";
			Metadata.IsReadOnly[property.Metadata] = true;
			properties.Add(property);
			// Input power for the current context, shown read-only in kilowatts.
			property = parentProperty.SubProperty(LorsaRa.Products.Helper.ImmediateInputPowerProperty.ForContext(Context).Property.CloneWithForcedMetadata());
			Metadata.Group.SetValue(property.Metadata, new ResourceValue<string>("Computation"), null, null);
			Metadata.NumberFormat[property.Metadata] = "F1";
			Metadata.IsReadOnly[property.Metadata] = true;
			Metadata.DisplayQuality[property.Metadata] = LorsaRa.Common.Qualities.SI.Derived.Watt.Multiply(LorsaRa.Common.Qualities.SI.Prefixes.Kilo);
			properties.Add(property);
			properties.Add(HumidityDataProperty);
			property = parentProperty.SubProperty(AlvoNor.Products.Helper.FluidTypeProperty.Property);
			Metadata.Group.SetValue(property.Metadata, new ResourceValue<string>("Group_Technical"), null, null);
			properties.Add(property);
			property = parentProperty.SubProperty(AlvoNor.Products.Helper.GlycolConcentrationProperty.Property);
			properties.Add(property);
			properties.Add(WaterTemperatureDataProperty);
			properties.Add(BaseItem.CustomComputationProperty);
		}

		protected override void CreateReportProperties(List<IProperty> reportProperties)
		{
			base.CreateReportProperties(reportProperties);
			reportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<WaterHeaterData>("ReportWaterPortDescription", new ResourceValue<string>("WaterPortDescription")));
			reportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<WaterHeaterData>("WaterTemperatureData", new ResourceValue<string>("WaterTemperatureDrop")));
			SubProperty item = BaseItem.ValueProperty.SubProperty(AlvoNor.Products.Helper.FluidTypeProperty.Property);
			ReportProperties.Add(item);
			// The glycol concentration is reported only when it is above zero.
			if (Value.Value(AlvoNor.Products.Helper.GlycolConcentrationProperty) > 0.0)
			{
				ReportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<WaterHeaterData>("Value", true, false, null).SubProperty(AlvoNor.Products.Helper.GlycolConcentrationProperty.Property));
			}
		}

		protected override void CreateContextualProperties(List<IProperty> contextualProperties, string[] contexts)
		{
			// The winter-without-recuperation context is replaced by its direct-evaporation
			// variant in a copied array, so the caller's array is left unchanged. Example: {A,
			// WinterWithoutRecuperation} becomes {A,
			// WinterWithoutRecuperationAndDirectEvaporation}.
			int num = Array.IndexOf(contexts, Contexts.WinterWithoutRecuperationContextId);
			if (num >= 0)
			{
				contexts = contexts.ToArray();
				contexts[num] = Contexts.WinterWithoutRecuperationAndDirectEvaporationId;
			}
			// Air volume flow properties are added only when UnitData has no HVAC unit.
			if (UnitData.HVACUnit == null)
			{
				AddVolumeFlowProperties(contextualProperties, contexts);
			}
			AddInletInputTemperatureProperties(contextualProperties, contexts);
			AddInletInputRelativeHumidityProperties(contextualProperties, contexts);
			AddInletOutputTemperatureProperties(contextualProperties, contexts);
			AddInletOutputRelativeHumidityProperties(contextualProperties, contexts);
			// Input power, water pressure gradient and water volume flow are each added once per
			// context, in context order.
			foreach (string context in contexts)
			{
				contextualProperties.Add(BaseItem.ValueProperty.SubProperty(LorsaRa.Products.Helper.ImmediateInputPowerProperty.ForContext(context).Property));
			}
			AddInletPressureGradients(contextualProperties, contexts, false);
			string[] array = contexts;
			foreach (string contextId in array)
			{
				contextualProperties.Add(new WaterPressureGradientProperty(WaterProcessor, contextId));
			}
			array = contexts;
			foreach (string contextId2 in array)
			{
				// Water volume flow is measured at the output water port.
				contextualProperties.Add(new VolumeFlowProperty(_outputWaterPort, contextId2, new ResourceValue<string>("WaterVolumeFlow")));
			}
		}

		protected override void CreateInvalidStateProperties(List<IProperty> invalidStateProperties)
		{
			// Fluid type, glycol concentration and water temperature are the values checked for an
			// invalid state.
			invalidStateProperties.Add(BaseItem.ValueProperty.SubProperty(AlvoNor.Products.Helper.FluidTypeProperty.Property));
			invalidStateProperties.Add(BaseItem.ValueProperty.SubProperty(AlvoNor.Products.Helper.GlycolConcentrationProperty.Property));
			invalidStateProperties.Add(WaterTemperatureDataProperty);
		}

		protected override BaseItem CreateClone(LorsaRa.Products.Product product, UnitData unitData)
		{
			// Clones are always created as non-components, whatever the source instance was.
			return new WaterHeaterData(product, unitData, isComponent: false);
		}

		private void SetWaterTemperaturedata(WaterTemperatureData value)
		{
			// Uses the same water flow condition tag that the WaterTemperatureData getter falls
			// back to, so a written value is read back.
			UnitData.SetWaterTemperatureData(Value, value, LorsaRa.Physics.Flows.Helper.WaterFlowConditionTag);
		}
	}
}
