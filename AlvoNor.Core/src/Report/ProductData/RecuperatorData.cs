/*
 * Builds the report and property-grid view of a heat recuperator product that carries two air
 * paths, an inlet side and an exhaust side. The constructor picks one input and one output port
 * per side from the product's ports and subscribes to their changes, so flow updates are passed on
 * as change notifications for the computed values. Pressure drops, condensation, humidity lines
 * and dry heat-recovery efficiency are read from those ports and the connections between them, for
 * the current context or for fixed summer and winter contexts. The property-building overrides add
 * per-context entries, include optional ones only when the product holds them, and relabel several
 * entries when the type is PartialCounterFlow, which the code treats as rotational.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using AlvoNor.Products.G3.DuoventCompactRV2018;
using AlvoNor.Products.G3.DuoventCompactRVTOP;
using AlvoNor.Products.G3.DuoventModularRV;
using AlvoNor.Products.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

using A = LorsaRa;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;
using ProductHelper = AlvoNor.Products.Helper;
using RecuperatorType = LorsaRa.Products.HVAC.Components.Recuperator.Type;

namespace AlvoNor.Core.Report.ProductData
{
	/// <summary>
	/// Report item for one recuperator product; the base class supplies Value, Context, the port
	/// properties and the shared per-context property tables used below.
	/// </summary>
	public class RecuperatorData: BaseItem
	{
		public RecuperatorData(Product recuperator, UnitData unitData, bool isComponent)
			: base(recuperator, unitData, isComponent)
		{
			// Ports are read once here; later port changes on the product are not picked up, only
			// property changes on the four ports chosen below.
			IList<IConnectionPort> ports = Value.Ports();

			// Inlet-side candidates are the air inlet flow ports, split by the product's own
			// IsInput answer. A side gets a port only when exactly one candidate matches: zero
			// matches or two or more give null. For example two input-direction inlet ports leave
			// the inlet input port null.
			var rotaryPorts = ports.Where(p => p.IsAirInletFlowPort());
			var inputPorts = rotaryPorts.IsNullOrEmpty() ? null : rotaryPorts.Where(p => Value.IsInput(p));
			var outputPorts = rotaryPorts.IsNullOrEmpty() ? null : rotaryPorts.Where(p => !Value.IsInput(p));
			IConnectionPort inlet_Input = inputPorts.IsNullOrEmpty() || inputPorts.Count() > 1 ? null : inputPorts.FirstOrDefault();
			IConnectionPort inlet_Output = outputPorts.IsNullOrEmpty() || outputPorts.Count() > 1 ? null : outputPorts.FirstOrDefault();
			this.SetPorts(inlet_Input, inlet_Output);

			// Exhaust-side candidates are the air outlet flow ports, split by direction and
			// narrowed to a single port in the same way as the inlet side.
			var exhaustRotaryPorts = ports.Where(p => p.IsAirOutletFlowPort());
			var exhaustInputPorts = rotaryPorts.IsNullOrEmpty() ? null : exhaustRotaryPorts.Where(p => Value.IsInput(p));
			var exhaustOutputPorts = rotaryPorts.IsNullOrEmpty() ? null : exhaustRotaryPorts.Where(p => !Value.IsInput(p));
			IConnectionPort exhaust_Input = exhaustInputPorts.IsNullOrEmpty() || exhaustInputPorts.Count() > 1 ? null : exhaustInputPorts.FirstOrDefault();
			IConnectionPort exhaust_Output = exhaustOutputPorts.IsNullOrEmpty() || exhaustOutputPorts.Count() > 1 ? null : exhaustOutputPorts.FirstOrDefault();
			this.SetExhaustPorts(exhaust_Input, exhaust_Output);

			// Subscribing on all four ports requires that each side resolved to exactly one port;
			// the handler maps each port to the computed properties that depend on it.
			this.InletInputPort.PropertyChanged += this.OnPortPropertyChanged;
			this.InletOutputPort.PropertyChanged += this.OnPortPropertyChanged;
			this.ExhaustInputPort.PropertyChanged += this.OnPortPropertyChanged;
			this.ExhaustOutputPort.PropertyChanged += this.OnPortPropertyChanged;
		}

		/// <summary>
		/// Lazily built humidity lines for the current context; empty when the air flow is not
		/// valid.
		/// </summary>
		public IEnumerable<HumidityLine> HumidityData
		{
			get { return this.GetHumidityData(Context); }
		}

		/// <summary>
		/// Created in the static constructor, so it is set before any instance adds it in
		/// CreateProperties.
		/// </summary>
		public static readonly IProperty HumidityDataProperty;

		/// <summary>
		/// Condensation on whichever side is being cooled, for the current context.
		/// </summary>
		public double Condensation
		{
			get { return this.GetCondensation(Context); }
		}

		/// <summary>
		/// Pressure drop between the inlet input and inlet output ports; the exhaust variant below
		/// uses the exhaust ports the same way.
		/// </summary>
		public double AirInletStaticPressureDrop
		{
			get { return Helper.GetStaticPressureDrop(InletInputPort, InletOutputPort, Context); }
		}

		public double AirExhaustStaticPressureDrop
		{
			get { return Helper.GetStaticPressureDrop(ExhaustInputPort, ExhaustOutputPort, Context); }
		}

		/// <summary>
		/// Uses the unit's current context rather than this item's Context, unlike the neighbouring
		/// computed properties.
		/// </summary>
		public double HeatRecoveryEfficiencyWithoutCondesation
		{
			get { return this.GetHeatRecoveryEfficiencyWithoutCondesation(UnitData.CurrentContext); }
		}

		/// <summary>
		/// The Report properties pin the context to the fixed summer or winter id and return
		/// formatted values, so they stay the same whichever context is current.
		/// </summary>
		public object ReportSummerHeatRecoveryEfficiencyWithoutCondesation
		{
			get { return Helper.FormatHeatRecoveryEfficiency(GetHeatRecoveryEfficiencyWithoutCondesation(Contexts.SummerContextId)); }
		}

		public object ReportSummerAirInletStaticPressureDrop
		{
			get { return Helper.FormatPressure(Helper.GetStaticPressureDrop(InletInputPort, InletOutputPort, Contexts.SummerContextId)); }
		}

		public object ReportSummerAirExhaustStaticPressureDrop
		{
			get { return Helper.FormatPressure(Helper.GetStaticPressureDrop(ExhaustInputPort, ExhaustOutputPort, Contexts.SummerContextId)); }
		}
		public object ReportWinterAirInletStaticPressureDrop
		{
			get { return Helper.FormatPressure(Helper.GetStaticPressureDrop(InletInputPort, InletOutputPort, Contexts.WinterContextId)); }
		}

		public object ReportWinterAirExhaustStaticPressureDrop
		{
			get { return Helper.FormatPressure(Helper.GetStaticPressureDrop(ExhaustInputPort, ExhaustOutputPort, Contexts.WinterContextId)); }
		}

		public object ReportWinterHeatRecoveryEfficiencyWithoutCondesation
		{
			get { return Helper.FormatHeatRecoveryEfficiency(GetHeatRecoveryEfficiencyWithoutCondesation(Contexts.WinterContextId)); }
		}

		/// <summary>
		/// PartialCounterFlow is shown with the rotational text; see RecuperatorTypeToText.
		/// </summary>
		public object ReportRecuperatorType
		{
			get { return RecuperatorTypeToText(ProductHelper.RecuperatorType(this.Value)); }
		}

		public object ReportHasBypass
		{
			get
			{
				// Expects the specification to be the recuperator Specification; the cast yields
				// null for any other type and the property access would then throw.
				return (Value.Specification as A.Products.HVAC.Components.Recuperator.Specification).HasBypass ? A.Common.Properties.Resources.Yes : A.Common.Properties.Resources.No;
			}
		}

		/// <summary>
		/// Iterator method: nothing is evaluated until enumeration, and when the air flow is not
		/// valid the sequence is empty rather than null.
		/// </summary>
		public IEnumerable<HumidityLine> GetHumidityData(string contextId)
		{
			if (this.IsAirFlowValid)
			{
				// The inlet line runs from the inlet input state to the inlet output state and
				// takes the colour of the first branch.
				yield return new HumidityLine
				{
					StartHumidity = Helper.GetRelativeHumidity(InletInputPort, contextId),
					StartTemperature = Helper.GetTemperature(InletInputPort, contextId),
					EndHumidity = Helper.GetRelativeHumidity(InletOutputPort, contextId),
					EndTemperature = Helper.GetTemperature(InletOutputPort, contextId),
					Color = Helper.GetBranchBrush(Branches.FirstOrDefault()),
					IsInlet = true,
					Name = GetProductText()
				};

				// The exhaust line takes the second branch's colour, so enumerating this far needs
				// at least two branches; ElementAt throws otherwise.
				yield return new HumidityLine
				{
					StartHumidity = Helper.GetRelativeHumidity(ExhaustInputPort, contextId),
					StartTemperature = Helper.GetTemperature(ExhaustInputPort, contextId),
					EndHumidity = Helper.GetRelativeHumidity(ExhaustOutputPort, contextId),
					EndTemperature = Helper.GetTemperature(ExhaustOutputPort, contextId),
					Color = Helper.GetBranchBrush(Branches.ElementAt(1)),
					IsInlet = false,
					Name = GetProductText()
				};
			}
		}

		/// <summary>
		/// The base tables hold one property per context; every one of them gets a resource name
		/// registered for RecuperatorData, so a context added to the tables later would not be
		/// renamed.
		/// </summary>
		static RecuperatorData()
		{
			foreach (IProperty property in BaseItem.InletInputTemperatureProperties.Values)
			{
				Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>("InletInputTemperature"), typeof(RecuperatorData), null);
			}
			foreach (IProperty property in BaseItem.InletOutputTemperatureProperties.Values)
			{
				Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>("InletOutputTemperature"), typeof(RecuperatorData), null);
			}
			foreach (IProperty property in BaseItem.ExhaustInputTemperatureProperties.Values)
			{
				Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>("ExhaustInputTemperature"), typeof(RecuperatorData), null);
			}
			foreach (IProperty property in BaseItem.ExhaustOutputTemperatureProperties.Values)
			{
				Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>("ExhaustOutputTemperature"), typeof(RecuperatorData), null);
			}
			foreach (IProperty property in BaseItem.InletInputRelativeHumidityProperties.Values)
			{
				Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>("InletInputRelativeHumidity"), typeof(RecuperatorData), null);
			}
			foreach (IProperty property in BaseItem.InletOutputRelativeHumidityProperties.Values)
			{
				Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>("InletOutputRelativeHumidity"), typeof(RecuperatorData), null);
			}
			foreach (IProperty property in BaseItem.ExhaustInputRelativeHumidityProperties.Values)
			{
				Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>("ExhaustInputRelativeHumidity"), typeof(RecuperatorData), null);
			}
			foreach (IProperty property in BaseItem.ExhaustOutputRelativeHumidityProperties.Values)
			{
				Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>("ExhaustOutputRelativeHumidity"), typeof(RecuperatorData), null);
			}
			// Must follow the renaming above and must exist before CreateProperties runs, which
			// the static constructor guarantees.
			RecuperatorData.HumidityDataProperty = BaseItem.CreateHumidityDataProperty<RecuperatorData>();
		}

		/// <summary>
		/// Maps the known types to localized text; PartialCounterFlow uses the rotational resource,
		/// and any other value falls back to the enum member's name.
		/// </summary>
		public static string RecuperatorTypeToText(RecuperatorType type)
		{
			switch (type)
			{
				case RecuperatorType.CrossPlate:
					return AlvoNor.Products.Properties.Resources.RecuperatorTypeCrossPlate;

				case RecuperatorType.CounterFlow:
					return AlvoNor.Products.Properties.Resources.RecuperatorTypeCounterFlow;

				case RecuperatorType.PartialCounterFlow:
					return AlvoNor.Products.Properties.Resources.RecuperatorTypeRotational;

				default:
					return type.ToString();
			}
		}

		/// <summary>
		/// Adds the type row, then a bypass row whose value is the Yes or No text; its label is the
		/// linear power regulation text for PartialCounterFlow and the bypass text otherwise.
		/// </summary>
		protected override void CreateReportProperties(List<IProperty> reportProperties)
		{
			reportProperties.Add(PropertyHelper.PropertyOfReadOnly<RecuperatorData>("ReportRecuperatorType", new ResourceValue<string>("Type"), null));
			if ((Value.Specification as A.Products.HVAC.Components.Recuperator.Specification).Data.Type == RecuperatorType.PartialCounterFlow)
				reportProperties.Add(PropertyHelper.PropertyOfReadOnly<RecuperatorData>("ReportHasBypass", new ResourceValue<string>("LinearPowerRegulation"), null));
			else
				reportProperties.Add(PropertyHelper.PropertyOfReadOnly<RecuperatorData>("ReportHasBypass", new ResourceValue<string>("HasBypass_Text"), null));

			// Only the three listed product families get configuration and sealing rows; each is a
			// sub-property path Value, then Specification, then that family's property. Other
			// specifications add nothing here.
			if (Value.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Recuperator.Specification)
			{
				this.ReportProperties.Add(PropertyHelper.SubProperty(PropertyHelper.SubProperty(ValueProperty, Product.SpecificationProperty), AlvoNor.Products.G3.DuoventCompactRV2018.Recuperator.Specification.ConfigurationProperty));
				this.ReportProperties.Add(PropertyHelper.SubProperty(PropertyHelper.SubProperty(ValueProperty, Product.SpecificationProperty), AlvoNor.Products.G3.DuoventCompactRV2018.Recuperator.Specification.SealingProperty));
			}
			else if (Value.Specification is AlvoNor.Products.G3.DuoventModularRV.Recuperator.Specification)
			{
				this.ReportProperties.Add(PropertyHelper.SubProperty(PropertyHelper.SubProperty(ValueProperty, Product.SpecificationProperty), AlvoNor.Products.G3.DuoventModularRV.Recuperator.Specification.ConfigurationProperty));
				this.ReportProperties.Add(PropertyHelper.SubProperty(PropertyHelper.SubProperty(ValueProperty, Product.SpecificationProperty), AlvoNor.Products.G3.DuoventModularRV.Recuperator.Specification.SealingProperty));
			}
			else if (Value.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator.Specification)
			{
				this.ReportProperties.Add(PropertyHelper.SubProperty(PropertyHelper.SubProperty(ValueProperty, Product.SpecificationProperty), AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator.Specification.ConfigurationProperty));
				this.ReportProperties.Add(PropertyHelper.SubProperty(PropertyHelper.SubProperty(ValueProperty, Product.SpecificationProperty), AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator.Specification.SealingProperty));
			}
			// Base properties are appended after the ones added here, so the recuperator rows come
			// first in the list.
			base.CreateReportProperties(reportProperties);
		}
		/// <summary>
		/// Base properties come first here, the reverse of CreateReportProperties.
		/// </summary>
		protected override void CreateProperties(IList<IProperty> properties)
		{
			base.CreateProperties(properties);
			// Read once and used both to drop the without-condensation effectivity and to trigger
			// the final relabelling.
			bool isRotational = (Value.Specification as A.Products.HVAC.Components.Recuperator.Specification).Data.Type == RecuperatorType.PartialCounterFlow;
			IProperty valueProperty = ValueProperty;

			// All eight temperature and humidity entries are taken from the shared base tables for
			// this item's Context.
			properties.Add(InletInputTemperatureProperties[Context]);
			properties.Add(InletOutputTemperatureProperties[Context]);
			properties.Add(ExhaustInputTemperatureProperties[Context]);
			properties.Add(ExhaustOutputTemperatureProperties[Context]);
			properties.Add(InletInputRelativeHumidityProperties[Context]);
			properties.Add(InletOutputRelativeHumidityProperties[Context]);
			properties.Add(ExhaustInputRelativeHumidityProperties[Context]);
			properties.Add(ExhaustOutputRelativeHumidityProperties[Context]);
			properties.Add(PropertyHelper.SubProperty(valueProperty, ProductHelper.ImmediateRecuperationEffectivityProperty.ForContext(Context).Property));

			if (!isRotational)
			{
				properties.Add(PropertyHelper.SubProperty(ValueProperty, ProductHelper.ImmediateRecuperationEffectivityWithoutCondensationProperty.ForContext(Context).Property));
			}
			// Humidity and energy efficiency are optional: each is added only when the product
			// already contains that dynamic property for the context.
			DynamicProperty dynamicProperty = ProductHelper.ImmediateHumidityEffectivityProperty.ForContext(Context);
			if (Value.Contains(dynamicProperty))
			{
				properties.Add(PropertyHelper.SubProperty(valueProperty, dynamicProperty.Property));
			}
			dynamicProperty = ProductHelper.ImmediateEnergyEfficiencyProperty.ForContext(Context);
			if (Value.Contains(dynamicProperty))
			{
				properties.Add(PropertyHelper.SubProperty(valueProperty, dynamicProperty.Property));
			}
			properties.Add(PropertyHelper.SubProperty(valueProperty, ProductHelper.ImmediateEnergyEfficiencyClassProperty.ForContext(Context).Property));
			properties.Add(PropertyHelper.SubProperty(valueProperty, ProductHelper.ImmediateInletHeatRecoveryDryProperty.ForContext(Context).Property));
			properties.Add(PropertyHelper.SubProperty(valueProperty, ProductHelper.ImmediateInletHeatRecoveryWetProperty.ForContext(Context).Property));
			// Condensation comes from the product when it has the outlet value; otherwise a
			// property computed by this class is added, relabelled as humidity transfer for
			// PartialCounterFlow.
			DynamicProperty condensationProperty = ProductHelper.ImmediateOutletWaterCondensationProperty.ForContext(Context);
			if (Value.Contains(condensationProperty))
			{
				properties.Add(PropertyHelper.SubProperty(valueProperty, condensationProperty.Property));
			}
			else
			{
				IProperty outletCondensation = BaseItem.CreateCondensationProperty<RecuperatorData>(new ResourceValue<string>("Outlet"));
				if ((Value.Specification as A.Products.HVAC.Components.Recuperator.Specification).Data.Type == RecuperatorType.PartialCounterFlow)
				{
					Metadata.Name.SetValue(outletCondensation.Metadata, new ResourceValue<string>("HumidityTransfer"), null, null);
				}
				properties.Add(outletCondensation);
			}
			properties.Add(HumidityDataProperty);
			// Pressure drop rows appear only when some inlet connection carries a pressure
			// characteristic.
			if (AddPressureDropProperties)
			{
				properties.Add(BaseItem.CreateAirStaticPressureDrop<RecuperatorData>("AirInletStaticPressureDrop", string.Format("{0} - {1}", A.Physics.Properties.Resources.StaticPressureDrop, AlvoNor.Products.Properties.Resources.Inlet)));
				properties.Add(BaseItem.CreateAirStaticPressureDrop<RecuperatorData>("AirExhaustStaticPressureDrop", string.Format("{0} - {1}", A.Physics.Properties.Resources.StaticPressureDrop, AlvoNor.Products.Properties.Resources.Outlet)));
			}
			// Must run last because it scans the whole list by path and replaces matching entries
			// in place.
			if (isRotational)
			{
				EnsureRotationalRecuperatorPropertyNames(properties);
			}
		}

		/// <summary>
		/// Builds side-by-side entries for several contexts; each quantity is added as a group with
		/// one entry per context, in the order of the contexts array.
		/// </summary>
		protected override void CreateContextualProperties(List<IProperty> contextualProperties, string[] contexts)
		{
			IProperty property;
			bool isRotational = (Value.Specification as A.Products.HVAC.Components.Recuperator.Specification).Data.Type == RecuperatorType.PartialCounterFlow;
			// Inlet-side rows come from base helpers; the exhaust-side rows below are built inline
			// from the same kind of per-context tables.
			AddInletInputTemperatureProperties(contextualProperties, contexts);
			AddInletInputRelativeHumidityProperties(contextualProperties, contexts);
			AddInletOutputTemperatureProperties(contextualProperties, contexts);
			AddInletOutputRelativeHumidityProperties(contextualProperties, contexts);
			foreach (string context in contexts)
			{
				contextualProperties.Add(ExhaustInputTemperatureProperties[context]);
			}
			foreach (string context in contexts)
			{
				contextualProperties.Add(ExhaustInputRelativeHumidityProperties[context]);
			}
			foreach (string context in contexts)
			{
				contextualProperties.Add(ExhaustOutputTemperatureProperties[context]);
			}
			foreach (string context in contexts)
			{
				contextualProperties.Add(ExhaustOutputRelativeHumidityProperties[context]);
			}
			foreach (string context in contexts)
			{
				contextualProperties.Add(PropertyHelper.SubProperty(ValueProperty, ProductHelper.ImmediateRecuperationEffectivityProperty.ForContext(context).Property));
			}
			if (!isRotational)
			{
				foreach (string context in contexts)
				{
					contextualProperties.Add(PropertyHelper.SubProperty(ValueProperty, ProductHelper.ImmediateRecuperationEffectivityWithoutCondensationProperty.ForContext(context).Property));
				}
			}
			// Everything after this point pairs a first and second context, so with any other
			// count, for example one or three, the method stops here and the rotational
			// relabelling at the end is skipped too.
			if (contexts.Length != 2)
			{
				return;
			}

			string firstContext = contexts[0];
			string secondContext = contexts[1];
			// Presence is tested only on the first context; when it is there the second context's
			// entry is added as well.
			DynamicProperty dynamicProperty = ProductHelper.ImmediateHumidityEffectivityProperty.ForContext(firstContext);
			if (Value.Contains(dynamicProperty))
			{
				property = PropertyHelper.SubProperty(ValueProperty, dynamicProperty.Property);
				contextualProperties.Add(property);
				property = PropertyHelper.SubProperty(ValueProperty, ProductHelper.ImmediateHumidityEffectivityProperty.ForContext(secondContext).Property);
				contextualProperties.Add(property);
			}
			DynamicProperty firstCondensation = ProductHelper.ImmediateOutletWaterCondensationProperty.ForContext(firstContext);
			DynamicProperty secondCondensation = ProductHelper.ImmediateOutletWaterCondensationProperty.ForContext(secondContext);
			// Product-supplied condensation is used only when both contexts have it; otherwise two
			// computed properties are added.
			if (Value.Contains(firstCondensation) && Value.Contains(secondCondensation))
			{
				contextualProperties.Add(PropertyHelper.SubProperty(ValueProperty, firstCondensation.Property));
				contextualProperties.Add(PropertyHelper.SubProperty(ValueProperty, secondCondensation.Property));
			}
			else
			{
				// The computed fallback binds the inlet-side property to the first context and the
				// exhaust-side property to the second, and tags them with the Inlet and Outlet
				// groups.
				property = new CondensationProperty(InletInputPort, InletOutputPort, firstContext);
				Metadata.Group.SetValue(property.Metadata, new ResourceValue<string>("Inlet"), null, null);
				if (isRotational)
				{
					Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>("HumidityTransfer"), null, null);
				}
				contextualProperties.Add(property);
				property = new CondensationProperty(ExhaustInputPort, ExhaustOutputPort, secondContext);
				Metadata.Group.SetValue(property.Metadata, new ResourceValue<string>("Outlet"), null, null);
				if (isRotational)
				{
					Metadata.Name.SetValue(property.Metadata, new ResourceValue<string>("HumidityTransfer"), null, null);
				}
				contextualProperties.Add(property);
			}
			// These pressure drop rows are bound to the fixed summer and winter ids through the
			// Report properties, not to the contexts passed in.
			if (AddPressureDropProperties)
			{
				property = PropertyHelper.PropertyOf<RecuperatorData>("ReportSummerAirInletStaticPressureDrop", true, false, null);
				Metadata.Name[property.Metadata] = string.Format("{0} - {1}", A.Physics.Properties.Resources.StaticPressureDrop, AlvoNor.Products.Properties.Resources.Inlet);
				Metadata.IsReadOnly[property.Metadata] = true;
				contextualProperties.Add(property);
				property = PropertyHelper.PropertyOf<RecuperatorData>("ReportWinterAirInletStaticPressureDrop", true, false, null);
				Metadata.Name[property.Metadata] = string.Format("{0} - {1}", A.Physics.Properties.Resources.StaticPressureDrop, AlvoNor.Products.Properties.Resources.Inlet);
				Metadata.IsReadOnly[property.Metadata] = true;
				contextualProperties.Add(property);
				property = PropertyHelper.PropertyOf<RecuperatorData>("ReportSummerAirExhaustStaticPressureDrop", true, false, null);
				Metadata.Name[property.Metadata] = string.Format("{0} - {1}", A.Physics.Properties.Resources.StaticPressureDrop, AlvoNor.Products.Properties.Resources.Outlet);
				Metadata.IsReadOnly[property.Metadata] = true;
				contextualProperties.Add(property);
				property = PropertyHelper.PropertyOf<RecuperatorData>("ReportWinterAirExhaustStaticPressureDrop", true, false, null);
				Metadata.Name[property.Metadata] = string.Format("{0} - {1}", A.Physics.Properties.Resources.StaticPressureDrop, AlvoNor.Products.Properties.Resources.Outlet);
				Metadata.IsReadOnly[property.Metadata] = true;
				contextualProperties.Add(property);
			}
			// As with humidity effectivity, only the first context is checked before both entries
			// are added.
			dynamicProperty = ProductHelper.ImmediateEnergyEfficiencyProperty.ForContext(firstContext);
			if (Value.Contains(dynamicProperty))
			{
				contextualProperties.Add(PropertyHelper.SubProperty(ValueProperty, dynamicProperty.Property));
				contextualProperties.Add(PropertyHelper.SubProperty(ValueProperty, ProductHelper.ImmediateEnergyEfficiencyProperty.ForContext(secondContext).Property));
			}
			foreach (string context in contexts)
			{
				contextualProperties.Add(PropertyHelper.SubProperty(ValueProperty, ProductHelper.ImmediateEnergyEfficiencyClassProperty.ForContext(context).Property));
			}
			foreach (string context in contexts)
			{
				contextualProperties.Add(PropertyHelper.SubProperty(ValueProperty, ProductHelper.ImmediateInletHeatRecoveryDryProperty.ForContext(context).Property));
			}
			foreach (string context in contexts)
			{
				contextualProperties.Add(PropertyHelper.SubProperty(ValueProperty, ProductHelper.ImmediateInletHeatRecoveryWetProperty.ForContext(context).Property));
			}
			// Applied to the whole list, including entries added by the base helpers at the top.
			if (isRotational)
			{
				EnsureRotationalRecuperatorPropertyNames(contextualProperties);
			}
		}
		/// <summary>
		/// True when any connection between the inlet input and inlet output ports carries a
		/// pressure characteristic; the exhaust side is not checked.
		/// </summary>
		private bool AddPressureDropProperties
		{
			get
			{
				return this.InletInputPort.ConnectionsBetweenPorts(this.InletOutputPort).Any(c => c.GetCharacteristic<LorsaRa.Physics.Flows.Characteristics.Pressure.ICharacteristic>() != null);
			}
		}

		/// <summary>
		/// Walks the connections between the inlet ports and uses the first one that has a
		/// recuperation characteristic. If that characteristic is not an effectivity
		/// characteristic, or the input has no flow in the context, the result is 0. When the state
		/// 0.5 is valid, the effectivity curve for that state is evaluated at the input volume
		/// flow; otherwise the loop moves on to the next connection. With no usable connection the
		/// result is 0.
		/// </summary>
		private double GetHeatRecoveryEfficiencyWithoutCondesation(string context)
		{
			foreach (IConnection connection in this.InletInputPort.ConnectionsBetweenPorts(this.InletOutputPort))
			{
				LorsaRa.Physics.Flows.Characteristics.Recuperation.ICharacteristic characteristic = connection.GetCharacteristic<LorsaRa.Physics.Flows.Characteristics.Recuperation.ICharacteristic>();
				if (characteristic != null)
				{
					var effectivityCharacteristic = characteristic as LorsaRa.Physics.Flows.Characteristics.Recuperation.IEffectivityCharacteristic;
					if (effectivityCharacteristic == null)
					{
						return 0.0;
					}
					var inputFlow = connection.Input.GetFlow(context);
					if (inputFlow == null)
					{
						return 0.0;
					}
					if (effectivityCharacteristic.ValidStates.Contains(0.5))
					{
						return effectivityCharacteristic
							.VolumeFlowToEffectivity(0.5, inputFlow, connection.Output.GetFlow(context))
							.Evaluate(inputFlow.VolumeFlow());
					}
				}
			}
			return 0.0;
		}

		/// <summary>
		/// Condensation is taken from the side whose air is cooled: inlet 25 to 20 degrees gives
		/// the inlet side, while inlet -5 to 15 degrees, or equal temperatures, gives the exhaust
		/// side.
		/// </summary>
		private double GetCondensation(string contextId)
		{
			var inletTemperature = Helper.GetTemperature(InletInputPort, contextId);
			var outletTemperature = Helper.GetTemperature(InletOutputPort, contextId);
			if (inletTemperature > outletTemperature)
				return Helper.Condesation(InletInputPort, InletOutputPort, contextId);
			return Helper.Condesation(ExhaustInputPort, ExhaustOutputPort, contextId);
		}

		/// <summary>
		/// Reacts to any property name containing "Flow" as a substring. Each inlet port and the
		/// exhaust output port raises its own dependent value; a change on any of the four ports
		/// also raises humidity data and condensation.
		/// </summary>
		private void OnPortPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			if (args.PropertyName.Contains("Flow"))
			{
				if (sender == InletInputPort)
				{
					this.OnPropertyChanged(nameof(HeatRecoveryEfficiencyWithoutCondesation));
				}
				else if (sender == InletOutputPort)
				{
					this.OnPropertyChanged(nameof(AirInletStaticPressureDrop));
				}
				else if (sender != ExhaustInputPort && sender == ExhaustOutputPort)
				{
					this.OnPropertyChanged(nameof(AirExhaustStaticPressureDrop));
				}
				this.OnPropertyChanged(nameof(HumidityData));
				this.OnPropertyChanged(nameof(Condensation));
			}
		}

		/// <summary>
		/// Gives PartialCounterFlow rows their regeneration wording; each call renames every entry
		/// whose path contains the given part.
		/// </summary>
		private static void EnsureRotationalRecuperatorPropertyNames(IList<IProperty> properties)
		{
			EnsurePropertyName(properties, "ImmediateInletHeatRecoveryDry", "RegenerationPowerWithoutCondensation");
			EnsurePropertyName(properties, "ImmediateRecuperationEffectivity", "ImmediateRegeneration_efficiency");
			EnsurePropertyName(properties, "ImmediateHumidityEffectivity", "ImmediateHumidityRegeneration_efficiency");
			EnsurePropertyName(properties, "ImmediateInletHeatRecoveryDry", "RegenerationPowerWithoutCondensation");
			EnsurePropertyName(properties, "ImmediateInletHeatRecoveryWet", "RegenerationPower");
		}

		/// <summary>
		/// Matching is by substring, so one part can rename several entries, for example the same
		/// quantity in each context. The name is set on the object returned by
		/// CloneWithForcedMetadata, which replaces the entry at the same index, so list order and
		/// count are kept; entries with a null path are skipped.
		/// </summary>
		private static void EnsurePropertyName(IList<IProperty> properties, string pathPart, string resourceName)
		{
			for (int index = 0; index < properties.Count; index++)
			{
				string path = properties[index].Path;
				if (path == null || !path.Contains(pathPart))
				{
					continue;
				}

				IProperty cloned = PropertyHelper.CloneWithForcedMetadata(properties[index]);
				Metadata.Name.SetValue(
					cloned.Metadata,
					new ResourceValue<string>(resourceName),
					null,
					null);
				properties[index] = cloned;
			}
		}
	}
}
