/*
 * Builds the report and property-grid data for a direct evaporator product, which has an air side
 * and a liquid side. The constructor sorts the product's ports into a single air inlet and outlet,
 * which go to the base through SetPorts, and a single liquid input and output, kept in private
 * fields. It then subscribes to change events on those ports and fills the report memos. The
 * property-list overrides read the stored ports and the specification's IsReversible flag to
 * decide which entries to add. Flow changes on the subscribed ports are passed on as change
 * notifications for the dependent read-only values.
 */
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Physics.Flows.Connections;

namespace AlvoNor.Core.Report.ProductData
{
	/// <summary>
	/// Report product data of a direct evaporator.
	/// </summary>
	public class DirectEvaporatorData : BaseItem
	{
		#region fields

		/// <summary>
		/// Property for humidity data of an action point.
		/// </summary>
		public static readonly LorsaRa.Common.PropertyDefinitions.IProperty HumidityDataProperty;

		/// <summary>
		/// Liquid input port.
		/// </summary>
		private LorsaRa.Common.Connections.IConnectionPort _inputWaterPort;

		/// <summary>
		/// Liquid output port.
		/// </summary>
		private LorsaRa.Common.Connections.IConnectionPort _outputWaterPort;

		#endregion

		#region constructors

		/// <summary>
		/// Static constructor.
		/// </summary>
		static DirectEvaporatorData()
		{
			// Created once per type, so every instance shares the same humidity-data property
			// object; CreateProperties adds this shared instance to each list.
			HumidityDataProperty = CreateHumidityDataProperty<DirectEvaporatorData>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectEvaporatorData"/> class.
		/// </summary>
		/// <param name="directEvaporator">
		/// Direct evaporator.
		/// </param>
		/// <param name="unitData">
		/// Current unit data.
		/// </param>
		/// <param name="isComponent">
		/// Is this instance a single component?
		/// </param>
		public DirectEvaporatorData(LorsaRa.Products.Product directEvaporator, AlvoNor.Core.Project.UnitData unitData, bool isComponent)
			: base(directEvaporator, unitData, isComponent)
		{
			// Ports are split by two tests, input or not and air flow or not, which gives four
			// groups; each group must hold exactly one port to be used.
			var ports = LorsaRa.Products.Helper.Ports(Value);
			var inputs = ports.Where(p => LorsaRa.Products.Helper.IsInput(Value, p) && p.IsAirFlowPort());
			// A port is taken only if exactly one matches: with no match or with two air inputs,
			// for example, the inlet stays null and later lookups get a null port.
			LorsaRa.Common.Connections.IConnectionPort inletInputPort = inputs.IsNullOrEmpty() || inputs.Count() > 1 ? null : inputs.FirstOrDefault();

			var outputs = ports.Where(p => !LorsaRa.Products.Helper.IsInput(Value, p) && p.IsAirFlowPort());
			LorsaRa.Common.Connections.IConnectionPort inletOutputPort = outputs.IsNullOrEmpty() || outputs.Count() > 1 ? null : outputs.FirstOrDefault();
			// Air ports go to the base class, which exposes them as InletInputPort and
			// InletOutputPort; liquid ports stay private to this class.
			SetPorts(inletInputPort, inletOutputPort);

			// The same selection rule is used for the liquid side: input ports that are not
			// air-flow ports, used only when there is exactly one.
			inputs = ports.Where(p => LorsaRa.Products.Helper.IsInput(Value, p) && !p.IsAirFlowPort());
			_inputWaterPort = inputs.IsNullOrEmpty() || inputs.Count() > 1 ? null : inputs.FirstOrDefault();

			outputs = ports.Where(p => !LorsaRa.Products.Helper.IsInput(Value, p) && !p.IsAirFlowPort());
			_outputWaterPort = outputs.IsNullOrEmpty() || outputs.Count() > 1 ? null : outputs.FirstOrDefault();

			// Each subscription is guarded because any port may be null when its group did not
			// have exactly one member.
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

			if (InletOutputPort != null)
			{
				InletOutputPort.PropertyChanged += OnPortPortPropertyChanged;
			}

			// The memo list holds one or two entries: the first memo only for reversible units,
			// the second always, in that order.
			System.Collections.Generic.List<string> reportMemos = new System.Collections.Generic.List<string>();
			// The direct cast throws InvalidCastException if the product's specification is not a
			// direct-evaporator specification.
			if (((LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)Value.Specification).IsReversible)
			{
				reportMemos.Add(AlvoNor.Core.Properties.Resources.DirectEvaporatorData_ReportMemo1);
			}

			reportMemos.Add(AlvoNor.Core.Properties.Resources.DirectEvaporatorData_ReportMemo2);
			ReportMemo = reportMemos.ToArray();
			// Run last, after the ports are set, so the air-flow validity flag reflects the ports
			// found above; the flow handler runs it again later.
			UpdateIsAirFlowValid();
		}
		#endregion

		#region properties

		/// <summary>
		/// Gets liquid temperature.
		/// </summary>
		public double LiquidTemperature => Helper.GetTemperature(_inputWaterPort, Context);

		/// <summary>
		/// Gets condensation flow.
		/// </summary>
		public double Condensation => Helper.Condesation(InletInputPort, InletOutputPort, Context);

		/// <summary>
		/// Gets the product air static pressure drop.
		/// </summary>
		public double AirStaticPressureDrop => Helper.GetStaticPressureDrop(InletInputPort, InletOutputPort, Context);

		/// <summary>
		/// Gets humidity data.
		/// </summary>
		public System.Collections.Generic.IEnumerable<AlvoNor.Core.HumidityLine> HumidityData => GetHumidityData(Context);

		/// <summary>
		/// Gets report liquid temperature.
		/// </summary>
		public object ReportLiquidTemperature => Helper.FormatTemperature(Helper.GetTemperature(_inputWaterPort, Context));
		#endregion
		#region methods

		/// <summary>
		/// Gets humidity data.
		/// </summary>
		/// <param name="contextId">
		/// Current context id.
		/// </param>
		/// <returns>
		/// Returns humidity data.
		/// </returns>
		public System.Collections.Generic.IEnumerable<AlvoNor.Core.HumidityLine> GetHumidityData(string contextId)
		{
			// Yields one line when air flow is valid and nothing at all otherwise, so callers get
			// an empty sequence rather than null for an invalid flow.
			if (IsAirFlowValid)
			{
				// Only the first branch is used for colour and inlet state; with no branches this
				// is null and is passed on as null.
				var branch = Branches.FirstOrDefault();
				// The line runs from the air inlet state to the air outlet state, temperature and
				// relative humidity at each end, for the given context.
				yield return new HumidityLine
				{
					StartHumidity = Helper.GetRelativeHumidity(InletInputPort, contextId),
					StartTemperature = Helper.GetTemperature(InletInputPort, contextId),
					EndHumidity = Helper.GetRelativeHumidity(InletOutputPort, contextId),
					EndTemperature = Helper.GetTemperature(InletOutputPort, contextId),
					Color = Helper.GetBranchBrush(branch),
					IsInlet = GetIsInlet(branch),
					Name = GetProductText(),
				};
			}
		}

		/// <summary>
		/// Create properties.
		/// </summary>
		/// <param name="properties">
		/// Property list.
		/// </param>
		protected override void CreateProperties(System.Collections.Generic.IList<LorsaRa.Common.PropertyDefinitions.IProperty> properties)
		{
			// Builds the flat list for the single current Context; the order of the Add calls is
			// the order of the entries.
			LorsaRa.Common.PropertyDefinitions.IProperty localProperty = null;
			LorsaRa.Common.PropertyDefinitions.IProperty valuesProperty = ValueProperty;
			// The four air-side temperature and humidity entries are looked up by the current
			// Context key in the base class's per-context collections.
			properties.Add(InletInputTemperatureProperties[Context]);
			properties.Add(InletOutputTemperatureProperties[Context]);
			properties.Add(InletInputRelativeHumidityProperties[Context]);
			properties.Add(InletOutputRelativeHumidityProperties[Context]);
			properties.Add(CreateAirStaticPressureDrop<DirectEvaporatorData>("AirStaticPressureDrop"));

			// liquid temperature
			localProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<DirectEvaporatorData>(
				"LiquidTemperature",
				new LorsaRa.Common.Collections.ResourceValue<string>("LiquidTemperature"));

			// Shown in the technical group with the Kelvin quality and format F0, so a value of
			// 280.4 displays as 280.
			LorsaRa.Common.Metadata.Group[localProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			LorsaRa.Common.Metadata.Quality[localProperty.Metadata] = LorsaRa.Common.Qualities.SI.Base.Kelvin;
			LorsaRa.Common.Metadata.NumberFormat[localProperty.Metadata] = "F0";
			properties.Add(localProperty);

			// condensation temperature
			properties.Add(
				LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
					ValueProperty,
					AlvoNor.Products.Helper.CondensationTemperatureProperty.Property));

			// evaporation temperature
			properties.Add(
				LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
					ValueProperty,
					AlvoNor.Products.Helper.EvaporationTemperatureProperty.Property));

			// cooling medium
			properties.Add(
				LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
					ValueProperty,
					AlvoNor.Products.Helper.CoolingMediumProperty.Property));

			properties.Add(CreateCondensationProperty<DirectEvaporatorData>(new LorsaRa.Common.Collections.ResourceValue<string>("Computation")));
			// Total power is the product's input power for the current context, cloned so that its
			// name, group, format and read-only flag can be set on the clone.
			localProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
				valuesProperty,
				LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(
					LorsaRa.Products.Helper.ImmediateInputPowerProperty.ForContext(Context).Property));
			LorsaRa.Common.Metadata.Group[localProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			LorsaRa.Common.Metadata.Name.SetValue(localProperty.Metadata, new LorsaRa.Common.Collections.ResourceValue<string>("TotalPower"));
			LorsaRa.Common.Metadata.NumberFormat[localProperty.Metadata] = "F1";
			LorsaRa.Common.Metadata.IsReadOnly[localProperty.Metadata] = true;
			// Displayed in kilowatts with one decimal through F1, so an input power the quality
			// converts to 12.34 kW shows as 12.3.
			LorsaRa.Common.Metadata.DisplayQuality[localProperty.Metadata] = LorsaRa.Common.Qualities.SI.Derived.Watt.Multiply(LorsaRa.Common.Qualities.SI.Prefixes.Kilo);
			properties.Add(localProperty);

			// circuit input power
			localProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
				valuesProperty,
				LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(
					AlvoNor.Products.Helper.ImmediatePowerPerSingleCircuitProperty.ForContext(Context).Property));

			properties.Add(localProperty);

			// number of circuits
			localProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
				valuesProperty,
				LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(
					AlvoNor.Products.Helper.NumberOfCircuitsProperty.Property));

			properties.Add(localProperty);

			// perceptible power
			localProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
				valuesProperty,
				AlvoNor.Products.Helper.PerceptiblePowerProperty.ForContext(Context).Property);

			// Perceptible power gets the same one-decimal kilowatt display as total power and is
			// made read-only.
			LorsaRa.Common.Metadata.NumberFormat[localProperty.Metadata] = "F1";
			LorsaRa.Common.Metadata.IsReadOnly[localProperty.Metadata] = true;
			LorsaRa.Common.Metadata.DisplayQuality[localProperty.Metadata] = LorsaRa.Common.Qualities.SI.Derived.Watt.Multiply(LorsaRa.Common.Qualities.SI.Prefixes.Kilo);
			properties.Add(localProperty);

			// humidity data
			properties.Add(HumidityDataProperty);

			// custom computation
			properties.Add(CustomComputationProperty);
		}

		/// <summary>
		/// Create contextual properties.
		/// </summary>
		/// <param name="contextualProperties">
		/// Contextual property list.
		/// </param>
		/// <param name="contexts">
		/// Context.
		/// </param>
		protected override void CreateContextualProperties(System.Collections.Generic.List<LorsaRa.Common.PropertyDefinitions.IProperty> contextualProperties, string[] contexts)
		{
			// Volume-flow entries are added only when there is no enclosing HVAC unit, and they
			// come first whatever the number of contexts.
			if (UnitData.HVACUnit == null)
			{
				AddVolumeFlowProperties(contextualProperties, contexts);
			}

			// With two contexts, index 0 is the summer context and index 1 the winter context;
			// other lengths add nothing past the volume-flow entries.
			if (contexts.Length == 2)
			{
				var contextIdSummer = contexts[0];
				var contextIdWinter = contexts[1];
				var isReversible = ((LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)Value.Specification).IsReversible;
				// Entries are added in pairs, each summer entry followed by its winter one or by
				// EmptyProperty, which keeps two entries per row.
				contextualProperties.Add(
					InletInputTemperatureProperties[contextIdSummer]);

				if (isReversible)
				{
					// Decides whether the winter inlet temperature is shown with the marked
					// format: without an HVAC unit both winter context ids qualify, inside a unit
					// only the one without recuperation does.
					bool forceOutputFormat;
					if (UnitData.HVACUnit == null)
					{
						forceOutputFormat = contextIdWinter == AlvoNor.Core.Contexts.WinterWithoutRecuperationContextId || contextIdWinter == AlvoNor.Core.Contexts.WinterContextId;
					}
					else
					{
						forceOutputFormat = contextIdWinter == AlvoNor.Core.Contexts.WinterWithoutRecuperationContextId;
					}

					if (forceOutputFormat)
					{
						var pTemperature = InletInputTemperatureProperties[contextIdWinter].CloneWithForcedMetadata();
						// The custom format "0 *" rounds to a whole number and appends a literal
						// space and asterisk, so 5.6 displays as "6 *".
						LorsaRa.Common.Metadata.NumberFormat[pTemperature.Metadata] = "0 *";
						contextualProperties.Add(pTemperature);
					}
					else
					{
						contextualProperties.Add(
						InletInputTemperatureProperties[contextIdWinter]);
					}
				}
				else
				{
					// A non-reversible unit has no winter operation, so the placeholder fills the
					// winter slot.
					contextualProperties.Add(LorsaRa.Common.PropertyDefinitions.EmptyProperty.Instance);
				}

				contextualProperties.Add(
					InletInputRelativeHumidityProperties[contextIdSummer]);

				contextualProperties.Add(
					isReversible
						? InletInputRelativeHumidityProperties[contextIdWinter]
						: LorsaRa.Common.PropertyDefinitions.EmptyProperty.Instance);

				contextualProperties.Add(
					InletOutputTemperatureProperties[contextIdSummer]);

				contextualProperties.Add(
					isReversible
						? InletOutputTemperatureProperties[contextIdWinter]
						: LorsaRa.Common.PropertyDefinitions.EmptyProperty.Instance);

				contextualProperties.Add(
					InletOutputRelativeHumidityProperties[contextIdSummer]);

				contextualProperties.Add(
					isReversible
						? InletOutputRelativeHumidityProperties[contextIdWinter]
						: LorsaRa.Common.PropertyDefinitions.EmptyProperty.Instance);

				// Pressure gradients are added only inside an HVAC unit, so that layout has one
				// more pair of entries than the standalone one.
				if (UnitData.HVACUnit != null)
				{
					contextualProperties.Add(new PressureGradientProperty(InletInputPort, InletOutputPort, contextIdSummer));
					contextualProperties.Add(
						isReversible
							? new PressureGradientProperty(InletInputPort, InletOutputPort, contextIdWinter)
							: LorsaRa.Common.PropertyDefinitions.EmptyProperty.Instance);
				}

				// Both power entries are clones renamed to TotalPower, so the summer and winter
				// rows read the same as the single-context total power entry.
				var pInputPowerSummer = LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(
					LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
						ValueProperty,
						LorsaRa.Products.Helper.ImmediateInputPowerProperty.ForContext(contextIdSummer).Property));
				LorsaRa.Common.Metadata.Name.SetValue(pInputPowerSummer.Metadata, new LorsaRa.Common.Collections.ResourceValue<string>("TotalPower"));
				contextualProperties.Add(pInputPowerSummer);
				// The winter clone is built even for non-reversible units but is added only when
				// the unit is reversible.
				var pInputPowerWinter = LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(
					LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
						ValueProperty,
						LorsaRa.Products.Helper.ImmediateInputPowerProperty.ForContext(contextIdWinter).Property));
				LorsaRa.Common.Metadata.Name.SetValue(pInputPowerWinter.Metadata, new LorsaRa.Common.Collections.ResourceValue<string>("TotalPower"));
				contextualProperties.Add(
					isReversible
						? pInputPowerWinter
						: LorsaRa.Common.PropertyDefinitions.EmptyProperty.Instance);
				contextualProperties.Add(
					LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
						ValueProperty,
						AlvoNor.Products.Helper.ImmediatePowerPerSingleCircuitProperty.ForContext(contextIdSummer).Property));

				if (isReversible)
				{
					contextualProperties.Add(
						LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
							ValueProperty,
							AlvoNor.Products.Helper.ImmediatePowerPerSingleCircuitProperty.ForContext(contextIdWinter).Property));
				}
				else
				{
					contextualProperties.Add(LorsaRa.Common.PropertyDefinitions.EmptyProperty.Instance);
				}

				contextualProperties.Add(
					LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
						ValueProperty,
						AlvoNor.Products.Helper.PerceptiblePowerProperty.ForContext(contextIdSummer).Property));

				contextualProperties.Add(
					isReversible
						? LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
						ValueProperty,
						AlvoNor.Products.Helper.PerceptiblePowerProperty.ForContext(contextIdWinter).Property)
						: LorsaRa.Common.PropertyDefinitions.EmptyProperty.Instance);

				contextualProperties.Add(
					new CondensationProperty(InletInputPort, InletOutputPort, contextIdSummer));

				contextualProperties.Add(
					isReversible
						? new CondensationProperty(InletInputPort, InletOutputPort, contextIdWinter)
						: LorsaRa.Common.PropertyDefinitions.EmptyProperty.Instance);
			}
			else if (contexts.Length == 1)
			{
				// With one context no placeholders are needed, and the entries appear in the same
				// order as the summer entries of the two-context layout.
				var contextId = contexts[0];

				contextualProperties.Add(InletInputTemperatureProperties[contextId]);
				contextualProperties.Add(InletInputRelativeHumidityProperties[contextId]);
				contextualProperties.Add(InletOutputTemperatureProperties[contextId]);
				contextualProperties.Add(InletOutputRelativeHumidityProperties[contextId]);
				if (UnitData.HVACUnit != null)
				{
					contextualProperties.Add(new PressureGradientProperty(InletInputPort, InletOutputPort, contextId));
				}

				var pInputPower = LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(
					LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
						ValueProperty,
						LorsaRa.Products.Helper.ImmediateInputPowerProperty.ForContext(contextId).Property));
				LorsaRa.Common.Metadata.Name.SetValue(pInputPower.Metadata, new LorsaRa.Common.Collections.ResourceValue<string>("TotalPower"));
				contextualProperties.Add(pInputPower);
				contextualProperties.Add(
					LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
						ValueProperty,
						AlvoNor.Products.Helper.ImmediatePowerPerSingleCircuitProperty.ForContext(contextId).Property));

				contextualProperties.Add(
					LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
						ValueProperty,
						AlvoNor.Products.Helper.PerceptiblePowerProperty.ForContext(contextId).Property));

				contextualProperties.Add(
					new CondensationProperty(InletInputPort, InletOutputPort, contextId));
			}
		}

		/// <summary>
		/// Create report properties.
		/// </summary>
		/// <param name="properties">
		/// Current property list.
		/// </param>
		protected override void CreateReportProperties(System.Collections.Generic.List<LorsaRa.Common.PropertyDefinitions.IProperty> properties)
		{
			// Shows the formatted liquid temperature from ReportLiquidTemperature instead of the
			// raw double used in the property grid.
			properties.Add(
				LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<DirectEvaporatorData>(
					"ReportLiquidTemperature",
					new LorsaRa.Common.Collections.ResourceValue<string>("LiquidTemperature")));

			properties.Add(
				LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
					ValueProperty,
					AlvoNor.Products.Helper.CondensationTemperatureProperty.Property));

			properties.Add(
				LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
					ValueProperty,
					AlvoNor.Products.Helper.EvaporationTemperatureProperty.Property));

			properties.Add(
				LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
					ValueProperty,
					AlvoNor.Products.Helper.CoolingMediumProperty.Property));

			// is reversible.
			properties.Add(
				LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
					ValueProperty,
					LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification.IsReversibleProperty));

			// number of circuits.
			properties.Add(
				LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
					ValueProperty,
					AlvoNor.Products.Helper.NumberOfCircuitsProperty.Property));

			// The base class's report entries are requested last, after the evaporator-specific
			// entries have been added to the list.
			base.CreateReportProperties(properties);
		}

		/// <summary>
		/// Create empty clone.
		/// </summary>
		/// <param name="product">
		/// Direct evaporator.
		/// </param>
		/// <param name="unitData">
		/// Current unit data.
		/// </param>
		/// <returns>
		/// Returns a new instance of <see cref="DirectEvaporatorData"/>.
		/// </returns>
		protected override BaseItem CreateClone(LorsaRa.Products.Product product, AlvoNor.Core.Project.UnitData unitData)
		{
			// The clone is built from the given product and unit data with isComponent false, so
			// it runs the full constructor again: port selection, subscriptions and memos.
			return new DirectEvaporatorData(product, unitData, false);
		}

		/// <summary>
		/// On port port property changed.
		/// </summary>
		/// <param name="sender">
		/// Water or room side port.
		/// </param>
		/// <param name="e">
		/// Event args
		/// </param>
		private void OnPortPortPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Matches any property name that contains "Flow" as a substring; changes to other
			// properties are ignored.
			if (e.PropertyName.Contains("Flow"))
			{
				// An outlet air flow change affects humidity, condensation, pressure drop and the
				// property list, so all of these are notified and the air-flow validity flag is
				// recomputed.
				if (sender == InletOutputPort)
				{
					OnPropertyChanged("WaterVolumeFlow");
					OnPropertyChanged("WaterPressureGradient");
					OnPropertyChanged("HumidityData");
					OnPropertyChanged("Condensation");
					OnPropertyChanged("AirStaticPressureDrop");
					OnPropertyChanged("Properties");
					UpdateIsAirFlowValid();
				}
				else if (sender == _inputWaterPort || sender == _outputWaterPort)
				{
					// A liquid port flow change only notifies the water volume flow and water
					// pressure gradient values.
					OnPropertyChanged("WaterVolumeFlow");
					OnPropertyChanged("WaterPressureGradient");
				}
			}
		}
		#endregion
	}
}
