/*
 * Filters the product data source for the second page of a new-unit wizard, using conditions built
 * from the unit category chosen on the first page and from the flow, pressure, temperature and
 * climate values entered here. The static constructor registers display metadata for the editable
 * values, and the instance constructor wires the conditions, subscribes to PageOneData and sets
 * category defaults. Edits reach DoOnPropertyChanged, which mirrors inlet values to the outlet,
 * rebuilds the condition tree through ReconfigureCondition and queues a reload.
 * ReconfigureCondition also writes to the shared AlvoNor.Core.DataSource options and may move
 * InletVolumeFlow into the candidate products' range. Clear detaches everything, after which the
 * instance is no longer usable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.MVVM.Validation;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using static LorsaRa.Common.Qualities.SI.Base;
using static LorsaRa.Common.Qualities.SI.Derived;
using static LorsaRa.Common.Qualities.Units;
using LorsaRa.Data;
using LorsaRa.Physics.Materials.Intervals;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Conditions;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Physics.Flows.Intervals;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.HVAC.Components;
using AlvoNor.Core.Properties;
using AlvoNor.Products;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace AlvoNor.Core.Project.Wizards.NewUnitWizard
{
	/// <summary>
	/// The base DataSourceFilter holds the data source, condition, comparer and item loading; this
	/// class keeps those in step with its own inputs and with PageOneData.
	/// </summary>
	public class PageTwoData : DataSourceFilter<Product>, Data.IPageData
	{
		/// <summary>
		/// Each static descriptor is created once in the static constructor, which attaches its
		/// group, quantity, validator, step and number format through Metadata.
		/// </summary>
		public static IProperty InletVolumeFlowProperty;

		public static IProperty OutletVolumeFlowProperty;

		public static IProperty InletExternalPressureLossProperty;

		public static IProperty OutletExternalPressureLossProperty;

		public static IProperty RequestedTemperatureProperty;

		public static IProperty RequestedSummerTemperatureProperty;

		public static IProperty WinterInputTemperatureProperty;

		public static IProperty WinterInputRelativeHumidityProperty;

		public static IProperty SummerInputTemperatureProperty;

		public static IProperty SummerInputRelativeHumidityProperty;

		public static IProperty OutletSameAsInletProperty;

		public static IProperty LocationProperty;

		/// <summary>
		/// Set when a PageOneData change arrives while items are loading; the IsLoadingItems branch
		/// of DoOnPropertyChanged checks it once loading ends, so the rebuild is deferred rather
		/// than dropped.
		/// </summary>
		private bool _reconfigureCondition;

		private bool _outletSameAsInlet;

		/// <summary>
		/// Re-entrancy guard for ReconfigureCondition: that method can set InletVolumeFlow, whose
		/// change handler calls ReconfigureCondition again, and this flag makes the nested call
		/// return at once.
		/// </summary>
		private bool _isReconfiguringCondition;

		/// <summary>
		/// Written only through the PageOneData setter, which moves the PropertyChanged
		/// subscription along with it.
		/// </summary>
		private PageOneData _pageOneData;

		private Product _selectedProduct;

		private Project _project;

		private FiltrationClassCondition _filtrationCondition;

		private RecuperatorTypeCondition _recuperatorCondition;

		private ConstructionParametersCondition _parametersCondition;

		private HeatingTypeCondition _heatCondition;

		/// <summary>
		/// Filled once in the constructor with the type, weight, width, height and depth
		/// properties; Clear empties it and sets it to null.
		/// </summary>
		private ObservableCollection<IProperty> _productProperties;

		/// <summary>
		/// Negated component condition: a product containing a recuperator component fails it.
		/// CreateCondition inserts it only for the InletUnit category.
		/// </summary>
		private ICondition<Product> _forbidsRecuperatorCondition;

		private ICondition<Product> _typeCondition;

		private ICondition<Product> _nameCondition;

		private ICondition<Product> _iltFanCondition;

		private FanRatedVoltageCondition _fanVoltageCondition;

		private ProductSpecificationCondition _residencyUnitsCondition;

		private ResidencyUnitParametersCondition _residencyUnitParametersCondition;

		/// <summary>
		/// Assigning a non-null Location copies its four climate values into the project's winter
		/// and summer inlet materials.
		/// </summary>
		private AreaWeatherData _location;

		/// <summary>
		/// The flow fields hold values in the quality registered for them, CubicMeterPerSecond.
		/// </summary>
		private double _inletVolumeFlow;

		private double _outletVolumeFlow;

		private double _inletExternalPressureLoss;

		private double _outletExternalPressureLoss;

		private double _requestedTemperature;

		private double _requestedSummerTemperature;

		/// <summary>
		/// Every descriptor is assigned both to its static field and to the local property, and all
		/// following Metadata writes in that block use property.Metadata, so each block must start
		/// with its own PropertyOf call.
		/// </summary>
		static PageTwoData()
		{
			// One rule instance shared by both volume flows; the lower bound 0 is exclusive, so a
			// zero flow is rejected, and the upper bound is inclusive.
			RangeValidationRule<double> volumeFlowValidationRule = new RangeValidationRule<double>(0.0, 4.722222222222222, leftInclusive: false, rightInclusive: true, CubicMeterPerSecond.Instance, CubicMeterPerHour.Instance);
			// The name string passed to PropertyOf matches the C# property name, the same string
			// SetValue and DoOnPropertyChanged use for change notifications.
			IProperty property = (InletVolumeFlowProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<PageTwoData>("InletVolumeFlow", true, getOnly: false, new ResourceValue<string>("VolumeFlow_Name")));
			Metadata.Group[property.Metadata] = AlvoNor.Products.Properties.Resources.Inlet;
			Metadata.Quality[property.Metadata] = CubicMeterPerSecond.Instance;
			Metadata.ValueValidator[property.Metadata] = volumeFlowValidationRule;
			// The step equals the non-recuperation default flow set in ReconfigureInputValues, so
			// one step moves the flow by that default amount.
			Metadata.StepChange[property.Metadata] = 0.027777777777777776;
			Metadata.NumberFormat[property.Metadata] = "F1";
			property = (OutletVolumeFlowProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<PageTwoData>("OutletVolumeFlow", true, getOnly: false, new ResourceValue<string>("VolumeFlow_Name")));
			Metadata.Group[property.Metadata] = AlvoNor.Products.Properties.Resources.Outlet;
			Metadata.Quality[property.Metadata] = CubicMeterPerSecond.Instance;
			Metadata.ValueValidator[property.Metadata] = volumeFlowValidationRule;
			Metadata.StepChange[property.Metadata] = 0.027777777777777776;
			Metadata.NumberFormat[property.Metadata] = "F1";
			property = (InletExternalPressureLossProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<PageTwoData>("InletExternalPressureLoss", true, getOnly: false, new ResourceValue<string>("ExternPressureLoss")));
			Metadata.Group[property.Metadata] = AlvoNor.Products.Properties.Resources.Inlet;
			Metadata.Quality[property.Metadata] = Pascal.Instance;
			Metadata.ValueValidator[property.Metadata] = Helper.ExternPressureLossValidationRule;
			Metadata.StepChange[property.Metadata] = 50.0;
			Metadata.NumberFormat[property.Metadata] = "F0";
			property = (OutletExternalPressureLossProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<PageTwoData>("OutletExternalPressureLoss", true, getOnly: false, new ResourceValue<string>("ExternPressureLoss")));
			Metadata.Group[property.Metadata] = AlvoNor.Products.Properties.Resources.Outlet;
			Metadata.Quality[property.Metadata] = Pascal.Instance;
			Metadata.ValueValidator[property.Metadata] = Helper.ExternPressureLossValidationRule;
			Metadata.StepChange[property.Metadata] = 50.0;
			Metadata.NumberFormat[property.Metadata] = "F0";
			property = (RequestedTemperatureProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<PageTwoData>("RequestedTemperature"));
			// The display name is built from two resources joined by " - ", with the season as
			// suffix, unlike the flow entries that take a ResourceValue key.
			Metadata.Name[property.Metadata] = Resources.TemperatureRequested + " - " + Resources.Winter;
			Metadata.Group[property.Metadata] = AlvoNor.Products.Properties.Resources.Inlet;
			Metadata.Quality[property.Metadata] = Kelvin.Instance;
			Metadata.ValueValidator[property.Metadata] = Helper.TemperatureValidationRule;
			Metadata.StepChange[property.Metadata] = 1.0;
			Metadata.NumberFormat[property.Metadata] = "F1";
			property = (RequestedSummerTemperatureProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<PageTwoData>("RequestedSummerTemperature"));
			Metadata.Name[property.Metadata] = Resources.TemperatureRequested + " - " + Resources.Summer;
			Metadata.Group[property.Metadata] = AlvoNor.Products.Properties.Resources.Inlet;
			Metadata.Quality[property.Metadata] = Kelvin.Instance;
			Metadata.ValueValidator[property.Metadata] = Helper.TemperatureValidationRule;
			Metadata.StepChange[property.Metadata] = 1.0;
			Metadata.NumberFormat[property.Metadata] = "F1";
			// The quantity and season names are looked up once and reused for the four environment
			// descriptors below.
			string temperatureName = ResourceValue<string>.GetValue("Temperature_Name");
			string relativeHumidityName = ResourceValue<string>.GetValue("RelativeHumidity_Name");
			string summerName = ResourceValue<string>.GetValue("Summer");
			string winterName = ResourceValue<string>.GetValue("Winter");
			property = (WinterInputTemperatureProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<PageTwoData>("WinterInputTemperature", false, getOnly: false));
			Metadata.Name[property.Metadata] = temperatureName ?? "";
			Metadata.Group[property.Metadata] = Resources.Project_EnvironmentProperties + " - " + winterName;
			Metadata.Quality[property.Metadata] = Kelvin.Instance;
			Metadata.ValueValidator[property.Metadata] = Helper.TemperatureValidationRule;
			Metadata.StepChange[property.Metadata] = 1.0;
			Metadata.NumberFormat[property.Metadata] = "F1";
			// The two relative humidity descriptors get no ValueValidator, only quality, step and
			// format.
			property = (WinterInputRelativeHumidityProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<PageTwoData>("WinterInputRelativeHumidity", false, getOnly: false));
			Metadata.Name[property.Metadata] = relativeHumidityName;
			Metadata.Group[property.Metadata] = Resources.Project_EnvironmentProperties + " - " + winterName;
			Metadata.Quality[property.Metadata] = RelativeHumidity.Instance;
			Metadata.StepChange[property.Metadata] = 5.0;
			Metadata.NumberFormat[property.Metadata] = "F0";
			property = (SummerInputTemperatureProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<PageTwoData>("SummerInputTemperature", false, getOnly: false));
			Metadata.Name[property.Metadata] = temperatureName;
			Metadata.Group[property.Metadata] = Resources.Project_EnvironmentProperties + " - " + summerName;
			Metadata.Quality[property.Metadata] = Kelvin.Instance;
			Metadata.ValueValidator[property.Metadata] = Helper.TemperatureValidationRule;
			Metadata.StepChange[property.Metadata] = 1.0;
			Metadata.NumberFormat[property.Metadata] = "F1";
			property = (SummerInputRelativeHumidityProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<PageTwoData>("SummerInputRelativeHumidity", false, getOnly: false));
			Metadata.Name[property.Metadata] = relativeHumidityName ?? "";
			Metadata.Group[property.Metadata] = Resources.Project_EnvironmentProperties + " - " + summerName;
			Metadata.Quality[property.Metadata] = RelativeHumidity.Instance;
			Metadata.StepChange[property.Metadata] = 5.0;
			Metadata.NumberFormat[property.Metadata] = "F0";
			// OutletSameAsInlet and Location set the same three flags: the value is marked
			// read-only while the property and its value access are not.
			property = (OutletSameAsInletProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<PageTwoData>("OutletSameAsInlet"));
			Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
			Metadata.IsReadOnlyValue[property.Metadata] = true;
			Metadata.IsReadOnly[property.Metadata] = false;
			Metadata.Name[property.Metadata] = Resources.OutletSameAsInlet;
			Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			property = (LocationProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<PageTwoData>("Location"));
			Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
			Metadata.IsReadOnlyValue[property.Metadata] = true;
			Metadata.IsReadOnly[property.Metadata] = false;
			Metadata.Name[property.Metadata] = Resources.AreaWeatherData;
			Metadata.Group[property.Metadata] = Resources.Project_EnvironmentProperties;
		}

		/// <summary>
		/// Order matters here: defaults are set before Condition exists, the condition and
		/// PageOneData are attached with notifications suppressed, and one explicit
		/// ReconfigureCondition follows before auto-loading is switched on.
		/// </summary>
		public PageTwoData(PageOneData pageOneData, Project project)
			: base(AppInitialization.Instance.BackgroundTaskScheduler, AppInitialization.Instance.MainThreadTaskScheduler)
		{
			ValidationHelper.ValidateNonNullArgument(pageOneData, "pageOneData");
			ValidationHelper.ValidateNonNullArgument(project, "project");
			pageOneData.PropertyChanged += OnPageOnePropertyChanged;
			base.ConditionChangeDelay = 500;
			_productProperties = new ObservableCollection<IProperty>();
			_productProperties.Add(Product.TypeProperty);
			_productProperties.Add(LorsaRa.Products.Helper.WeightProperty.Property);
			_productProperties.Add(LorsaRa.Products.Helper.WidthProperty.Property);
			_productProperties.Add(LorsaRa.Products.Helper.HeightProperty.Property);
			_productProperties.Add(LorsaRa.Products.Helper.DepthProperty.Property);
			_project = project;
			// Must be set before ReconfigureCondition runs, since EnsureInletVolumeFlow queries
			// base.DataSource.
			base.DataSource = AlvoNor.Core.DataSource.Instance;
			// This temporary predicate ignores validation, tooltip, flow and text changes during
			// construction. Further down it is replaced with one that skips only tooltip changes.
			base.SkipConditionChangePredicate = (string propertyName) => propertyName.EndsWith("IsValid") || propertyName.EndsWith("ToolTip") || propertyName.Contains(".Flow") || propertyName.EndsWith(".Text");
			// Initial comparer only; ReconfigureCondition replaces it to suit the unit category.
			base.Comparer = new CompoundComparer();
			_heatCondition = new HeatingTypeCondition();
			_filtrationCondition = new FiltrationClassCondition();
			_recuperatorCondition = new RecuperatorTypeCondition();
			_parametersCondition = new ConstructionParametersCondition();
			_fanVoltageCondition = new FanRatedVoltageCondition();
			// Negated with inverted: true, so only products without a recuperator component pass.
			_forbidsRecuperatorCondition = new NegatableCondition<Product>(new ComponentCondition(typeof(LorsaRa.Products.HVAC.Components.Recuperator.Specification)), inverted: true);
			_iltFanCondition = new ProductSpecificationCondition(typeof(AlvoNor.Products.G1.G4.ILT.Specification));
			// The type and name conditions are used only for the Catalog category in
			// CreateCondition.
			_typeCondition = LorsaRa.Products.Conditions.Helper.MultiCultureValueCondition(Product.TypeProperty);
			_nameCondition = LorsaRa.Products.Conditions.Helper.MultiCultureValueCondition(ItemWithNameDescription.NameProperty);
			_residencyUnitsCondition = new ProductSpecificationCondition(AlvoNor.Products.Helper.ResidentialUnitTypes);
			_residencyUnitParametersCondition = new ResidencyUnitParametersCondition();
			// Any heating-condition change except ToolTip reruns EnsureInletVolumeFlow, because a
			// different heating choice changes the candidate products and with them the allowed
			// flow range.
			_heatCondition.PropertyChanged += CheckVolumeFlowOnConditionChanged;
			// Starting group; ReconfigureCondition later clears its children and puts a single
			// group from CreateCondition in their place.
			ConditionGroup<Product> conditionGroup = new ConditionGroup<Product>(LogicalMultaryOperators.And);
			((ICollection<ICondition<Product>>)conditionGroup.Children).Add(FiltrationCondition);
			((ICollection<ICondition<Product>>)conditionGroup.Children).Add(HeatCondition);
			// Runs while Condition is still null, so the flow and pressure changes it raises reach
			// ReconfigureCondition, which returns at once.
			ReconfigureInputValues(pageOneData);
			// Both suppressions keep the Condition and PageOneData assignments from each causing a
			// rebuild; the call to ReconfigureCondition after the block performs the single
			// rebuild.
			using (base.SuppressChangeNotifications())
			{
				Condition = conditionGroup;
				using (Condition.SuppressChangeNotifications())
				{
					// PageOneData was already subscribed above. That handler is removed here,
					// because the setter sees a null field and adds its own.
					pageOneData.PropertyChanged -= OnPageOnePropertyChanged;
					PageOneData = pageOneData;
				}
			}
			ReconfigureCondition();
			// Written to the field, so the setter's copying and FlowPropertiesProvider call do not
			// run; ReconfigureInputValues already gave inlet and outlet equal values.
			_outletSameAsInlet = true;
			// From here on only ToolTip changes are ignored, so validation, flow and text changes
			// now also count as condition changes.
			base.SkipConditionChangePredicate = SkipConditionMethod;
			// Enabled last, so EnsureAutoLoadProducts does nothing while the object is still being
			// set up.
			base.AutoLoadItems = true;
			// When project.Location is null, the reference test in the setter finds no change and
			// the climate values are not copied.
			Location = project.Location;
		}

		public FiltrationClassCondition FiltrationCondition => _filtrationCondition;

		public RecuperatorTypeCondition RecuperatorCondition => _recuperatorCondition;

		public ConstructionParametersCondition ParametersCondition => _parametersCondition;

		public HeatingTypeCondition HeatCondition => _heatCondition;

		public FanRatedVoltageCondition FanVoltageCondition => _fanVoltageCondition;

		/// <summary>
		/// Typed view of base.Condition; yields null when the base condition is null or not a
		/// ConditionGroup.
		/// </summary>
		public ConditionGroup<Product> Condition
		{
			get
			{
				return base.Condition as ConditionGroup<Product>;
			}
			set
			{
				base.Condition = value;
			}
		}

		/// <summary>
		/// These flags return false once PageOneData is null, as after Clear. HasOutputFlow and
		/// HasInputAndOutputFlow apply the same test.
		/// </summary>
		public bool HasInputFlow => PageOneData != null && (PageOneData.UnitCategory == Category.InletUnit || PageOneData.UnitCategory == Category.RecuperationUnit);

		public bool HasOutputFlow => PageOneData != null && PageOneData.UnitCategory == Category.RecuperationUnit;

		public bool HasInputAndOutputFlow => PageOneData != null && PageOneData.UnitCategory == Category.RecuperationUnit;

		/// <summary>
		/// The apply delegate stores the flag and then copies inlet pressure loss and flow onto the
		/// outlet whether the new flag is true or false, before asking FlowPropertiesProvider to
		/// refresh.
		/// </summary>
		public bool OutletSameAsInlet
		{
			get
			{
				return _outletSameAsInlet;
			}
			set
			{
				bool changed = value != _outletSameAsInlet;
				Action<bool> apply = delegate(bool v)
				{
					_outletSameAsInlet = v;
					OutletExternalPressureLoss = InletExternalPressureLoss;
					OutletVolumeFlow = InletVolumeFlow;
					Data.FlowPropertiesProvider.Instance.OnNeedDoPropertiesOf();
				};
				SetValue("OutletSameAsInlet", changed, value, _outletSameAsInlet, apply, raiseOnPropertyChangedCallback: false);
			}
		}

		/// <summary>
		/// True only for the RecuperationUnit category; it reads the field directly.
		/// </summary>
		public bool CanHaveDifferentInletAndOutlet => _pageOneData.UnitCategory == Category.RecuperationUnit;

		public PageOneData PageOneData
		{
			get
			{
				return _pageOneData;
			}
			private set
			{
				// Moves the PropertyChanged subscription from the old PageOneData to the new one,
				// so at most one instance is observed; its changes are passed on as
				// "PageOneData.Property", which rebuilds the filter.
				if (value != _pageOneData)
				{
					if (_pageOneData != null)
					{
						_pageOneData.PropertyChanged -= OnPageOnePropertyChanged;
					}
					// RegisterSubChange is called with false for the old instance and true for the
					// new one around the swap, so sub-change tracking follows the same object as
					// the event subscription.
					RegisterSubChange(false, _pageOneData, "PageOneData");
					_pageOneData = value;
					if (_pageOneData != null)
					{
						_pageOneData.PropertyChanged += OnPageOnePropertyChanged;
					}
					RegisterSubChange(true, _pageOneData, "PageOneData");
				}
			}
		}

		/// <summary>
		/// Set to the first loaded item, or null when nothing loaded, each time loading finishes.
		/// </summary>
		public Product SelectedProduct
		{
			get
			{
				return _selectedProduct;
			}
			set
			{
				if (value != _selectedProduct)
				{
					SetValue("SelectedProduct", value, ref _selectedProduct, raiseOnPropertyChangedCallback: false);
				}
			}
		}

		public ObservableCollection<IProperty> ProductProperties => _productProperties;

		public ICondition<Product> NameCondition => _nameCondition;

		public ICondition<Product> TypeCondition => _typeCondition;

		/// <summary>
		/// Panel flags by category: Catalog shows only the catalog panel, and every other category
		/// shows the condition and unit-component panels.
		/// </summary>
		public bool ConditionPanelVisibility => PageOneData.UnitCategory != Category.Catalog;

		public bool CatalogConditionPanelVisibility => PageOneData.UnitCategory == Category.Catalog;

		public bool RecuperatorContentConditionPanelVisibility => PageOneData.UnitCategory == Category.RecuperationUnit;

		public bool ResidencyUnitParametersConditionPanelVisibility => PageOneData.UnitCategory == Category.ResidencyRecuperationUnit;

		/// <summary>
		/// Heat and filtration panels show only for InletUnit and RecuperationUnit, the two
		/// categories for which CreateCondition adds those conditions.
		/// </summary>
		public bool HeatConditionPanelVisibility
		{
			get
			{
				if (PageOneData.UnitCategory != Category.InletUnit && PageOneData.UnitCategory != Category.RecuperationUnit)
				{
					return false;
				}
				return true;
			}
		}

		public bool FiltrationConditionPanelVisibility
		{
			get
			{
				if (PageOneData.UnitCategory != Category.InletUnit && PageOneData.UnitCategory != Category.RecuperationUnit)
				{
					return false;
				}
				return true;
			}
		}

		public bool UnitComponentsConditionVisibility
		{
			get
			{
				if (PageOneData.UnitCategory == Category.Catalog)
				{
					return false;
				}
				return true;
			}
		}

		public ResidencyUnitParametersCondition ResidencyUnitParameters => _residencyUnitParametersCondition;

		public AreaWeatherData Location
		{
			get
			{
				return _location;
			}
			set
			{
				// Compares references, so a different AreaWeatherData instance with equal values
				// still counts as a change and copies the climate values again.
				bool changed = !ReferenceEquals(_location, value);
				SetValue("Location", changed, value, ref _location, raiseOnPropertyChangedCallback: true);
			}
		}

		public double InletVolumeFlow
		{
			get
			{
				return _inletVolumeFlow;
			}
			set
			{
				// Exact double comparison; assigning NaN always counts as a change because NaN
				// never equals itself.
				bool changed = _inletVolumeFlow != value;
				SetValue("InletVolumeFlow", changed, value, ref _inletVolumeFlow, raiseOnPropertyChangedCallback: true);
			}
		}

		public double OutletVolumeFlow
		{
			get
			{
				return _outletVolumeFlow;
			}
			set
			{
				bool changed = _outletVolumeFlow != value;
				SetValue("OutletVolumeFlow", changed, value, ref _outletVolumeFlow, raiseOnPropertyChangedCallback: true);
			}
		}

		public double InletExternalPressureLoss
		{
			get
			{
				return _inletExternalPressureLoss;
			}
			set
			{
				bool changed = _inletExternalPressureLoss != value;
				SetValue("InletExternalPressureLoss", changed, value, ref _inletExternalPressureLoss, raiseOnPropertyChangedCallback: true);
			}
		}

		public double OutletExternalPressureLoss
		{
			get
			{
				return _outletExternalPressureLoss;
			}
			set
			{
				bool changed = _outletExternalPressureLoss != value;
				SetValue("OutletExternalPressureLoss", changed, value, ref _outletExternalPressureLoss, raiseOnPropertyChangedCallback: true);
			}
		}

		public double RequestedTemperature
		{
			get
			{
				return _requestedTemperature;
			}
			set
			{
				bool changed = _requestedTemperature != value;
				SetValue("RequestedTemperature", changed, value, ref _requestedTemperature, raiseOnPropertyChangedCallback: true);
			}
		}

		public double RequestedSummerTemperature
		{
			get
			{
				return _requestedSummerTemperature;
			}
			set
			{
				bool changed = _requestedSummerTemperature != value;
				SetValue("RequestedSummerTemperature", changed, value, ref _requestedSummerTemperature, raiseOnPropertyChangedCallback: true);
			}
		}

		/// <summary>
		/// The four climate values have no backing field: they read and write the project's default
		/// inlet input material for the winter or summer context, so editing them changes the
		/// project itself.
		/// </summary>
		public double WinterInputTemperature
		{
			get
			{
				return _project.DefaultInletInputMaterial(Contexts.WinterContextId).Temperature();
			}
			set
			{
				// The previous value is read first so the notification carries both old and new
				// values; equal values raise nothing.
				double winterInputTemperature = WinterInputTemperature;
				if (value != winterInputTemperature)
				{
					_project.DefaultInletInputMaterial(Contexts.WinterContextId).SetTemperature(value);
					OnPropertyChanged("WinterInputTemperature", value, winterInputTemperature);
				}
			}
		}

		public double WinterInputRelativeHumidity
		{
			get
			{
				return _project.DefaultInletInputMaterial(Contexts.WinterContextId).RelativeHumidity();
			}
			set
			{
				double winterInputRelativeHumidity = WinterInputRelativeHumidity;
				if (value != winterInputRelativeHumidity)
				{
					_project.DefaultInletInputMaterial(Contexts.WinterContextId).SetRelativeHumidity(value);
					OnPropertyChanged("WinterInputRelativeHumidity", value, winterInputRelativeHumidity);
				}
			}
		}

		public double SummerInputTemperature
		{
			get
			{
				return _project.DefaultInletInputMaterial(Contexts.SummerContextId).Temperature();
			}
			set
			{
				double summerInputTemperature = SummerInputTemperature;
				if (value != summerInputTemperature)
				{
					_project.DefaultInletInputMaterial(Contexts.SummerContextId).SetTemperature(value);
					OnPropertyChanged("SummerInputTemperature", value, summerInputTemperature);
				}
			}
		}

		public double SummerInputRelativeHumidity
		{
			get
			{
				return _project.DefaultInletInputMaterial(Contexts.SummerContextId).RelativeHumidity();
			}
			set
			{
				double summerInputRelativeHumidity = SummerInputRelativeHumidity;
				if (value != summerInputRelativeHumidity)
				{
					_project.DefaultInletInputMaterial(Contexts.SummerContextId).SetRelativeHumidity(value);
					OnPropertyChanged("SummerInputRelativeHumidity", value, summerInputRelativeHumidity);
				}
			}
		}

		/// <summary>
		/// Turns off auto-loading and drops the data source before anything else, so no load starts
		/// during teardown; PageOneData = null unsubscribes from the first page through the setter,
		/// and Cancel stops a running load. Members that read PageOneData or _project cannot be
		/// used afterwards.
		/// </summary>
		public void Clear()
		{
			base.AutoLoadItems = false;
			base.DataSource = null;
			((ICollection<ICondition<Product>>)Condition.Children).Clear();
			Condition = null;
			PageOneData = null;
			_project = null;
			_productProperties.Clear();
			_productProperties = null;
			_selectedProduct = null;
			Cancel();
			_residencyUnitsCondition = null;
			_residencyUnitsCondition = null;
			_forbidsRecuperatorCondition = null;
			_typeCondition = null;
			_nameCondition = null;
			_iltFanCondition = null;
			_heatCondition = null;
			_parametersCondition = null;
			_recuperatorCondition = null;
		}

		/// <summary>
		/// Cancels any running load and waits on it with an argument of 100 before starting a new
		/// one, so two loads do not run together.
		/// </summary>
		protected override void EnsureAutoLoadProducts()
		{
			if (base.AutoLoadItems)
			{
				Cancel();
				Wait(100);
				LoadItems();
			}
		}

		/// <summary>
		/// The base handler runs first, then the reactions below. Inlet flow and pressure changes
		/// are copied to the outlet while OutletSameAsInlet is set and rebuild the condition,
		/// because CreateFlowData takes a snapshot of the current flows.
		/// </summary>
		protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
		{
			base.DoOnPropertyChanged(propertyName, newValue, oldValue);
			if (propertyName == "InletVolumeFlow")
			{
				if (OutletSameAsInlet)
				{
					OutletVolumeFlow = InletVolumeFlow;
				}
				ReconfigureCondition();
			}
			else if (propertyName == "InletExternalPressureLoss")
			{
				if (OutletSameAsInlet)
				{
					OutletExternalPressureLoss = InletExternalPressureLoss;
				}
				ReconfigureCondition();
			}
			else if (propertyName == "IsLoadingItems")
			{
				if (!base.IsLoadingItems)
				{
					if (_reconfigureCondition)
					{
						ReconfigureCondition();
					}
					if (base.Items != null)
					{
						SelectedProduct = base.Items.FirstOrDefault();
					}
				}
			}
			else if (propertyName == "Location" && Location != null)
			{
				WinterInputTemperature = Location.WinterTemperature;
				WinterInputRelativeHumidity = Location.WinterRelativeHumidity;
				SummerInputTemperature = Location.SummerTemperature;
				SummerInputRelativeHumidity = Location.SummerRelativeHumidity;
			}
			// Only these value changes queue a reload; RequestedSummerTemperature, Location and
			// SelectedProduct do not.
			if (propertyName == "InletVolumeFlow" || propertyName == "OutletVolumeFlow" || propertyName == "InletExternalPressureLoss" || propertyName == "OutletExternalPressureLoss" || propertyName == "RequestedTemperature" || propertyName == "WinterInputTemperature" || propertyName == "WinterInputRelativeHumidity" || propertyName == "SummerInputTemperature" || propertyName == "SummerInputRelativeHumidity")
			{
				EnqueLoadItems();
			}
		}

		/// <summary>
		/// Catches changes to PageOneData itself and to its forwarded sub-properties named
		/// "PageOneData.X"; it rebuilds now, or sets _reconfigureCondition while items are loading,
		/// before passing the event to the base.
		/// </summary>
		protected override void DoOnPropertyChanged(PropertyChangedEventArgs e)
		{
			string text = LorsaRa.Common.Events.Helper.PropertyName(e);
			if (text != null && (text == "PageOneData" || text.StartsWith("PageOneData.")))
			{
				if (!base.IsLoadingItems)
				{
					ReconfigureCondition();
				}
				else
				{
					_reconfigureCondition = true;
				}
			}
			base.DoOnPropertyChanged(e);
		}

		/// <summary>
		/// True for both recuperation categories.
		/// </summary>
		private bool RecuperatorUnits => PageOneData.UnitCategory == Category.RecuperationUnit || PageOneData.UnitCategory == Category.ResidencyRecuperationUnit;

		/// <summary>
		/// Builds an AND group: two predicates that apply to every product, then the optional ERP
		/// and flow conditions, then the category's own conditions. Catalog never receives flow
		/// conditions, even when addFlowConditions is true, and AddERPLimitCondition adds nothing
		/// for it.
		/// </summary>
		public ConditionGroup<Product> CreateCondition(bool addFlowConditions)
		{
			List<ICondition<Product>> list = new List<ICondition<Product>>();
			string lhsOperand = Contexts.WinterContextId;
			// The flow condition is created with the winter context id, while CreateFlowData reads
			// its materials under WinterSummerContextId.
			Context<string> context = new Context<string>(lhsOperand, lhsOperand);
			// A product with a null specification or type name passes; otherwise it fails when its
			// specification is one of the two listed types or its type name starts with one of the
			// three listed prefixes.
			list.Add(new PredicateCondition<Product>((Product p) => (!(p.Specification?.GetType().FullName is { } text)) ? true : ((!(p.Specification is AlvoNor.Products.G3.CADB_S.Specification) && !(p.Specification is AlvoNor.Products.G3.LORVILIA.Specification) && !text.StartsWith("AlvoNor.Products.G3.DuoventCompactDVTop.") && !text.StartsWith("AlvoNor.Products.G3.DuoventCompact.")) && !text.StartsWith("AlvoNor.Products.G3.DuoventCompactRV."))));
			// A product passes only when Ports() returns an IList holding at least one air flow
			// port; any other return value fails.
			list.Add(new PredicateCondition<Product>((Product p) => p.Ports() is IList<IConnectionPort> source && source.Any((IConnectionPort port) => port.IsAirFlowPort())));
			if (addFlowConditions)
			{
				AddERPLimitCondition(list);
			}
			switch (PageOneData.UnitCategory)
			{
			case Category.InletUnit:
				list.AddNotContained(FiltrationCondition);
				list.AddNotContained(HeatCondition);
				// Index 1 is always valid here, because the two common predicates were added
				// before the switch.
				list.Insert(1, _forbidsRecuperatorCondition);
				if (addFlowConditions)
				{
					list.Add(ConditionBase.CreateFlowCondition(CreateFlowData(), context.Id, PageOneData.UnitCategory));
				}
				break;
			case Category.RecuperationUnit:
				list.Add(FiltrationCondition);
				list.Add(HeatCondition);
				list.Add(RecuperatorCondition);
				list.Add(ParametersCondition);
				if (addFlowConditions)
				{
					list.Add(ConditionBase.CreateFlowCondition(CreateFlowData(), context.Id, PageOneData.UnitCategory));
				}
				break;
			case Category.ResidencyRecuperationUnit:
				list.Add(_residencyUnitsCondition);
				list.Add(_residencyUnitParametersCondition);
				if (addFlowConditions)
				{
					list.Add(ConditionBase.CreateFlowCondition(CreateFlowData(), context.Id, PageOneData.UnitCategory));
				}
				break;
			case Category.Catalog:
				list.Add(NameCondition);
				list.Add(TypeCondition);
				break;
			}
			ConditionGroup<Product> result = new ConditionGroup<Product>(list.ToArray());
			result.Operation = LogicalMultaryOperators.And;
			return result;
		}

		/// <summary>
		/// Does nothing while Condition or PageOneData is null or a rebuild is already running. It
		/// sets the comparer, filtration defaults and shared options for the category, brings
		/// InletVolumeFlow into range, and replaces the condition children before queueing a
		/// reload.
		/// </summary>
		private void ReconfigureCondition()
		{
			if (Condition == null || PageOneData == null || _isReconfiguringCondition)
			{
				return;
			}
			_isReconfiguringCondition = true;
			IDisposable disposable = null;
			// A suppression scope is opened only when none is active, and only a scope opened here
			// is disposed, so an enclosing scope stays in force.
			if (!Condition.SuppressingChangeNotifications)
			{
				disposable = Condition.SuppressChangeNotifications();
			}
			((ICollection<ICondition<Product>>)Condition.Children).Clear();
			switch (PageOneData.UnitCategory)
			{
			case Category.InletUnit:
				// The comparer is replaced only when its type differs, keeping the current
				// instance otherwise; Catalog always assigns the shared SpecificationTypeComparer.
				if (!(base.Comparer is ProductMaxFlowComparer))
				{
					base.Comparer = new ProductMaxFlowComparer();
				}
				// These selections run on every rebuild, including those triggered by flow or
				// pressure edits, so the filtration selection returns to these defaults each time.
				FiltrationCondition.F7Visible = true;
				FiltrationCondition.F5Visible = false;
				FiltrationCondition.G4Visible = false;
				FiltrationCondition.G4 = false;
				FiltrationCondition.F5 = false;
				FiltrationCondition.F7 = true;
				AlvoNor.Core.DataSource.Instance.CurrentOptions.UnitType = UnitType.SummerWinterUnit;
				break;
			case Category.RecuperationUnit:
				if (!(base.Comparer is CompoundComparer))
				{
					base.Comparer = new CompoundComparer();
				}
				FiltrationCondition.F7Visible = true;
				FiltrationCondition.F5Visible = true;
				FiltrationCondition.G4Visible = true;
				FiltrationCondition.G4 = true;
				FiltrationCondition.F5 = false;
				FiltrationCondition.F7 = false;
				// CurrentOptions belongs to the shared DataSource instance, so these writes affect
				// every user of it; RemoteControler is changed only for RecuperationUnit.
				AlvoNor.Core.DataSource.Instance.CurrentOptions.UnitType = UnitType.RecirculationUnit;
				AlvoNor.Core.DataSource.Instance.CurrentOptions.RemoteControler = false;
				break;
			case Category.ResidencyRecuperationUnit:
				if (!(base.Comparer is ProductMaxFlowComparer))
				{
					base.Comparer = new ProductMaxFlowComparer();
				}
				AlvoNor.Core.DataSource.Instance.CurrentOptions.UnitType = UnitType.RecirculationUnit;
				break;
			case Category.Catalog:
				base.Comparer = SpecificationTypeComparer.Instance;
				break;
			}
			// Runs before the new condition is built, so the flow condition uses the adjusted
			// inlet flow; the InletVolumeFlow change it may raise meets the re-entrancy guard.
			EnsureInletVolumeFlow();
			((ICollection<ICondition<Product>>)Condition.Children).Clear();
			((ICollection<ICondition<Product>>)Condition.Children).Add(CreateCondition(addFlowConditions: true));
			// Clears the deferral flag and drops the guard before EnqueLoadItems, so later changes
			// can rebuild again.
			_reconfigureCondition = false;
			disposable?.Dispose();
			_isReconfiguringCondition = false;
			EnqueLoadItems();
		}

		/// <summary>
		/// Uses a condition without ERP and flow terms, so the current flow does not narrow the
		/// products that define the range. It takes the lowest MinVolumeFlow and highest
		/// MaxVolumeFlow over all matching products and moves the inlet flow only when it lies
		/// outside that range.
		/// </summary>
		private void EnsureInletVolumeFlow()
		{
			ConditionGroup<Product> condition = CreateCondition(addFlowConditions: false);
			double minVolumeFlow = double.PositiveInfinity;
			double maxVolumeFlow = double.NegativeInfinity;
			foreach (Product item in base.DataSource.Query<Product>().Where((Product p) => condition.IsSatisfied(p)))
			{
				// The indexer is given NaN as its default, and NaN minimums are skipped, so
				// products without a minimum do not set the lower bound.
				object value = ((PropertyBase)MinVolumeFlowProperty.Instance)[item, double.NaN];
				if (value is double productMinVolumeFlow)
				{
					if (productMinVolumeFlow < minVolumeFlow && !double.IsNaN(productMinVolumeFlow))
					{
						minVolumeFlow = productMinVolumeFlow;
					}
				}
				// Reuses value; only a double result can raise the maximum.
				LorsaRa.Common.PropertyDefinitions.Helper.TryGetValue(MaxVolumeFlowProperty.Instance, item, out value);
				if (value is double productMaxVolumeFlow)
				{
					if (productMaxVolumeFlow > maxVolumeFlow)
					{
						maxVolumeFlow = productMaxVolumeFlow;
					}
				}
			}
			// When no product matches, both bounds stay infinite: the outer test is then true, but
			// the inner test leaves the flow unchanged.
			if (InletVolumeFlow < minVolumeFlow || InletVolumeFlow > maxVolumeFlow)
			{
				if (!double.IsInfinity(maxVolumeFlow) && !double.IsInfinity(minVolumeFlow))
				{
					// The minimum is converted to per-hour terms, raised by 200 and rounded to a
					// multiple of 100, then converted back. Example: a minimum equal to 300 per
					// hour gives 300 + 200 = 500, already a multiple of 100, so InletVolumeFlow
					// becomes 500/3600.
					double volumeFlow = LorsaRa.Common.Helper.RoundToMultiple(minVolumeFlow * 3600.0 + 200.0, 100.0) / 3600.0;
					InletVolumeFlow = volumeFlow;
				}
			}
		}

		/// <summary>
		/// InletUnit gets the single-fan check and both recuperation categories get the two-fan
		/// check; Catalog gets neither.
		/// </summary>
		private void AddERPLimitCondition(IList<ICondition<Product>> conditions)
		{
			if (PageOneData.UnitCategory == Category.InletUnit)
			{
				// The predicate is a method group, so it reads InletVolumeFlow and
				// InletExternalPressureLoss each time a product is tested, not when the condition
				// is built.
				conditions.Add(new PredicateCondition<Product>(IsInletUnitWithinErpLimit));
				return;
			}
			if (PageOneData.UnitCategory == Category.RecuperationUnit || PageOneData.UnitCategory == Category.ResidencyRecuperationUnit)
			{
				conditions.Add(new PredicateCondition<Product>(IsRecuperationUnitWithinErpLimit));
			}
		}

		/// <summary>
		/// Replaces the construction-time predicate: after setup only names ending in "ToolTip" are
		/// skipped.
		/// </summary>
		private bool SkipConditionMethod(string propertyName)
		{
			if (propertyName.EndsWith("ToolTip"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only UnitCategory changes reset the input defaults here; the condition rebuild for the
		/// same change arrives through the forwarded "PageOneData.UnitCategory" notification.
		/// </summary>
		private void OnPageOnePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "UnitCategory")
			{
				ReconfigureInputValues(sender as PageOneData);
			}
		}

		/// <summary>
		/// Every setter call raises its own change, so the inlet changes also reach
		/// DoOnPropertyChanged. RecuperationUnit gets twice the flow and twice the pressure loss of
		/// the other categories (100 against 50).
		/// </summary>
		private void ReconfigureInputValues(PageOneData pageOneData)
		{
			// Both requested temperatures receive the same default.
			RequestedTemperature = (RequestedSummerTemperature = 295.15);
			if (pageOneData.UnitCategory == Category.RecuperationUnit)
			{
				InletVolumeFlow = 0.05555555555555555;
				OutletVolumeFlow = 0.05555555555555555;
				InletExternalPressureLoss = 100.0;
				OutletExternalPressureLoss = 100.0;
			}
			else
			{
				InletVolumeFlow = 0.027777777777777776;
				OutletVolumeFlow = 0.027777777777777776;
				InletExternalPressureLoss = 50.0;
				OutletExternalPressureLoss = 50.0;
			}
		}

		/// <summary>
		/// Both flows share one FlowInterval, whose containments are built with fixed arguments:
		/// 5.0 for temperature and static pressure, 0.01 for volume flow, each paired with
		/// double.MaxValue.
		/// </summary>
		private MultiFlowData CreateFlowData()
		{
			MaterialInterval materialInterval = new MaterialInterval();
			materialInterval.Children.Add(LorsaRa.Physics.Materials.Intervals.Helper.ToMaterialContainment<double>(LorsaRa.Physics.Flows.Helper.TemperatureProperty, new DoubleToleranceContainment(5.0, double.MaxValue)));
			materialInterval.Children.Add(LorsaRa.Physics.Materials.Intervals.Helper.ToMaterialContainment<double>(LorsaRa.Physics.Flows.Helper.StaticPressureProperty, new DoubleToleranceContainment(5.0, double.MaxValue)));
			FlowInterval flowInterval = new FlowInterval(materialInterval);
			flowInterval.Children.Add(LorsaRa.Physics.Flows.Intervals.Helper.ToFlowContainment<double>(LorsaRa.Physics.Flows.Helper.VolumeFlowProperty, new DoubleToleranceContainment(0.01, double.MaxValue)));
			// Inlet and outlet flows start from the project's default inlet and outlet materials
			// under the combined winter-summer context, then take the current inlet and outlet
			// volume flows.
			Flow inletFlow = CreateFlow(_project.DefaultInletInputMaterial(Contexts.WinterSummerContextId), InletVolumeFlow);
			Flow outletFlow = CreateFlow(_project.DefaultOutletInputMaterial(Contexts.WinterSummerContextId), OutletVolumeFlow);
			// Each condition entry gets the flow and a clone of it, so the two objects it holds
			// are not the same instance.
			OneFlowConditionData inletData = new OneFlowConditionData(inletFlow, inletFlow.Clone() as Flow, flowInterval);
			OneFlowConditionData outletData = new OneFlowConditionData(outletFlow, outletFlow.Clone() as Flow, flowInterval);
			// Entries are keyed by the air inlet and air outlet condition tags.
			return new MultiFlowData
			{
				MultiData =
				{
					{ LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag, inletData },
					{ LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag, outletData }
				}
			};
		}

		/// <summary>
		/// Attached to HeatCondition in the constructor; ToolTip changes are ignored.
		/// </summary>
		private void CheckVolumeFlowOnConditionChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!(e.PropertyName == "ToolTip"))
			{
				EnsureInletVolumeFlow();
			}
		}

		/// <summary>
		/// Material properties are copied first and the volume flow is set afterwards, so the copy
		/// cannot overwrite the requested flow.
		/// </summary>
		private static Flow CreateFlow(DynamicProperties material, double volumeFlow)
		{
			Flow flow = new Flow();
			material.CopyTo(flow);
			flow.SetVolumeFlow(volumeFlow);
			return flow;
		}

		/// <summary>
		/// Products whose specification is not a unit with heater pass, as do those without a fan
		/// or whose fan has no volume-flow-dependent pressure graph; a product fails only when its
		/// fan's graph is outside the ERP limit at the inlet flow and pressure loss.
		/// </summary>
		private bool IsInletUnitWithinErpLimit(Product p)
		{
			if (!(p.Specification is LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification unitWithHeater))
			{
				return true;
			}
			Product fan = unitWithHeater.Data.Fan;
			if (fan != null)
			{
				if ((fan.Specification?.Data as LorsaRa.Products.HVAC.Components.Fan.Data)?.Air?.PressureCharacteristic is VolumeFlowDependantGraphCharacteristic fanCharacteristic && Helper.IsOutsideOfErpLimit(fanCharacteristic, InletVolumeFlow, InletExternalPressureLoss))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The first fan found with FindComponents(true) is checked against the inlet flow and
		/// pressure loss, and the first found with FindComponents(false) against the outlet values;
		/// either one outside the limit rejects the product, and a missing fan or graph passes.
		/// </summary>
		private bool IsRecuperationUnitWithinErpLimit(Product p)
		{
			if (!(p.Specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification recuperator))
			{
				return true;
			}
			Product fan = recuperator.Data.FindComponents<LorsaRa.Products.HVAC.Components.Fan.Specification>(true).FirstOrDefault();
			if (fan != null)
			{
				if ((fan.Specification?.Data as LorsaRa.Products.HVAC.Components.Fan.Data)?.Air?.PressureCharacteristic is VolumeFlowDependantGraphCharacteristic inletCharacteristic && Helper.IsOutsideOfErpLimit(inletCharacteristic, InletVolumeFlow, InletExternalPressureLoss))
				{
					return false;
				}
			}
			fan = recuperator.Data.FindComponents<LorsaRa.Products.HVAC.Components.Fan.Specification>(false).FirstOrDefault();
			if (fan != null)
			{
				if ((fan.Specification?.Data as LorsaRa.Products.HVAC.Components.Fan.Data)?.Air?.PressureCharacteristic is VolumeFlowDependantGraphCharacteristic outletCharacteristic && Helper.IsOutsideOfErpLimit(outletCharacteristic, OutletVolumeFlow, OutletExternalPressureLoss))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Orders products by the ERP2016 comparer, then by the max-flow comparer, then by
		/// ascending weight; each later step runs only when the earlier ones tie.
		/// </summary>
		private class CompoundComparer : IComparer<Product>
		{
			private ProductMaxFlowComparer _productMaxFlowComparer;

			public CompoundComparer()
			{
				_productMaxFlowComparer = new ProductMaxFlowComparer();
			}

			public int Compare(Product x, Product y)
			{
				int result = ERP2016Comparer.Instance.Compare(x, y);
				if (result != 0)
				{
					return result;
				}
				result = _productMaxFlowComparer.Compare(x, y);
				if (result != 0)
				{
					return result;
				}
				return LorsaRa.Products.Helper.Weight(x).CompareTo(LorsaRa.Products.Helper.Weight(y));
			}
		}
	}
}
