/*
 * Wraps one product of an HVAC unit as an item for reports and property grids, and exposes the
 * product, its unit data and lazily built lists of properties to display. A static constructor
 * registers shared property descriptors once: dimensions, the four port properties and, for each
 * of six flow contexts, read-only volume flow, temperature and humidity sub-properties stored in
 * dictionaries keyed by context id. Subclasses fill the lists through the virtual Create… hooks,
 * mostly from those dictionaries, and the port-based entries read the ports that SetPorts and
 * SetExhaustPorts assign. Each list is built on first read and then cached. The air-flow validity
 * flag decides which of two cached lists Properties returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using static LorsaRa.Common.Qualities.SI;
using LorsaRa.Common.Specifications;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Data;
using AlvoNor.Products;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Connections;
using AlvoNor.Core.Project;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Units;
using CommonResources = LorsaRa.Common.Properties.Resources;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;
using ProductHelper = LorsaRa.Products.Helper;
using FlowHelper = LorsaRa.Physics.Flows.Helper;
using ConnectionHelper = LorsaRa.Physics.Flows.Connections.Helper;
using ComponentFan = LorsaRa.Products.HVAC.Components.Fan;
using ComponentRecuperator = LorsaRa.Products.HVAC.Components.Recuperator;
using UnitRecuperator = LorsaRa.Products.HVAC.Units.Recuperator;
using WaterHeater = LorsaRa.Products.HVAC.Components.Heater.Water;
using ElectricHeater = LorsaRa.Products.HVAC.Components.Heater.Electric;
using WaterCooler = LorsaRa.Products.HVAC.Components.Cooler.Water;
using Evaporator = LorsaRa.Products.HVAC.Components.DirectEvaporator;

namespace AlvoNor.Core.Report.ProductData
{
	/// <summary>
	/// Each instance pairs one Product with the UnitData it belongs to. It implements
	/// IValue&lt;Product&gt; by always returning that product, so the item can act as the root
	/// object that the ValueProperty sub-properties below are resolved against.
	/// </summary>
	public class BaseItem : NotifyPropertyChange, IValue<Product>
	{
		/// <summary>
		/// Shared descriptors created once in the static constructor and reused by every instance.
		/// The four port properties point at the instance's port getters, and the per-context flow
		/// sub-properties are built on top of them.
		/// </summary>
		public static IProperty InvalidStateProperty;
		public static IProperty ValueProperty;
		public static IProperty DimensionsProperty;
		public static IProperty CustomComputationProperty;
		public static IProperty InletInputPortProperty;
		public static IProperty InletOutputPortProperty;
		public static IProperty ExhaustInputPortProperty;
		public static IProperty ExhaustOutputPortProperty;
		public static IProperty CountProperty;

		/// <summary>
		/// Lazy caches. Each stays null until its getter first builds it, and
		/// ClearCustomComputation and InvalidateReportProperties reset two of them so they are
		/// rebuilt on next read.
		/// </summary>
		private BaseItem _customComputationData;
		private List<IProperty> _properties;
		private List<IProperty> _reportProperties;
		private List<IProperty> _invalidStateProperties;
		private List<IProperty> _contextualProperties;
		private List<IProperty> _contextualProperties2;
		/// <summary>
		/// Starts as true in the constructor. It is changed through IsAirFlowValid so that change
		/// notification fires.
		/// </summary>
		private bool _isAirFlowValid;

		static BaseItem()
		{
			// Placeholder with an empty display name, returned as the only entry of the
			// invalid-state list by default.
			InvalidStateProperty = new EmptyProperty();
			Metadata.Name[InvalidStateProperty.Metadata] = string.Empty;

			ValueProperty = PropertyHelper.PropertyOfReadOnly<BaseItem>("Value");

			// Millimetre unit built from the base metre and the milli prefix, so dimensions are
			// displayed in mm, without decimals because of the F0 format.
			var millimeter = Base.Meter.Multiply(Prefixes.Milli);
			var dimensionsProperty = new LorsaRa.Products.DimensionsProperty("Dimensions", millimeter, ProductHelper.WidthProperty, ProductHelper.HeightProperty, ProductHelper.DepthProperty);
			Metadata.Group[dimensionsProperty.Metadata] = CommonResources.Group_Dimensions;
			Metadata.Name[dimensionsProperty.Metadata] = CommonResources.Group_Dimensions;
			Metadata.NumberFormat[dimensionsProperty.Metadata] = "F0";
			// Dimensions is registered as a sub-property of Value, so it is read from the wrapped
			// product rather than from the item itself.
			DimensionsProperty = ValueProperty.SubProperty(dimensionsProperty);

			InletInputPortProperty = PropertyHelper.PropertyOf<BaseItem>("InletInputPort", true, true);
			InletOutputPortProperty = PropertyHelper.PropertyOf<BaseItem>("InletOutputPort", true, true);
			ExhaustInputPortProperty = PropertyHelper.PropertyOf<BaseItem>("ExhaustInputPort", true, true);
			ExhaustOutputPortProperty = PropertyHelper.PropertyOf<BaseItem>("ExhaustOutputPort", true, true);

			// The dictionaries must exist before the loop below, because the Init… helpers write
			// into them for each context id.
			InletInputTemperatureProperties = new Dictionary<string, IProperty>();
			InletOutputTemperatureProperties = new Dictionary<string, IProperty>();
			InletInputRelativeHumidityProperties = new Dictionary<string, IProperty>();
			InletOutputRelativeHumidityProperties = new Dictionary<string, IProperty>();
			ExhaustInputTemperatureProperties = new Dictionary<string, IProperty>();
			ExhaustOutputTemperatureProperties = new Dictionary<string, IProperty>();
			ExhaustInputRelativeHumidityProperties = new Dictionary<string, IProperty>();
			ExhaustOutputRelativeHumidityProperties = new Dictionary<string, IProperty>();
			InletVolumeFlowProperties = new Dictionary<string, IProperty>();
			foreach (var contextId in new[]
			                          {
			                          	Contexts.WinterContextId, Contexts.SummerContextId,
			                          	Contexts.WinterSummerContextId, Contexts.WinterWithoutRecuperationContextId, Contexts.SummerWithoutRecuperationContextId, Contexts.WinterWithoutRecuperationAndDirectEvaporationId
			                          })
			{
				// Resolves the context-specific flow property, so every descriptor built from it
				// reads the flow of exactly that context on the port.
				var flowProperty = ConnectionHelper.FlowProperty.ForContext(contextId).Property;

				// The base sort indices keep the groups in a fixed order: inlet input at -100,
				// inlet output at -75, exhaust input at -50 and exhaust output at -25, with
				// humidity one step after temperature in each group.
				InitInletInputProperties(contextId, flowProperty, -100);
				InitInletOutputProperties(contextId, flowProperty, -75);
				InitExhaustInputProperties(contextId, flowProperty, -50);
				InitExhaustOutputProperties(contextId, flowProperty, -25);
			}

			CustomComputationProperty = new EmptyProperty("CustomComputation");
			Metadata.Group.SetValue(CustomComputationProperty.Metadata, new ResourceValue<string>("Group_Technical"));
			Metadata.Name.SetValue(CustomComputationProperty.Metadata, new ResourceValue<string>("CustomComputation"));
			// Disabled by default but explicitly enabled under the "ProjectPropertiesControl" key,
			// so the flag differs by where the property is shown.
			Metadata.IsEnabled.SetValue(CustomComputationProperty.Metadata, false);
			Metadata.IsEnabled.SetValue(CustomComputationProperty.Metadata, true, null, "ProjectPropertiesControl");

			CountProperty = PropertyHelper.PropertyOfReadOnly<BaseItem>("Count", new ResourceValue<string>("Quantity"));
		}

		public BaseItem(Product product, UnitData unitData, bool isComponent)
		{
			// Both arguments are required, and a null throws here instead of failing later in lazy
			// getters that dereference them.
			ValidationHelper.ValidateNonNullArgument(product, "product");
			ValidationHelper.ValidateNonNullArgument(unitData, "unitData");
			Value = product;
			UnitData = unitData;
			IsComponent = isComponent;
			// Count starts at 1. Only a derived class can raise it, and CreateReportProperties
			// adds a quantity row only when it is above 1.
			Count = 1;
			_isAirFlowValid = true;
		}

		public Product Value { get; }

		public UnitData UnitData { get; }

		public string Context { get { return UnitData.CurrentContext; } }

		public BaseItem CustomComputationData
		{
			get
			{
				if (_customComputationData == null)
				{
					// The custom-computation unit data is read from the wrapped product. When it
					// is absent, the getter returns null and tries again on the next read, since
					// nothing is cached.
					var customComputationUnitData = Value.Value(Helper.CustomComputationUnitDataProperty);
					if (customComputationUnitData != null)
					{
						// Wraps the first component of the custom data's air inlet branch through
						// the virtual CreateClone, so subclasses produce their own item type.
						// First throws if that branch has no components.
						_customComputationData = CreateClone(customComputationUnitData.AirInletBranch.AllComponents.First(), customComputationUnitData);
					}
				}
				return _customComputationData;
			}
		}

		public IList<IProperty> Properties
		{
			get
			{
				// The two cached lists are built independently. Flipping IsAirFlowValid switches
				// which one is returned without rebuilding either, and DoOnPropertyChanged raises
				// a Properties change so views re-read it.
				if (IsAirFlowValid)
				{
					if (_properties == null)
					{
						_properties = new List<IProperty>();
						CreateProperties(_properties);
					}
					return _properties;
				}
				if (_invalidStateProperties == null)
				{
					_invalidStateProperties = new List<IProperty>();
					CreateInvalidStateProperties(_invalidStateProperties);
				}
				return _invalidStateProperties;
			}
		}

		public IList<IProperty> ReportProperties
		{
			get
			{
				if (_reportProperties == null)
				{
					_reportProperties = new List<IProperty>();
					CreateReportProperties(_reportProperties);
				}
				return _reportProperties;
			}
		}

		public IList<IProperty> ContextualProperties
		{
			get
			{
				if (_contextualProperties == null)
				{
					_contextualProperties = new List<IProperty>();
					// Summer comes first and winter second.
					// DisableContextualPropertiesForDisabledContext relies on this order to map
					// even and odd list positions to a context.
					var contexts = new[] { Contexts.SummerContextId, Contexts.WinterContextId };
					CreateContextualProperties(_contextualProperties, contexts);
					DisableContextualPropertiesForDisabledContext(_contextualProperties, contexts);
				}
				return _contextualProperties;
			}
		}

		public bool HasContextualProperties { get { return !ContextualProperties.IsNullOrEmpty(); } }

		public IList<IProperty> ContextualProperties2
		{
			get
			{
				if (_contextualProperties2 == null)
				{
					// Built only for recuperator units. For any other unit the field stays null
					// and is re-checked on every read, and HasContextualProperties2 treats null as
					// empty.
					if (UnitData.HVACUnit?.Specification is UnitRecuperator.Specification)
					{
						_contextualProperties2 = new List<IProperty>();
						// Recuperator and fan components get an empty list, because these contexts
						// model operation without recuperation.
						if (!(Value.Specification is ComponentRecuperator.Specification) && !(Value.Specification is ComponentFan.Specification))
						{
							var contextsWithoutRecuperation = new[] { Contexts.SummerWithoutRecuperationContextId, Contexts.WinterWithoutRecuperationContextId };
							CreateContextualProperties(_contextualProperties2, contextsWithoutRecuperation);
							DisableContextualPropertiesForDisabledContext(_contextualProperties2, contextsWithoutRecuperation);
						}
					}
				}
				return _contextualProperties2;
			}
		}

		public bool HasContextualProperties2 { get { return !ContextualProperties2.IsNullOrEmpty(); } }

		/// <summary>
		/// Branches of the unit whose components include this product. A product on several
		/// branches yields several entries.
		/// </summary>
		public IEnumerable<Branch> Branches { get { return UnitData.Branches.Where(b => b.AllComponents.Contains(Value)); } }

		public bool IsComponent { get; }

		public virtual bool ShowDrawings
		{
			get
			{
				// Drawings are offered only for top-level items that have a 3D model appearance.
				return IsComponent == false && Value?.Appearances.Model3DAppearance() != null;
			}
		}

		public string Text { get { return GetProductText() ; } }

		/// <summary>
		/// Without a specification the state is 1. Otherwise the specification is asked for the
		/// unit's current context.
		/// </summary>
		public double State { get { return Value.Specification == null ? 1 : Value.Specification.State(UnitData.CurrentContext); } }

		public string ReportCondensateDrain { get { return Value.CondensateDrain(); } }

		/// <summary>
		/// Text of the first air-flow port, or null when the product has no ports or no air-flow
		/// port. CreateReportProperties uses the null case to skip the ports row.
		/// </summary>
		public object ReportPorts { get { return Value.Ports()?.FirstOrDefault(p => p.IsAirFlowPort())?.PortToText(); } }

		public int Count { get; protected set; }

		public string[] ReportMemo { get; set; }
		
		public bool ContainsCables { get; set; }

		/// <summary>
		/// Flows are read at the unit's inlet branch input port, not at this product's own port.
		/// </summary>
		public double VolumeFlowOnInletBranchSummer => UnitData.AirInletBranch.InputPort.GetFlow(Contexts.SummerContextId).VolumeFlow();

		public double VolumeFlowOnInletBranchWinter => UnitData.AirInletBranch.InputPort.GetFlow(Contexts.WinterContextId).VolumeFlow();

		public IConnectionPort InletInputPort { get; private set; }

		public IConnectionPort InletOutputPort { get; private set; }

		public IConnectionPort ExhaustInputPort { get; private set; }

		public IConnectionPort ExhaustOutputPort { get; private set; }

		public bool IsAirFlowValid
		{
			get { return _isAirFlowValid; }
			// SetValue receives whether the value changed. The override of DoOnPropertyChanged
			// below reacts to this property name.
			set { SetValue("IsAirFlowValid", _isAirFlowValid != value, value, ref _isAirFlowValid, true); }
		}

		/// <summary>
		/// The default value is ignored, because the wrapped product is fixed at construction.
		/// </summary>
		public Product GetValue(Product defaultValue) { return Value; }

		public void ClearCustomComputation() { _customComputationData = null; }

		public void InvalidateReportProperties() { _reportProperties = null; }

		public static string GetPortDescription(IConnectionPort port, bool withName, bool withUnit)
		{
			// The optional name prefix is followed by the size. Only rectangular and elliptical
			// regions produce text, and any other region returns an empty string even when
			// withName is set.
			var description = withName ? (port as INameDescription).Name + " " : string.Empty;
			var region = port.DP["Region"] as IRegion;
			if (region is Rectangle)
			{
				var rectangle = region as Rectangle;
				// HalfSize is doubled to a full size and divided by the milli prefix value to give
				// millimetres. For example, half sizes 0.25 and 0.1 give "500 x 200".
				description = description + (rectangle.HalfSize.Width * 2 / Prefixes.Milli.Value).ToString() + " x " + (rectangle.HalfSize.Height * 2 / Prefixes.Milli.Value).ToString();
			}
			else if (region is Ellipse)
			{
				var ellipse = region as Ellipse;
				// A circular or elliptical port shows only its width as the diameter. For example,
				// a half width of 0.08 gives "Ø 160".
				description = description + "Ø " + (ellipse.HalfSize.Width * 2 / Prefixes.Milli.Value).ToString();
			}
			else
			{
				return string.Empty;
			}
			if (withUnit)
			{
				description = description + " " + CommonResources.Milli_Shortcut + CommonResources.Meter_Shortcut;
			}
			return description;
		}

		#region Protected

		/// <summary>
		/// Per-context descriptors filled by the static constructor for the six known context ids.
		/// The Add… helpers index them directly, so an unknown context id throws
		/// KeyNotFoundException.
		/// </summary>
		protected static Dictionary<string, IProperty> InletVolumeFlowProperties { get; private set; }

		protected static Dictionary<string, IProperty> InletInputTemperatureProperties { get; private set; }

		protected static Dictionary<string, IProperty> InletOutputTemperatureProperties { get; private set; }

		protected static Dictionary<string, IProperty> InletInputRelativeHumidityProperties { get; private set; }

		protected static Dictionary<string, IProperty> InletOutputRelativeHumidityProperties { get; private set; }

		protected static Dictionary<string, IProperty> ExhaustInputTemperatureProperties { get; private set; }

		protected static Dictionary<string, IProperty> ExhaustOutputTemperatureProperties { get; private set; }

		protected static Dictionary<string, IProperty> ExhaustInputRelativeHumidityProperties { get; private set; }

		protected static Dictionary<string, IProperty> ExhaustOutputRelativeHumidityProperties { get; private set; }

		protected void UpdateIsAirFlowValid()
		{
			// An item without an inlet output port cannot be checked, so it is treated as valid.
			if (InletOutputPort == null)
			{
				IsAirFlowValid = true;
				return;
			}
			// Valid only when the inlet output port has a flow for the current context.
			IsAirFlowValid = InletOutputPort.GetFlow(Context) != null;
		}

		protected override object DoClone(object context) { throw new NotSupportedException(); }

		protected virtual void CreateProperties(IList<IProperty> properties) { }

		protected virtual void CreateReportProperties(List<IProperty> reportProperties)
		{
			// Each row is added only when the product has data for it, in this order: dimensions,
			// weight, ports and condensate drain.
			if (Value.Width() > 0)
			{
				reportProperties.Add(DimensionsProperty);
			}
			if (Value.Weight() > 0)
			{
				reportProperties.Add(ValueProperty.SubProperty(ProductHelper.WeightProperty.Property));
			}
			if (ReportPorts != null)
			{
				reportProperties.Add(PropertyHelper.PropertyOfReadOnly<BaseItem>("ReportPorts", new ResourceValue<string>("PortsName")));
			}
			if (!string.IsNullOrEmpty(ReportCondensateDrain))
			{
				reportProperties.Add(PropertyHelper.PropertyOfReadOnly<BaseItem>("ReportCondensateDrain", new ResourceValue<string>("CondensateDrain")));
			}
			if (Count > 1)
			{
				// The quantity row is inserted at the front, so it appears above all other rows
				// when more than one product is grouped.
				reportProperties.Insert(0, CountProperty);
			}
		}

		protected virtual void CreateContextualProperties(List<IProperty> contextualProperties, string[] contexts) { }

		protected virtual void CreateInvalidStateProperties(List<IProperty> invalidStateProperties) { invalidStateProperties.Add(InvalidStateProperty); }

		protected virtual string GetProductText()
		{
			// Builds the specification name plus the current type, then removes the containing
			// unit's name. For example, "Heater AB" with type "W1" inside unit "AB" becomes
			// "Heater W1".
			var text = Value.Specification?.Name ?? string.Empty;
			var typeCurrent = Value.Type?.Current;
			if (!string.IsNullOrEmpty(typeCurrent))
			{
				text += " " + typeCurrent;
			}
			var containerName = (Value.Container?.Specification as LorsaRa.Products.HVAC.Units.Specification)?.Name;
			if (!string.IsNullOrEmpty(containerName))
			{
				// Only occurrences preceded by a space are removed, so a name at the very start of
				// the text remains.
				text = text.Replace(" " + containerName, string.Empty);
			}
			return text.Trim();
		}

		protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
		{
			base.DoOnPropertyChanged(propertyName, newValue, oldValue);
			if (propertyName == nameof(IsAirFlowValid))
			{
				// Properties depends on IsAirFlowValid, so its change is announced as well to let
				// bound views switch between the valid and invalid lists.
				OnPropertyChanged(nameof(Properties));
			}
		}

		protected void SetPorts(IConnectionPort inletInputPort, IConnectionPort inletOutputPort)
		{
			// These ports back InletInputPortProperty and InletOutputPortProperty, and
			// UpdateIsAirFlowValid and AddInletPressureGradients read them, so this call must come
			// before those.
			InletInputPort = inletInputPort;
			InletOutputPort = inletOutputPort;
		}

		protected void SetExhaustPorts(IConnectionPort exhaustInputPort, IConnectionPort exhaustOutputPort)
		{
			ExhaustInputPort = exhaustInputPort;
			ExhaustOutputPort = exhaustOutputPort;
		}

		#endregion

		#region Virtual members

		protected virtual BaseItem CreateClone(Product product, UnitData unitData)
		{
			// Base items created as clones are never marked as components.
			return new BaseItem(product, unitData, false);
		}

		#endregion

		#region Protected methods

		protected void AddInletPressureGradients(List<IProperty> contextualProperties, string[] contexts, bool onlyIfNonZero)
		{
			// With onlyIfNonZero set, only the first context's static pressure drop between the
			// inlet ports is tested. If that drop is zero, no gradient row is added for any
			// context.
			if (contexts.IsNullOrEmpty()) return;
			if (onlyIfNonZero && InletInputPort.GetStaticPressureDrop(InletOutputPort, contexts[0]) == 0) return;
			foreach (var context in contexts)
			{
				// One pressure gradient property per context, in the order of the contexts array,
				// so pairs line up with the even and odd positions used for disabling.
				contextualProperties.Add(new PressureGradientProperty(InletInputPort, InletOutputPort, context));
			}
		}

		protected static IProperty CreateHumidityDataProperty<T>()
		{
			var property = PropertyHelper.PropertyOf<T>("HumidityData", true);
			Metadata.Name[property.Metadata] = "HxDiagram";
			Metadata.Group.SetValue(property.Metadata, new ResourceValue<string>("Group_Technical"));
			Metadata.IsReadOnly[property.Metadata] = true;
			return property;
		}

		protected static IProperty CreateCondensationProperty<T>(IValue<string> group)
		{
			var property = PropertyHelper.PropertyOf<T>("Condensation", true);
			Metadata.Name[property.Metadata] = Products.Properties.Resources.Condensation;
			Metadata.Group.SetValue(property.Metadata, group);
			Metadata.Quality[property.Metadata] = Units.KilogramPerSecond;
			Metadata.DisplayQuality[property.Metadata] = Units.KilogramPerHour;
			Metadata.IsReadOnly[property.Metadata] = true;
			Metadata.NumberFormat[property.Metadata] = "F1";
			return property;
		}

		protected static IProperty CreateAirStaticPressureDrop<T>(string propertyPath = "AirStaticPressureDrop", string propertyName = null)
		{
			if (propertyName == null)
			{
				propertyName = LorsaRa.Physics.Properties.Resources.StaticPressureDrop;
			}
			var property = PropertyHelper.PropertyOf<T>(propertyPath, true);
			Metadata.Group.SetValue(property.Metadata, new ResourceValue<string>("Computation"));
			Metadata.Name[property.Metadata] = propertyName;
			Metadata.Quality[property.Metadata] = Derived.Pascal;
			Metadata.NumberFormat[property.Metadata] = "F0";
			Metadata.IsReadOnly[property.Metadata] = true;
			return property;
		}

		protected static bool GetIsInlet(Branch branch)
		{
			// A branch counts as an inlet when its connection tag contains "Inlet". A null tag
			// means it is not an inlet.
			if (branch.FlowConnectionTag != null && branch.FlowConnectionTag.Contains("Inlet")) return true;
			return false;
		}

		protected static void AddVolumeFlowProperties(List<IProperty> contextualProperties, string[] contexts)
		{
			foreach (var context in contexts)
			{
				// One entry per context, in array order, which keeps the summer and winter
				// alternation that DisableContextualPropertiesForDisabledContext expects.
				contextualProperties.Add(InletVolumeFlowProperties[context]);
			}
		}

		protected static void AddInletInputTemperatureProperties(List<IProperty> contextualProperties, string[] contexts)
		{
			foreach (var context in contexts)
			{
				contextualProperties.Add(InletInputTemperatureProperties[context]);
			}
		}

		protected static void AddInletOutputTemperatureProperties(List<IProperty> contextualProperties, string[] contexts)
		{
			foreach (var context in contexts)
			{
				contextualProperties.Add(InletOutputTemperatureProperties[context]);
			}
		}

		protected static void AddInletInputRelativeHumidityProperties(List<IProperty> contextualProperties, string[] contexts)
		{
			foreach (var context in contexts)
			{
				contextualProperties.Add(InletInputRelativeHumidityProperties[context]);
			}
		}

		protected static void AddInletOutputRelativeHumidityProperties(List<IProperty> contextualProperties, string[] contexts)
		{
			foreach (var context in contexts)
			{
				contextualProperties.Add(InletOutputRelativeHumidityProperties[context]);
			}
		}

		protected void AddIfContains(IList<IProperty> properties, DynamicProperty property, string context)
		{
			// The property is resolved for the context, and a row is added only if the wrapped
			// product actually holds a value for that context-specific property.
			var contextSpecificProperty = property.ForContext(context);
			if (Value.Contains(contextSpecificProperty))
			{
				properties.Add(ValueProperty.SubProperty(contextSpecificProperty.Property));
			}
		}

		#endregion

		#region Private methods

		private void DisableContextualPropertiesForDisabledContext(List<IProperty> properties, string[] contexts)
		{
			// Works only for two-context lists that hold alternating entries: even positions
			// belong to contexts[0] and odd positions to contexts[1]. Any other length leaves the
			// list unchanged.
			if (contexts.Length == 2)
			{
				if (!EnabledForContext(Value.Specification, contexts[0]))
				{
					for (var index = 0; index < properties.Count; index += 2)
					{
						// A disabled entry is replaced with an empty property that keeps the same
						// metadata, so its label and position stay while the value is blanked. For
						// a water heater with summer and winter contexts, every even slot, the
						// summer one, is emptied.
						properties[index] = new EmptyProperty(properties[index].Metadata);
					}
				}
				if (!EnabledForContext(Value.Specification, contexts[1]))
				{
					for (var index = 1; index < properties.Count; index += 2)
					{
						properties[index] = new EmptyProperty(properties[index].Metadata);
					}
				}
			}
		}

		private static void InitInletOutputProperties(string contextId, DynamicProperty.RegisteredProperty flowProperty, int sortIndex)
		{
			var inletOutputFlowProperty = PropertyHelper.SubProperty(InletOutputPortProperty, flowProperty);

			// The temperature metadata is cloned before its name and group are changed, so the
			// shared flow temperature property keeps its own metadata.
			var temperatureProperty = PropertyHelper.SubProperty(inletOutputFlowProperty, FlowHelper.TemperatureProperty.Property, FlowHelper.TemperatureProperty.Property.Metadata.Clone());
			Metadata.IsReadOnly[temperatureProperty.Metadata] = true;
			Metadata.Name.SetValue(temperatureProperty.Metadata, new ResourceValue<string>("OutputTemperature"));
			Metadata.Group.SetValue(temperatureProperty.Metadata, new ResourceValue<string>("Inlet"));
			InletOutputTemperatureProperties[contextId] = temperatureProperty;
			// The sort index is keyed by the property name, so every context that produces the
			// same name overwrites the same entry.
			PropertiesGroupNameComparer.Instance.PropertyMap[temperatureProperty.Name] = sortIndex;

			var humidityProperty = PropertyHelper.SubProperty(inletOutputFlowProperty, FlowHelper.RelativeHumidityProperty.Property, FlowHelper.RelativeHumidityProperty.Property.Metadata.Clone());
			Metadata.IsReadOnly[humidityProperty.Metadata] = true;
			Metadata.Name.SetValue(humidityProperty.Metadata, new ResourceValue<string>("OutputRelativeHumidity"));
			Metadata.Group.SetValue(humidityProperty.Metadata, new ResourceValue<string>("Inlet"));
			InletOutputRelativeHumidityProperties[contextId] = humidityProperty;
			PropertiesGroupNameComparer.Instance.PropertyMap[humidityProperty.Name] = sortIndex + 1;
		}

		private static void InitInletInputProperties(string contextId, DynamicProperty.RegisteredProperty flowProperty, int sortIndex)
		{
			var inletInputFlowProperty = PropertyHelper.SubProperty(InletInputPortProperty, flowProperty);

			// Volume flow is registered only on the inlet input port. The unit's inlet volume flow
			// is therefore read where air enters this product.
			var volumeFlowProperty = PropertyHelper.SubProperty(inletInputFlowProperty, FlowHelper.VolumeFlowProperty.Property, FlowHelper.VolumeFlowProperty.Property.Metadata.Clone());
			Metadata.IsReadOnly[volumeFlowProperty.Metadata] = true;
			Metadata.Name.SetValue(volumeFlowProperty.Metadata, new ResourceValue<string>("VolumeFlow_Name"));
			Metadata.Group.SetValue(volumeFlowProperty.Metadata, new ResourceValue<string>("Inlet"));
			Metadata.NumberFormat[volumeFlowProperty.Metadata] = "F0";
			InletVolumeFlowProperties[contextId] = volumeFlowProperty;
			PropertiesGroupNameComparer.Instance.PropertyMap[volumeFlowProperty.Name] = sortIndex;

			var temperatureProperty = PropertyHelper.SubProperty(inletInputFlowProperty, FlowHelper.TemperatureProperty.Property, FlowHelper.TemperatureProperty.Property.Metadata.Clone());
			Metadata.IsReadOnly[temperatureProperty.Metadata] = true;
			Metadata.Name.SetValue(temperatureProperty.Metadata, new ResourceValue<string>("InputTemperature"));
			Metadata.Group.SetValue(temperatureProperty.Metadata, new ResourceValue<string>("Inlet"));
			InletInputTemperatureProperties[contextId] = temperatureProperty;
			PropertiesGroupNameComparer.Instance.PropertyMap[temperatureProperty.Name] = sortIndex;

			var humidityProperty = PropertyHelper.SubProperty(inletInputFlowProperty, FlowHelper.RelativeHumidityProperty.Property, FlowHelper.RelativeHumidityProperty.Property.Metadata.Clone());
			Metadata.IsReadOnly[humidityProperty.Metadata] = true;
			Metadata.Name.SetValue(humidityProperty.Metadata, new ResourceValue<string>("InputRelativeHumidity"));
			Metadata.Group.SetValue(humidityProperty.Metadata, new ResourceValue<string>("Inlet"));
			InletInputRelativeHumidityProperties[contextId] = humidityProperty;
			PropertiesGroupNameComparer.Instance.PropertyMap[humidityProperty.Name] = sortIndex + 1;
		}

		private static void InitExhaustInputProperties(string contextId, DynamicProperty.RegisteredProperty flowProperty, int sortIndex)
		{
			var exhaustInputFlowProperty = PropertyHelper.SubProperty(ExhaustInputPortProperty, flowProperty);

			var temperatureProperty = PropertyHelper.SubProperty(exhaustInputFlowProperty, FlowHelper.TemperatureProperty.Property, FlowHelper.TemperatureProperty.Property.Metadata.Clone());
			Metadata.IsReadOnly[temperatureProperty.Metadata] = true;
			Metadata.Name.SetValue(temperatureProperty.Metadata, new ResourceValue<string>("InputTemperature"));
			Metadata.Group.SetValue(temperatureProperty.Metadata, new ResourceValue<string>("Outlet"));
			ExhaustInputTemperatureProperties[contextId] = temperatureProperty;
			PropertiesGroupNameComparer.Instance.PropertyMap[temperatureProperty.Name] = sortIndex;

			var humidityProperty = PropertyHelper.SubProperty(exhaustInputFlowProperty, FlowHelper.RelativeHumidityProperty.Property, FlowHelper.RelativeHumidityProperty.Property.Metadata.Clone());
			Metadata.IsReadOnly[humidityProperty.Metadata] = true;
			Metadata.Name.SetValue(humidityProperty.Metadata, new ResourceValue<string>("InputRelativeHumidity"));
			Metadata.Group.SetValue(humidityProperty.Metadata, new ResourceValue<string>("Outlet"));
			ExhaustInputRelativeHumidityProperties[contextId] = humidityProperty;
			PropertiesGroupNameComparer.Instance.PropertyMap[humidityProperty.Name] = sortIndex + 1;
		}

		private static void InitExhaustOutputProperties(string contextId, DynamicProperty.RegisteredProperty flowProperty, int sortIndex)
		{
			var exhaustOutputFlowProperty = PropertyHelper.SubProperty(ExhaustOutputPortProperty, flowProperty);

			var temperatureProperty = PropertyHelper.SubProperty(exhaustOutputFlowProperty, FlowHelper.TemperatureProperty.Property, FlowHelper.TemperatureProperty.Property.Metadata.Clone());
			Metadata.IsReadOnly[temperatureProperty.Metadata] = true;
			Metadata.Name.SetValue(temperatureProperty.Metadata, new ResourceValue<string>("OutputTemperature"));
			Metadata.Group.SetValue(temperatureProperty.Metadata, new ResourceValue<string>("Outlet"));
			ExhaustOutputTemperatureProperties[contextId] = temperatureProperty;
			PropertiesGroupNameComparer.Instance.PropertyMap[temperatureProperty.Name] = sortIndex;

			var humidityProperty = PropertyHelper.SubProperty(exhaustOutputFlowProperty, FlowHelper.RelativeHumidityProperty.Property, FlowHelper.RelativeHumidityProperty.Property.Metadata.Clone());
			Metadata.IsReadOnly[humidityProperty.Metadata] = true;
			Metadata.Name.SetValue(humidityProperty.Metadata, new ResourceValue<string>("OutputRelativeHumidity"));
			Metadata.Group.SetValue(humidityProperty.Metadata, new ResourceValue<string>("Outlet"));
			ExhaustOutputRelativeHumidityProperties[contextId] = humidityProperty;
			PropertiesGroupNameComparer.Instance.PropertyMap[humidityProperty.Name] = sortIndex + 1;
		}

		private bool EnabledForContext(LorsaRa.Products.Specifications.ISpecification specification, string contextId)
		{
			// Summer is disabled outright when the unit is an inlet unit, before the specification
			// is checked.
			if (contextId == Contexts.SummerContextId && UnitData.HVACUnitIsInletUnit) return false;

			// A product without a specification is treated as disabled in every context.
			if (specification == null) return false;

			// Heaters are active only in contexts whose id contains "Winter", and water coolers
			// only in the others.
			if (specification is WaterHeater.Specification) return contextId.Contains("Winter");
			if (specification is ElectricHeater.Specification) return contextId.Contains("Winter");
			if (specification is WaterCooler.Specification) return !contextId.Contains("Winter");
			if (specification is Evaporator.Specification)
			{
				if (!contextId.Contains("Winter")) return true;
				// A direct evaporator is always enabled in non-winter contexts. In winter contexts
				// it is enabled only when it is reversible.
				if ((specification as Evaporator.Specification).IsReversible) return contextId.Contains("Winter");
				return false;
			}
			// Any other specification is enabled for all contexts.
			return true;
		}

		#endregion
	}
}
