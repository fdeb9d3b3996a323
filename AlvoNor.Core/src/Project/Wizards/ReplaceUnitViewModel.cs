/*
 * Builds the view model for a dialog that picks a replacement for a unit already placed in a
 * project. The constructor sorts the replaced unit into one of three categories. It copies the
 * unit's construction orientation and its heating and cooling components into condition objects,
 * and reads flow, pressure loss and requested temperature from the project unit that contains it.
 * These feed an AND condition group handed to a DataSourceFilter, which loads matching products
 * and selects the first loaded item. OK, enabled only while a product is selected, navigates back
 * with true; Cancel navigates back with false.
 */
using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using AlvoNor.Core.Properties;
using LorsaRa.Physics.Flows;
using AlvoNor.Products;
using AlvoNor.Products.G3.Duovent;
using AlvoNor.Products.G3.EHR280;
using AlvoNor.Products.G3.EHR325;
using AlvoNor.Products.G3.RADB;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Containments;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Data;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows.Conditions;
using LorsaRa.Physics.Flows.Intervals;
using LorsaRa.Physics.Materials.Intervals;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using AlvoNor.Products.G3.CADB_S;
using AlvoNor.Products.G3.LORVILIA;

namespace AlvoNor.Core.Project.Wizards {
    /// <summary>
    /// The condition objects are exposed as public properties, and the same instances become
    /// children of the group built by CreateCondition, so edits made through these properties act
    /// on the filter's condition.
    /// </summary>
    public class ReplaceUnitViewModel : WindowViewModelBase<object> {
        private Product _selectedProduct;
        private readonly Project _project;
        private readonly Product _replacedUnit;
        private readonly FiltrationClassCondition _filtrationCondition;
        private readonly RecuperatorTypeCondition _recuperatorCondition;
        /// <summary>
        /// Created only for inlet and non-residential recuperation units; stays null for
        /// residential recuperation units.
        /// </summary>
        private readonly ConstructionParametersCondition _parametersCondition;
        private readonly HeatingTypeCondition _heatCondition;
        /// <summary>
        /// Created only for residential recuperation units; stays null otherwise.
        /// </summary>
        private readonly ResidencyUnitParametersCondition _residencyUnitParametersCondition;
        /// <summary>
        /// Set once in the constructor; every configuration flag and the branches in
        /// CreateCondition are derived from it.
        /// </summary>
        private readonly Category _unitType;
        private Flow _inletFlow;
        /// <summary>
        /// Assigned only for recuperation units; for inlet units it stays null, and
        /// FlowPropertiesProvider then hides the outlet properties that read it.
        /// </summary>
        private Flow _outletFlow;
        /// <summary>
        /// Both pressure losses and the requested temperature are copied from the project unit once
        /// in the constructor and are not refreshed afterwards.
        /// </summary>
        private double _inletExternalPressureLoss;
        private double _outletExternalPressureLoss;
        private double _requestedTemperature;
        private readonly ObservableCollection<IProperty> _productProperties;
        /// <summary>
        /// Per-branch flow data keyed by the inlet and outlet flow-condition tags, passed to the
        /// flow condition in CreateCondition.
        /// </summary>
        private readonly IMultiFlowData _flowData;
        private readonly LorsaRa.Data.DataSourceFilter<Product> _dataSourceFilter;
        /// <summary>
        /// Property descriptors built in the static constructor and listed by
        /// FlowPropertiesProvider; each is created from the name of the instance property of this
        /// class it describes.
        /// </summary>
        public static IProperty InletVolumeFlowProperty;
        public static IProperty OutletVolumeFlowProperty;
        public static IProperty InletExternalPressureLossProperty;
        public static IProperty OutletExternalPressureLossProperty;
        public static IProperty RequestedTemperatureProperty;
        public static IProperty InputTemperatureProperty;

        public static IProperty InputRelativeHumidityProperty;

        #region Constructors

        /// <summary>
        /// Each block creates a read-only descriptor by name and sets its group, its unit and the
        /// number format "F0", which shows no decimals. Flow, input temperature and humidity are
        /// persistent and take their names from resource keys; pressure losses and requested
        /// temperature are non-persistent, are explicitly marked read-only and have their names set
        /// directly. The Inlet and Outlet groups set here are what FlowPropertiesProvider uses to
        /// drop outlet entries.
        /// </summary>
        static ReplaceUnitViewModel() {
            {
                IProperty property = InletVolumeFlowProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<ReplaceUnitViewModel>("InletVolumeFlow", getOnly: true, hasPersistence: true, name: new ResourceValue<string>("VolumeFlow_Name"));
                Metadata.Group[property.Metadata] = Products.Properties.Resources.Inlet;
                Metadata.Quality[property.Metadata] = SI.Derived.CubicMeterPerSecond;
                Metadata.NumberFormat[property.Metadata] = "F0";
            }
            {
                IProperty property = OutletVolumeFlowProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<ReplaceUnitViewModel>("OutletVolumeFlow", getOnly: true, hasPersistence: true, name: new ResourceValue<string>("VolumeFlow_Name"));
                Metadata.Group[property.Metadata] = Products.Properties.Resources.Outlet;
                Metadata.Quality[property.Metadata] = SI.Derived.CubicMeterPerSecond;
                Metadata.NumberFormat[property.Metadata] = "F0";
            }
            {
                IProperty property = InletExternalPressureLossProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<ReplaceUnitViewModel>("InletExternalPressureLoss", getOnly: true, hasPersistence: false);
                Metadata.IsReadOnly[property.Metadata] = true;
                Metadata.Name[property.Metadata] = LorsaRa.Physics.Properties.Resources.ExternPressureLoss;
                Metadata.Group[property.Metadata] = Products.Properties.Resources.Inlet;
                Metadata.Quality[property.Metadata] = SI.Derived.Pascal;
                Metadata.NumberFormat[property.Metadata] = "F0";
            }
            {
                IProperty property = OutletExternalPressureLossProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<ReplaceUnitViewModel>("OutletExternalPressureLoss", getOnly: true, hasPersistence: false);
                Metadata.IsReadOnly[property.Metadata] = true;
                Metadata.Name[property.Metadata] = LorsaRa.Physics.Properties.Resources.ExternPressureLoss;
                Metadata.Group[property.Metadata] = Products.Properties.Resources.Outlet;
                Metadata.Quality[property.Metadata] = SI.Derived.Pascal;
                Metadata.NumberFormat[property.Metadata] = "F0";
            }
            {
                IProperty property = RequestedTemperatureProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<ReplaceUnitViewModel>("RequestedTemperature", getOnly: true, hasPersistence: false);
                Metadata.IsReadOnly[property.Metadata] = true;
                Metadata.Name[property.Metadata] = Resources.TemperatureRequested;
                Metadata.Group[property.Metadata] = Products.Properties.Resources.Inlet;
                Metadata.Quality[property.Metadata] = SI.Base.Kelvin;
                Metadata.NumberFormat[property.Metadata] = "F0";
            }
            {
                // Input temperature and humidity are grouped under environment properties rather
                // than Outlet, so they stay visible for inlet units too.
                IProperty property = InputTemperatureProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<ReplaceUnitViewModel>("InputTemperature", getOnly: true, hasPersistence: true, name: new ResourceValue<string>("Temperature_Name"));
                Metadata.Group[property.Metadata] = Resources.Project_EnvironmentProperties;
                Metadata.Quality[property.Metadata] = SI.Base.Kelvin;
                Metadata.NumberFormat[property.Metadata] = "F0";
            }
            {
                IProperty property = InputRelativeHumidityProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<ReplaceUnitViewModel>("InputRelativeHumidity", getOnly: true, hasPersistence: true, name: new ResourceValue<string>("RelativeHumidity_Name"));
                Metadata.Group[property.Metadata] = Resources.Project_EnvironmentProperties;
                Metadata.Quality[property.Metadata] = SI.Derived.RelativeHumidity;
                Metadata.NumberFormat[property.Metadata] = "F0";
            }
        }

        /// <summary>
        /// The order of steps matters: _unitType must be set before the configuration flags are
        /// read; the flows must be read before the flow data clones them; and the filter gets its
        /// source, condition and comparer only after every condition object exists.
        /// </summary>
        public ReplaceUnitViewModel(Project project, Product replacedUnit) {
            ValidationHelper.ValidateNonNullArgument(project, "project");
            ValidationHelper.ValidateNonNullArgument(replacedUnit, "replacedUnit");
            WindowTitle = Resources.ReplaceUnit;
            _dataSourceFilter = new LorsaRa.Data.DataSourceFilter<Product>(AppInitialization.Instance.BackgroundTaskScheduler, AppInitialization.Instance.MainThreadTaskScheduler);
            // Property changes for which this predicate returns true are matched by name. For
            // example, "InletFlow" is matched by Contains("Flow") and "CodeText" by
            // EndsWith(".Text") fails since it lacks the dot, while "ElectricHeater" matches none
            // of the tests.
            _dataSourceFilter.SkipConditionChangePredicate = (propertyName) => propertyName.EndsWith("IsValid") || propertyName.EndsWith("ToolTip") || propertyName.Contains("Flow") || propertyName.EndsWith(".Text");
            // The columns shown for candidate products: type, weight, width, height and depth.
            _productProperties = new ObservableCollection<IProperty>();
            _productProperties.Add(Product.TypeProperty);
            _productProperties.Add(LorsaRa.Products.Helper.WeightProperty.Property);
            _productProperties.Add(LorsaRa.Products.Helper.WidthProperty.Property);
            _productProperties.Add(LorsaRa.Products.Helper.HeightProperty.Property);
            _productProperties.Add(LorsaRa.Products.Helper.DepthProperty.Property);
            _project = project;
            _replacedUnit = replacedUnit;
            // Recuperator specifications whose exact runtime type is in ResidentialUnitTypes
            // become residential recuperation units. Other recuperators become plain recuperation
            // units, and any other specification is treated as an inlet unit.
            if(replacedUnit.Specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification) {
                if(AlvoNor.Products.Helper.ResidentialUnitTypes.Contains(replacedUnit.Specification.GetType())) {
                    _unitType = Category.ResidencyRecuperationUnit;
                } else _unitType = Category.RecuperationUnit;
            }
            else _unitType = Category.InletUnit;

            _filtrationCondition = new FiltrationClassCondition();
            _recuperatorCondition = new RecuperatorTypeCondition();

            // InletUnitConfiguration and RecuperationUnitConfiguration together cover inlet and
            // non-residential recuperation units. Residential recuperation units instead use the
            // residency parameters condition, so only one of the two construction conditions is
            // ever created.
            if(InletUnitConfiguration || RecuperationUnitConfiguration) {
                _parametersCondition = new ConstructionParametersCondition();
                // Orientation is copied as two flags. For example, a Horizontal unit gives
                // Horizontal true and Vertical false. A specification without construction leaves
                // both allowed.
                if(replacedUnit.Specification is ISpecificationWithConstruction origSpec) {
                    ParametersCondition.HorizontalConstruction = origSpec.Construction == Construction.Horizontal;
                    ParametersCondition.VerticalConstruction = origSpec.Construction == Construction.Vertical;
                }
                else {
                    ParametersCondition.VerticalConstruction = true;
                    ParametersCondition.HorizontalConstruction = true;
                }
            } else if(ResidencyRecuperationUnitConfiguration) {
                _residencyUnitParametersCondition = new ResidencyUnitParametersCondition();
                if(replacedUnit.Specification is ISpecificationWithConstruction origSpec) {
                    _residencyUnitParametersCondition.HorizontalConstruction = origSpec.Construction == Construction.Horizontal;
                    _residencyUnitParametersCondition.VerticalConstruction = origSpec.Construction == Construction.Vertical;
                }
                else {
                    _residencyUnitParametersCondition.VerticalConstruction = true;
                    _residencyUnitParametersCondition.HorizontalConstruction = true;
                }
            }
            _heatCondition = new HeatingTypeCondition();
            // Writes to the shared DataSource singleton's options: Inlet for inlet units, Outlet
            // for both recuperation categories. The setting is visible to every other user of
            // DataSource.Instance.
            DataSource.Instance.CurrentOptions.UnitType = (UnitType == Category.InletUnit) ? Products.UnitType.Inlet : Products.UnitType.Outlet;

            // Finds the project unit whose components include the replaced unit; First throws
            // InvalidOperationException if none does.
            UnitData unit = project.Products.First(u => u.AllComponents.Contains(replacedUnit));
            // _inletFlow keeps a reference to the branch's flow object, so InletVolumeFlow reads
            // it live, while the pressure loss and temperature below are copied values.
            _inletFlow = unit.AirInletBranch.InputFlow;
            _inletExternalPressureLoss = unit.AirInletBranch.ExternPressureLoss;
            _requestedTemperature = unit.AirInletBranch.RequestedOutputTemperature;
            if(RecuperationUnit) {
                _outletFlow = unit.AirOutletBranch.InputFlow;
                _outletExternalPressureLoss = unit.AirOutletBranch.ExternPressureLoss;
            }
            // Each flag is true when the replaced unit holds at least one component of that
            // specification type, so candidates are filtered against the same heater and cooler
            // set.
            HeatCondition.ElectricHeater = !ConditionBase.GetComponents(replacedUnit, typeof(LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)).IsNullOrEmpty();
            HeatCondition.WaterHeater = !ConditionBase.GetComponents(replacedUnit, typeof(LorsaRa.Products.HVAC.Components.Heater.Water.Specification)).IsNullOrEmpty();
            HeatCondition.WaterCooler = !ConditionBase.GetComponents(replacedUnit, typeof(LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)).IsNullOrEmpty();
            HeatCondition.DirectEvaporator = !ConditionBase.GetComponents(replacedUnit, typeof(LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)).IsNullOrEmpty();
            {
                // Tolerance containments for temperature, static pressure and volume flow. The
                // single FlowInterval built here is shared by the inlet and outlet entries.
                MaterialInterval materialInterval = new MaterialInterval();
                materialInterval.Children.Add(LorsaRa.Physics.Materials.Intervals.Helper.ToMaterialContainment<double>(LorsaRa.Physics.Flows.Helper.TemperatureProperty, new LorsaRa.Common.Containments.DoubleToleranceContainment(5, double.MaxValue)));
                materialInterval.Children.Add(LorsaRa.Physics.Materials.Intervals.Helper.ToMaterialContainment<double>(LorsaRa.Physics.Flows.Helper.StaticPressureProperty, new LorsaRa.Common.Containments.DoubleToleranceContainment(5, double.MaxValue)));
                FlowInterval fvi = new FlowInterval(materialInterval);
                fvi.Children.Add(LorsaRa.Physics.Flows.Intervals.Helper.ToFlowContainment<double>(LorsaRa.Physics.Flows.Helper.VolumeFlowProperty, new LorsaRa.Common.Containments.DoubleToleranceContainment(0.01, double.MaxValue)));
                _flowData = new MultiFlowData();
                // Pairs the live inlet flow with a clone of it, together with the tolerance
                // interval, under the inlet tag.
                OneFlowConditionData oneFlowData = new OneFlowConditionData(InletFlow, InletFlow.Clone() as Flow, fvi);
                _flowData.MultiData.Add(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag, oneFlowData);
                if(RecuperationUnit) {
                    OneFlowConditionData outOneFlowData = new OneFlowConditionData(OutletFlow, OutletFlow.Clone() as Flow, fvi);
                    _flowData.MultiData.Add(LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag, outOneFlowData);
                }
            }
            // Assigned in this order so that the condition, comparer and automatic loading apply
            // to a filter that already has its data source.
            _dataSourceFilter.DataSource = DataSource.Instance;
            _dataSourceFilter.Condition = CreateCondition();
            _dataSourceFilter.Comparer = new ProductMaxFlowComparer();
            _dataSourceFilter.AutoLoadItems = true;
            // Subscribed so that the selection follows each finished load; see
            // OnDataSourceFilterPropertyChanged.
            _dataSourceFilter.PropertyChanged += OnDataSourceFilterPropertyChanged;
        }

        #endregion

        public Project Project {
            get {
                return _project;
            }
        }

        #region Methods

        /// <summary>
        /// Turns off automatic loading before detaching the condition and the data source from the
        /// filter.
        /// </summary>
        public override void Clear() {
            _dataSourceFilter.AutoLoadItems = false;
            _dataSourceFilter.Condition = null;
            _dataSourceFilter.DataSource = null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets filtration condition.
        /// </summary>
        public FiltrationClassCondition FiltrationCondition {
            get {
                return _filtrationCondition;
            }
        }

        /// <summary>
        /// Gets recuperator condition.
        /// </summary>
        public RecuperatorTypeCondition RecuperatorCondition {
            get {
                return _recuperatorCondition;
            }
        }

        /// <summary>
        /// Gets parameters condition.
        /// </summary>
        public ConstructionParametersCondition ParametersCondition {
            get {
                return _parametersCondition;
            }
        }

        /// <summary>
        /// Gets heat condition.
        /// </summary>
        public HeatingTypeCondition HeatCondition {
            get {
                return _heatCondition;
            }
        }

        /// <summary>
        /// Gets residency unit condition.
        /// </summary>
        public ResidencyUnitParametersCondition ResidencyUnitParametersCondition {
            get {
                return _residencyUnitParametersCondition;
            }
        }

        /// <summary>
        /// Gets volume flow.
        /// </summary>
        public double InletVolumeFlow {
            // Recomputed from the flow object on each read, so it follows changes made to the
            // project unit's inlet flow.
            get {
                return InletFlow.VolumeFlow();
            }
        }

        /// <summary>
        /// Gets volume flow.
        /// </summary>
        public double OutletVolumeFlow {
            // Reads OutletFlow, which is null for inlet units; FlowPropertiesProvider leaves this
            // property out for them.
            get {
                return OutletFlow.VolumeFlow();
            }
        }

        /// <summary>
        /// Gets external pressure loss.
        /// </summary>
        public double InletExternalPressureLoss {
            get {
                return _inletExternalPressureLoss;
            }
        }

        /// <summary>
        /// Gets external pressure loss.
        /// </summary>
        public double OutletExternalPressureLoss {
            get {
                return _outletExternalPressureLoss;
            }
        }

        /// <summary>
        /// Gets requested temperature.
        /// </summary>
        public double RequestedTemperature {
            get {
                return _requestedTemperature;
            }
        }

        public double InputTemperature {
            get {
                // Read on each access from the project's default inlet input material for the
                // winter/summer context, not from the replaced unit.
                return _project.DefaultInletInputMaterial(Contexts.WinterSummerContextId).Temperature();
            }
        }

        public double InputRelativeHumidity {
            get {
                // Uses the same project material and context as InputTemperature.
                return _project.DefaultInletInputMaterial(Contexts.WinterSummerContextId).RelativeHumidity();
            }
        }

        /// <summary>
        /// Gets inlet flow.
        /// </summary>
        public Flow InletFlow {
            get {
                return _inletFlow;
            }
        }

        public Flow OutletFlow {
            get {
                return _outletFlow;
            }
        }

        /// <summary>
        /// Gets unit type.
        /// </summary>
        public Category UnitType {
            get {
                return _unitType;
            }
        }

        /// <summary>
        /// Gets recuperation unit.
        /// </summary>
        public bool RecuperationUnit {
            get {
                // True for both residential and non-residential recuperation units; it decides
                // whether outlet flow data is read and whether outlet properties are shown.
                return UnitType == Category.ResidencyRecuperationUnit || UnitType == Category.RecuperationUnit;
            }
        }

        /// <summary>
        /// Gets inlet unit configuration.
        /// </summary>
        public bool InletUnitConfiguration {
            get {
                // Despite its name, this is also true for non-residential recuperation units;
                // together with RecuperationUnitConfiguration it decides whether
                // ConstructionParametersCondition is created.
                return UnitType == Category.InletUnit || UnitType == Category.RecuperationUnit;
            }
        }

        /// <summary>
        /// Gets recuperation unit configuration.
        /// </summary>
        public bool RecuperationUnitConfiguration {
            get {
                return UnitType == Category.RecuperationUnit;
            }
        }

        /// <summary>
        /// Gets residence recuperation unit configuration.
        /// </summary>
        public bool ResidencyRecuperationUnitConfiguration {
            get {
                return UnitType == Category.ResidencyRecuperationUnit;
            }
        }

        /// <summary>
        /// Gets product properties.
        /// </summary>
        public ObservableCollection<IProperty> ProductProperties {
            get {
                return _productProperties;
            }
        }

        /// <summary>
        /// Gets replaced unit.
        /// </summary>
        public Product ReplacedUnit {
            get {
                return _replacedUnit;
            }
        }

        /// <summary>
        /// Gets working data source.
        /// </summary>
        public DataSourceFilter<Product> DataSourceFilter {
            get {
                return _dataSourceFilter;
            }
        }

        /// <summary>
        /// Gets or sets SelectedProduct
        /// </summary>
        public Product SelectedProduct {
            get {
                return _selectedProduct;
            }
            set {
                // Passes the inequality test and the new value to SetValue under the
                // "SelectedProduct" property name.
                SetValue<Product>("SelectedProduct", _selectedProduct != value, value, ref _selectedProduct);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Acts only when IsLoadingItems has just turned false. It then selects the first loaded
        /// item, or null when nothing matched; a null selection disables OK through OnCanOK.
        /// </summary>
        private void OnDataSourceFilterPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName == "IsLoadingItems" && !_dataSourceFilter.IsLoadingItems) {
                if(!_dataSourceFilter.Items.IsNullOrEmpty()) SelectedProduct = _dataSourceFilter.Items.First();
                else SelectedProduct = null;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Every child must pass: product container, family exclusions, a category-specific
        /// specification filter, filtration, heating, a different type from the replaced unit, and
        /// the flow condition built from _flowData.
        /// </summary>
        private ICondition<Product> CreateCondition() {
            ConditionGroup<Product> coditionGroup = new ConditionGroup<Product>(LogicalMultaryOperators.And);
            coditionGroup.Operation = LogicalMultaryOperators.And;
            coditionGroup.Children.Add(ProductContainerCondition.Instance);
            coditionGroup.Children.Add(new PredicateCondition<Product>(p => {
                // Products without a specification pass. CADB_S and LORVILIA specifications are
                // rejected, as are types whose full name starts with one of three prefixes. Each
                // prefix ends in a dot, so "DuoventCompact." does not match
                // "DuoventCompactRV.Spec", which is why each family is listed separately.
                string typeName = p.Specification?.GetType().FullName;
                if(typeName is null) {
                    return true;
                }
                else if (p.Specification is AlvoNor.Products.G3.CADB_S.Specification || p.Specification is AlvoNor.Products.G3.LORVILIA.Specification) {
                    return false;
                }
                else if (typeName.StartsWith("AlvoNor.Products.G3.DuoventCompactDVTop.") || typeName.StartsWith("AlvoNor.Products.G3.DuoventCompact.") || typeName.StartsWith("AlvoNor.Products.G3.DuoventCompactRV.")) {
                    return false;
                }
                else {
                    return true;
                }
            }         ));
            // Only the recuperation branch adds RecuperatorCondition and ParametersCondition; the
            // residential branch adds the residency condition instead, and the inlet branch adds
            // only a specification filter.
            if(UnitType == Category.RecuperationUnit) {
                coditionGroup.Children.Add(new ProductSpecificationCondition(typeof(LorsaRa.Products.HVAC.Units.Recuperator.Specification), new Type[] { typeof(AlvoNor.Products.G3.Duovent.Specification), typeof(AlvoNor.Products.G3.RADB.Specification) }));   
                coditionGroup.Children.Add(RecuperatorCondition);
                coditionGroup.Children.Add(ParametersCondition);
            }
            else if(UnitType == Category.InletUnit) {
                coditionGroup.Children.Add(new ProductSpecificationCondition(typeof(LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification)));
            }
            else if(UnitType == Category.ResidencyRecuperationUnit) {
                coditionGroup.Children.Add(new ProductSpecificationCondition(new Type[] { typeof(AlvoNor.Products.G3.EHR280.Specification), typeof(AlvoNor.Products.G3.EHR325.Specification) }));
                coditionGroup.Children.Add(_residencyUnitParametersCondition);
            }
            coditionGroup.Children.Add(FiltrationCondition);
            coditionGroup.Children.Add(HeatCondition);

            // The replaced type is captured once. string.Equals is ordinal and treats two nulls as
            // equal, so a candidate is dropped when its type equals the replaced one, including
            // when both are null.
            string replacetUnitType = _replacedUnit.Type.CurrentOrDefault();
            coditionGroup.Children.Add(new PredicateCondition<Product>(p => { return !string.Equals(p.Type.CurrentOrDefault(), replacetUnitType); }));
            // Combines the inlet and, for recuperators, outlet flow data with the unit category.
            coditionGroup.Children.Add(ConditionBase.CreateFlowCondition(_flowData,null,UnitType));
            return coditionGroup;
        }

        /// <summary>
        /// Builds a water flow pair: the first flow gets volume flow 0.01, zero static and total
        /// pressure, and the project's default water-heater input material for its first context.
        /// The second is a temperature of -10 marked as a difference. First throws if the project
        /// has no contexts.
        /// </summary>
        private IOneFlowData CreateWaterFlowData() {
            Flow waterFlow1 = new Flow();
            Flow waterFlow2 = new Flow();
            IFlowInterval waterFlowInterval = new FlowInterval(new MaterialInterval());
            waterFlow1.SetVolumeFlow(0.01);
            waterFlow1.SetStaticPressure(0);
            waterFlow1.SetTotalPressure(0);
            _project.DefaultWaterHeaterInputMaterial(_project.Contexts.First().Id).CopyTo(waterFlow1.DP, false);
            waterFlow2.SetTemperature(-10);
            LorsaRa.Physics.Flows.Helper.SetIsDifference(waterFlow2, true);
            return new OneFlowConditionData(waterFlow1, waterFlow2, waterFlowInterval);
        }

        #endregion

        #region Initializer overrides

        /// <summary>
        /// Initializes commands.
        /// </summary>
        protected override void InitCommands() {
            // The OK command is labelled with the Replace resource and is enabled by OnCanOK.
            Commands.Add(OnOK, OnCanOK, "OK", Resources.Replace);
            LorsaRa.Common.MVVM.Helper.AddCancelCommand(Commands, OnCancel);
        }

        #endregion

        #region Command handlers

        private bool OnCanOK() {
            // OK is possible only while a loaded product is selected.
            return SelectedProduct != null;
        }

        private void OnOK() {
            // Returns true to the caller.
            NavigateBack(true);
        }

        private void OnCancel() {
            // Returns false to the caller.
            NavigateBack(false);
        }

        #endregion

        /// <summary>
        /// Supplies the read-only flow and environment properties for a ReplaceUnitViewModel
        /// through a shared singleton instance.
        /// </summary>
        public class FlowPropertiesProvider : PropertyProvider {
            public static readonly FlowPropertiesProvider Instance = new FlowPropertiesProvider();

            private static object _inletGroup;
            private static object _outletGroup;

            private static readonly IList<IProperty> FlowProperties = new List<IProperty>();

            #region Constructors

            /// <summary>
            /// Reading the outer class's static fields makes the runtime run ReplaceUnitViewModel's
            /// static constructor first, so the descriptors and their group metadata exist here.
            /// Both group objects are captured from the volume-flow descriptors.
            /// </summary>
            static FlowPropertiesProvider() {
                _inletGroup = Metadata.Group[InletVolumeFlowProperty.Metadata];
                _outletGroup = Metadata.Group[OutletVolumeFlowProperty.Metadata];
                FlowProperties.Add(InletVolumeFlowProperty);
                FlowProperties.Add(InletExternalPressureLossProperty);
                FlowProperties.Add(OutletVolumeFlowProperty);
                FlowProperties.Add(OutletExternalPressureLossProperty);
                FlowProperties.Add(RequestedTemperatureProperty);
                FlowProperties.Add(InputTemperatureProperty);
                FlowProperties.Add(InputRelativeHumidityProperty);
            }

            #endregion

            protected override bool DoIsValid(object item) {
                // Only ReplaceUnitViewModel instances are handled; DoPropertiesOf casts the item
                // on that basis.
                return item is ReplaceUnitViewModel;
            }

            protected override void DoPropertiesOf(object item, List<IProperty> properties) {
                // Recuperation units get all seven properties. Other units lose those whose group
                // equals the outlet group, which are OutletVolumeFlow and
                // OutletExternalPressureLoss, leaving five.
                if((item as ReplaceUnitViewModel).RecuperationUnit) properties.Add(FlowProperties);
                else {
                    properties.Add(FlowProperties.Where(p => !Metadata.Group[p.Metadata].Equals(_outletGroup)));
                }
            }
        }
    }
}
