/*
 * Acts as a shared static registry for the product layer. It declares DynamicProperty descriptors,
 * each pairing a string name with a CLR type, and a few of them also take a default-value lambda.
 * It also holds shared layer ids, group names, colors, mesh parameters, product comparers and
 * electric-symbol geometry. Fields marked readonly can only be assigned during Helper's static
 * initialization. The Guid, string, data-source and comparer fields without readonly can be
 * reassigned by any code at any time, and readers get whatever was assigned last.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Colors;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using AlvoNor.Service.Common;
using System.Collections;
using Point3 = LorsaRa.Math.LinearAlgebra.Vector3;

namespace AlvoNor.Products
{
  public static partial class Helper
  {
    #region dynamic property definitions

    /// <summary>
    /// The Immediate* descriptors are typed double? (or string for the class and condensation
    /// entries), so a product can carry "no value" distinctly from zero.
    /// </summary>
    public static readonly DynamicProperty ImmediateRecuperationEffectivityProperty =
      new DynamicProperty("ImmediateRecuperationEffectivity", typeof(double?));
    public static readonly DynamicProperty ImmediateHumidityEffectivityProperty =
      new DynamicProperty("ImmediateHumidityEffectivity", typeof(double?));
    public static readonly DynamicProperty ImmediateRecuperationEffectivityWithoutCondensationProperty =
      new DynamicProperty("ImmediateRecuperationEffectivityWithoutCondensation", typeof(double?));
    public static readonly DynamicProperty ImmediateEnergyEfficiencyProperty =
      new DynamicProperty("ImmediateEnergyEfficiency", typeof(double?));
    /// <summary>
    /// Typed string rather than a numeric type, so the class is held as text.
    /// </summary>
    public static readonly DynamicProperty ImmediateEnergyEfficiencyClassProperty =
      new DynamicProperty("ImmediateEnergyEfficiencyClass", typeof(string));
    public static readonly DynamicProperty ImmediateInletHeatRecoveryDryProperty =
      new DynamicProperty("ImmediateInletHeatRecoveryDry", typeof(double?));
    public static readonly DynamicProperty ImmediateInletHeatRecoveryWetProperty =
      new DynamicProperty("ImmediateInletHeatRecoveryWet", typeof(double?));
    public static readonly DynamicProperty ImmediateOutletWaterCondensationProperty =
      new DynamicProperty("ImmediateOutletWaterCondensation", typeof(string));
    /// <summary>
    /// Typed bool?, which allows three states: true, false and unset.
    /// </summary>
    public static readonly DynamicProperty IsCableWithStarProperty =
      new DynamicProperty("IsCableWithStar", typeof(bool?));
    public static readonly DynamicProperty FlangeTypeProperty =
      new DynamicProperty("FlangeType", typeof(string));
    /// <summary>
    /// Nullable int, so an absent count is distinguishable from a count of zero.
    /// </summary>
    public static readonly DynamicProperty CountProperty =
      new DynamicProperty("Count", typeof(int?));
    public static readonly DynamicProperty CondensateDrainProperty =
      new DynamicProperty("CondensateDrain", typeof(string));
    /// <summary>
    /// The registered name "WaterConnection" differs from the field name, so anything keyed by the
    /// property's string name must use "WaterConnection".
    /// </summary>
    public static readonly DynamicProperty WaterPortDescriptionProperty =
      new DynamicProperty("WaterConnection", typeof(string));
    public static readonly DynamicProperty UnitTypeProperty =
      new DynamicProperty("UnitType", typeof(string));
    public static readonly DynamicProperty DigiregUnitTypeProperty =
      new DynamicProperty("DigiregUnitType", typeof(string));
    public static readonly DynamicProperty UnitRoofSizeProperty =
      new DynamicProperty("UnitRoofSize", typeof(int?));
    public static readonly DynamicProperty PriceListKeyProperty =
      new DynamicProperty("PriceListKey", typeof(string));
    public static readonly DynamicProperty ClearPriceListKeyProperty =
      new DynamicProperty("ClearPriceListKey", typeof(string));
    /// <summary>
    /// Registered as "BoundingBoxDimensionsGroup", spelled differently from the field name, and
    /// typed as Data rather than a scalar.
    /// </summary>
    public static readonly DynamicProperty BoundingBoxDimesionsGroupProperty =
      new DynamicProperty("BoundingBoxDimensionsGroup", typeof(Data));
    /// <summary>
    /// Non-nullable bool, so it has no unset state. It sits alongside a descriptor carrying a whole
    /// WaterTemperatureData object.
    /// </summary>
    public static readonly DynamicProperty ValidWaterTemperatureDataProperty =
      new DynamicProperty("ValidWaterTemperatureData", typeof(bool));
    public static readonly DynamicProperty WaterTemperatureDataProperty =
      new DynamicProperty("WaterTemperatureData", typeof(WaterTemperatureData));
    public static readonly DynamicProperty AmbienceNoiseDistanceProperty =
      new DynamicProperty("AmbienceNoiseDistance", typeof(double));
    public static readonly DynamicProperty AmbienceNoiseDirectionalFactorProperty =
      new DynamicProperty("AmbienceNoiseDirectionalFactor", typeof(double));
    /// <summary>
    /// The main electrical values from here through OutletFanPower are non-nullable double. Unlike
    /// the Immediate* group, they cannot represent an absent value.
    /// </summary>
    public static readonly DynamicProperty MainCurrentProperty =
      new DynamicProperty("MainCurrent", typeof(double));
    public static readonly DynamicProperty MainBreakerTypeProperty =
      new DynamicProperty("MainBreakerType", typeof(string));
    public static readonly DynamicProperty HeatingSectionsProperty =
      new DynamicProperty("HeatingSections", typeof(int));
    public static readonly DynamicProperty HeaterPowerProperty =
      new DynamicProperty("HeaterPower", typeof(double));
    public static readonly DynamicProperty HeaterVoltageProperty =
      new DynamicProperty("HeaterVoltage", typeof(double));
    public static readonly DynamicProperty HeaterCurrentProperty =
      new DynamicProperty("HeaterCurrent", typeof(double));
    public static readonly DynamicProperty FanCurrentProperty =
      new DynamicProperty("FanCurrent", typeof(double));
    public static readonly DynamicProperty InletFanVoltageProperty =
      new DynamicProperty("InletFanVoltage", typeof(double));
    public static readonly DynamicProperty InletFanPowerProperty =
      new DynamicProperty("InletFanPower", typeof(double));
    public static readonly DynamicProperty OutletFanVoltageProperty =
      new DynamicProperty("OutletFanVoltage", typeof(double));
    public static readonly DynamicProperty OutletFanPowerProperty =
      new DynamicProperty("OutletFanPower", typeof(double));
    /// <summary>
    /// The SSR heater current and count are typed string, not numeric, so consumers receive text
    /// and must parse it if they need arithmetic.
    /// </summary>
    public static readonly DynamicProperty SSRHeaterCurrentProperty =
      new DynamicProperty("SSRHeaterCurrent", typeof(string));
    public static readonly DynamicProperty SSRHeaterCountProperty =
      new DynamicProperty("SSRHeaterCount", typeof(string));
    public static readonly DynamicProperty GroupIndexProperty =
           new DynamicProperty("GroupIndex", typeof(int));
    /// <summary>
    /// The four branch-line descriptors carry List&lt;Point3&gt;, and Point3 is the alias for
    /// Vector3 declared in the usings, so each point is a 3D vector.
    /// </summary>
    public static readonly DynamicProperty BranchLinePointsProperty =
      new DynamicProperty("BranchLinePoints", typeof(List<Point3>));
    public static readonly DynamicProperty InletBranchLinePointsProperty =
      new DynamicProperty("InletBranchLinePoints", typeof(List<Point3>));
    public static readonly DynamicProperty OutletBranchLinePointsProperty =
      new DynamicProperty("OutletBranchLinePoints", typeof(List<Point3>));
    public static readonly DynamicProperty CirculationBranchLinePointsProperty =
      new DynamicProperty("CirculationBranchLinePoints", typeof(List<Point3>));
    public static readonly DynamicProperty SupportsAnalogControlProperty =
      new DynamicProperty("SupportsAnalogControl", typeof(bool?));
    public static readonly DynamicProperty FluidTypeProperty =
      new DynamicProperty("FluidType", typeof(string));
    public static readonly DynamicProperty GlycolConcentrationProperty =
      new DynamicProperty("GlycolConcentration", typeof(string));
    public static readonly DynamicProperty CoolingMediumProperty =
      new DynamicProperty("CoolingMedium", typeof(string));
    public static readonly DynamicProperty FilterContentProperty =
      new DynamicProperty("FilterContent", typeof(string));
    /// <summary>
    /// Carries a full ErPData object instead of a single value. RegulatorPlacement and
    /// RegulationMainSystem below follow the same pattern with their own types.
    /// </summary>
    public static readonly DynamicProperty ErPDataProperty =
      new DynamicProperty("ErPData", typeof(ErPData));
    public static readonly DynamicProperty RegulatorPlacementProperty =
      new DynamicProperty("RegulatorPlacement", typeof(RegulatorPlacement));
    public static readonly DynamicProperty AirQualitySensorProperty =
      new DynamicProperty("AirQualitySensor", typeof(string));
    public static readonly DynamicProperty AirHumiditySensorProperty =
      new DynamicProperty("AirHumiditySensor", typeof(string));
    public static readonly DynamicProperty AirQualitySensorPowerProperty =
      new DynamicProperty("AirQualitySensorPower", typeof(double));
    public static readonly DynamicProperty AirHumiditySensorPowerProperty =
      new DynamicProperty("AirHumiditySensorPower", typeof(double));
    public static readonly DynamicProperty HygieneMinimumProperty =
      new DynamicProperty("HygieneMinimum", typeof(double));
    /// <summary>
    /// NumberOfControlers is a plain int. AvailableControlersProperty, right after it, has no
    /// initializer in this declaration.
    /// </summary>
    public static readonly DynamicProperty NumberOfControlersProperty =
      new DynamicProperty("NumberOfControlers", typeof(int));
    /// <summary>
    /// Static readonly without an initializer here, so it can only be assigned inside Helper's
    /// static initialization.
    /// </summary>
    public static readonly DynamicProperty AvailableControlersProperty;
    public static readonly DynamicProperty RegulationMainSystemProperty =
      new DynamicProperty("RegulationMainSystem", typeof(RegulationMainSystem));
    public static readonly DynamicProperty DesiredCO2ConcentrationProperty =
      new DynamicProperty("DesiredCO2Concentration", typeof(double));
    public static readonly DynamicProperty DesiredRelativeHumidityProperty =
      new DynamicProperty("DesiredRelativeHumidity", typeof(double));
    public static readonly DynamicProperty MinimalPowerInAutoModeProperty =
      new DynamicProperty("MinimalPowerInAutoMode", typeof(double));
    public static readonly DynamicProperty HasAirMixingProperty =
      new DynamicProperty("HasAirMixing", typeof(bool));
    public static readonly DynamicProperty HasCirculationProperty =
      new DynamicProperty("HasCirculation" ,typeof(bool));
    public static readonly DynamicProperty UnitDesignProperty =
      new DynamicProperty("UnitDesign", typeof(string));
    public static readonly DynamicProperty FilterAccessProperty =
      new DynamicProperty("FilterAccess", typeof(string));
    /// <summary>
    /// Holds a list of strings, which pairs with the single-string FilterAccess descriptor above.
    /// </summary>
    public static readonly DynamicProperty AvailableFilterAccessProperty =
      new DynamicProperty("AvailableFilterAccess", typeof(List<string>));
    public static readonly DynamicProperty IsDismountableProperty =
      new DynamicProperty("IsDismountable", typeof(bool));
    /// <summary>
    /// SFPClass is a non-nullable int, while the SFP value itself is double? and can be unset.
    /// </summary>
    public static readonly DynamicProperty SFPClassProperty =
      new DynamicProperty("SFPClass", typeof(int));
    public static readonly DynamicProperty SFPProperty =
      new DynamicProperty("SFP", typeof(double?));
    public static readonly DynamicProperty ERPStaticEfficiencyProperty =
      new DynamicProperty("ERPStaticEfficiency", typeof(double?));
    public static readonly DynamicProperty ERPClass2015Property =
      new DynamicProperty("ERPClass2015", typeof(string));
    /// <summary>
    /// Only this descriptor and the next two pass a third argument: a parameterless lambda. This
    /// one returns 45.0, EvaporationTemperature's returns 7.0 and PerceptiblePower's returns 0.0.
    /// </summary>
    public static readonly DynamicProperty CondensationTemperatureProperty =
      new DynamicProperty("CondensationTemperature", typeof(double),
      () => 45.0);
    public static readonly DynamicProperty EvaporationTemperatureProperty =
      new DynamicProperty("EvaporationTemperature", typeof(double),
      () => 7.0);
    public static readonly DynamicProperty PerceptiblePowerProperty =
      new DynamicProperty("PerceptiblePower", typeof(double),
      () => 0.0);
    public static readonly DynamicProperty ExteriorDesignProperty =
      new DynamicProperty("ExteriorDesign", typeof(string));
    public static readonly DynamicProperty WaterMixingValveDesignProperty =
      new DynamicProperty("WaterMixingValveDesign",typeof(string));
    public static readonly DynamicProperty TransportModulesProperty =
      new DynamicProperty("TransportModules", typeof(bool));
    /// <summary>
    /// NumberOfCircuits and PoleCount are int?, and ImmediatePowerPerSingleCircuit is double?, so
    /// each may be left unset.
    /// </summary>
    public static readonly DynamicProperty NumberOfCircuitsProperty =
      new DynamicProperty("NumberOfCircuits", typeof(int?));
    public static readonly DynamicProperty ImmediatePowerPerSingleCircuitProperty =
      new DynamicProperty("ImmediatePowerPerSingleCircuit", typeof(double?));
    public static readonly DynamicProperty PoleCountProperty =
      new DynamicProperty("PoleCount", typeof(int?));
    /// <summary>
    /// The rated, operating and total min/nominal/max power and current descriptors through
    /// RecomendedBreakerCurrent are all non-nullable double.
    /// </summary>
    public static readonly DynamicProperty RatedCoolingPowerProperty =
      new DynamicProperty("RatedCoolingPower", typeof(double));
    public static readonly DynamicProperty RatedHeatingPowerProperty =
      new DynamicProperty("RatedHeatingPower", typeof(double));
    public static readonly DynamicProperty OperatingCoolingCurrentProperty =
      new DynamicProperty("OperatingCoolingCurrent", typeof(double));
    public static readonly DynamicProperty OperatingHeatingCurrentProperty =
      new DynamicProperty("OperatingHeatingCurrent", typeof(double));
    public static readonly DynamicProperty TotalMinimalCoolingPowerProperty =
      new DynamicProperty("TotalMinimalCoolingPower", typeof(double));
    public static readonly DynamicProperty TotalNominalCoolingPowerProperty =
      new DynamicProperty("TotalNominalCoolingPower", typeof(double));
    public static readonly DynamicProperty TotalMaximalCoolingPowerProperty =
      new DynamicProperty("TotalMaximalCoolingPower", typeof(double));
    public static readonly DynamicProperty TotalMinimalHeatingPowerProperty =
      new DynamicProperty("TotalMinimalHeatingPower", typeof(double));
    public static readonly DynamicProperty TotalNominalHeatingPowerProperty =
      new DynamicProperty("TotalNominalHeatingPower", typeof(double));
    public static readonly DynamicProperty TotalMaximalHeatingPowerProperty =
      new DynamicProperty("TotalMaximalHeatingPower", typeof(double));
    public static readonly DynamicProperty RecomendedBreakerCurrentProperty =
      new DynamicProperty("RecomendedBreakerCurrent", typeof(double));
    public static readonly DynamicProperty PowerCableTypeProperty =
      new DynamicProperty("PowerCableType", typeof(string));
    public static readonly DynamicProperty GasConnectionProperty =
      new DynamicProperty("GasConnection", typeof(string));
    public static readonly DynamicProperty LiquidConnectionProperty =
      new DynamicProperty("LiquidConnection", typeof(string));
    public static readonly DynamicProperty IsGeneratedComponentProperty =
      new DynamicProperty("IsGeneratedComponent", typeof(bool));
    /// <summary>
    /// Registered as "AmountOfPreloadedRefrigerant", which differs from the field name, so
    /// string-keyed access must use the registered name.
    /// </summary>
    public static readonly DynamicProperty AmountOfPreloadedCoolingMediumProperty =
      new DynamicProperty("AmountOfPreloadedRefrigerant", typeof(double));
    public static readonly DynamicProperty CoolingMediumAmountPerMeterProperty =
      new DynamicProperty("CoolingMediumAmountPerMeter", typeof(double));

    /// <summary>
    /// Typed Point3, which is Vector3 through the alias in the usings.
    /// </summary>
    public static readonly DynamicProperty PositionProperty =
      new DynamicProperty("Position", typeof(Point3));

    #endregion

    #region layer/room ids

    /// <summary>
    /// These three Guid fields are public, static and writable, with no initializer here, so their
    /// value is whatever code last assigned to them.
    /// </summary>
    public static Guid ManipulationSpaceId;
    public static Guid DragAndDropZoneLayerId;
    public static Guid DimensionLayerId;
    /// <summary>
    /// Declared as the IProperty interface rather than DynamicProperty, and readonly with no
    /// initializer, so they can only be set during Helper's static initialization.
    /// </summary>
    public static readonly IProperty ConstructionProperty;
    public static readonly IProperty ConstructionDesignProperty;

    #endregion

    /// <summary>
    /// The plate width and the dimension, MAR and air inlet/outlet/circulation colors are readonly
    /// without initializers, so they are fixed once Helper's static initialization finishes.
    /// </summary>
    public static readonly double PlateWidth;
    public static readonly ColorSRGB DimensionColor;
    public static readonly ColorSRGB MARColor;
    public static readonly ColorSRGB AirInletColor;
    public static readonly ColorSRGB AirOutletColor;
    public static readonly ColorSRGB AirCirculationColor;

    /// <summary>
    /// A writable shared data source. Every reader of Helper.DataSource sees the same instance, so
    /// replacing it affects all of them.
    /// </summary>
    public static IDataSource DataSource;

    /// <summary>
    /// A writable shared Product reference, replaceable at runtime like DataSource.
    /// </summary>
    public static Product RegulationMontage;


    /// <summary>
    /// The group-name strings are writable statics, so any code can rename a group for all readers.
    /// </summary>
    public static string FeetGroup;
    public static string ManipulationSpaceGroup;
    public static string BoundingBoxGroup;
    public static string MaRBoxGroup;
    public static string AirPortsGroup;
    public static string WaterPortsGroup;
    public static string WaterExhaustPortsGroup;
    public static string TransportModulesGroup;
    public static string AirPortsDescriptionGroup;

    /// <summary>
    /// Built from a 32-hex-digit string without hyphens, a form the Guid(string) constructor
    /// accepts. It is readonly, so it stays fixed.
    /// </summary>
    public static readonly Guid ComponentGroupGuId = new Guid("0A9C8F2F859D42AF8B7630FB111B45E5");
    /// <summary>
    /// Separate mesh parameters for 3D (Vector3) and 2D (Vector2) surfaces, readonly once Helper's
    /// static initialization completes.
    /// </summary>
    public static readonly ISurfaceMeshParameters<Vector3> SurfaceMeshParametes;
    public static readonly ISurfaceMeshParameters<Vector2> SurfaceMeshParametes2D;
    /// <summary>
    /// readonly fixes only the array references. The Type elements inside both arrays can still be
    /// replaced by any code that holds them.
    /// </summary>
    public static readonly Type[] ResidentialUnitTypes;
    public static readonly Type[] ERPSatisfyingTypes;

    /// <summary>
    /// Built with the key selector p =&gt; p.Number, so products are ordered through their Number.
    /// The field is not readonly and can be swapped for another comparer.
    /// </summary>
    public static IComparer<Product> EsuComparer = new Service.Common.Comparer<Product>(p => p.Number);
    /// <summary>
    /// Also keyed on p =&gt; p.Number, so equality and hashing go through each product's Number
    /// rather than object identity. Like EsuComparer, it can be reassigned.
    /// </summary>
    public static IEqualityComparer<Product> ProductsComparer = new Service.Common.EqualityComparer<Product>(p => p.Number);
    /// <summary>
    /// Private and without an initializer, so it starts as null and only code inside Helper can
    /// assign it.
    /// </summary>
    private static Group _componentGroup;

    /// <summary>
    /// Unlike the descriptors in the region above, these three DynamicProperty fields are neither
    /// readonly nor initialized here, so they can be null or replaced later.
    /// </summary>
    public static DynamicProperty HeatRecoveryEfficiencyProperty;
    public static DynamicProperty FanEfficiencyProperty;
    public static DynamicProperty RecuperatorTypeProperty;

    #region electric symbol constants

    /// <summary>
    /// Symbol size and spacing are readonly doubles, set only during Helper's static
    /// initialization.
    /// </summary>
    public static readonly double SymbolSize;
    public static readonly double SymbolSpacing;
    /// <summary>
    /// Typed Size2, holding a 2D size.
    /// </summary>
    public static readonly Size2 DragAndDropAreaSize;

    /// <summary>
    /// Port positions for single symbols, one on each side, as 2D vectors.
    /// </summary>
    public static readonly Vector2 SymbolLeftPortPosition;
    public static readonly Vector2 SymbolRightPortPosition;

    /// <summary>
    /// Double symbols have four ports instead of two, one at each top/bottom and left/right
    /// combination.
    /// </summary>
    public static readonly Vector2 DoubleSymbolTopLeftPortPosition;
    public static readonly Vector2 DoubleSymbolBottomLeftPortPosition;
    public static readonly Vector2 DoubleSymbolTopRightPortPosition;
    public static readonly Vector2 DoubleSymbolBottomRightPortPosition;

    #endregion
  }
}
