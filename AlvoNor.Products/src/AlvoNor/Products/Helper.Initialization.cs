/*
 * Sets up every static member of the Helper partial class in its static constructor. The
 * constructor registers the dynamic product properties, fixes layer and group identifiers, colors
 * and symbol geometry, builds two product comparers and the shared mesh parameters, creates the
 * RegulationMontage product, and lists specification types. Most registrations come first, and the
 * names, groups, units, number formats and read-only or enabled flags are attached further down.
 * Each Register call must therefore stay ahead of any Metadata line that reads the same field, or
 * that line would dereference a null field. The comparer lambdas read other static properties only
 * when they run, not while this body executes.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Common.Collections;
using LorsaRa.Common.Colors;
using LorsaRa.Common.Qualities;
using static LorsaRa.Common.Qualities.SI.Base;
using static LorsaRa.Common.Qualities.SI.Derived;
using static LorsaRa.Common.Qualities.SI.Prefixes;
using LorsaRa.Common.Properties;
using LorsaRa.Common.Contexts;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;

using LorsaRa.Data;

using LorsaRa.Physics.Noises;

using LorsaRa.Common;

using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Cooler;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.Fan;
using static LorsaRa.Products.HVAC.Components.Fan.Specification;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Electrical.Components;

using AlvoNor.Products.Properties;

using LorsaRa.Modelling;

using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products.HVAC.Components.Damper;

using System.Linq;

namespace AlvoNor.Products
{
	using Products.G3.CADB_S;
	using Products.G3.DOMEO210FL;
	using Products.G3.DuoventCompact2018;
	using Products.G3.DuoventCompactDVTop2018;
	using Products.G3.DuoventCompactRV2018;
	using Products.G3.DuoventCompactRVTOP;
	using Products.G3.DuoventModularDV;
	using Products.G3.DuoventModularRV;
	using Products.G3.EASY220;
	using Products.G3.EHR140;
	using Products.G3.EHR280;
	using Products.G3.EHR300;
	using Products.G3.EHR325;
	using Products.G3.EHR480;
	using Products.G3.IDEO450;
	using Products.G7.G1.ESU;

	public static partial class Helper
	{
		/// <summary>
		/// Runs once, before the first use of any Helper member, and assigns static members
		/// declared in the other parts of this partial class. If any call in this body throws, such
		/// as a Register or a Guid parse, Helper fails with a TypeInitializationException and stays
		/// unusable for the rest of the process.
		/// </summary>
		static Helper()
		{
			// This overload takes no owner type and infers the value type from the default
			// argument, so this property holds a bool that starts as false. It is hidden further
			// down by setting IsEnabled to false.
			IsCableWithStarProperty = DynamicProperty.Register("IsCableWithStar", false, true);

			FlangeTypeProperty = DynamicProperty.Register("FlangeType", Products.FlangeType.Flat, true);
			// Count starts at 1 rather than the int default of 0, and its metadata later puts it
			// in the internal resource group along with the price-list and unit-type keys.
			CountProperty = DynamicProperty.Register<int>("Count", typeof(Product), 1, true);

			// Registered here with a null default; its display name and the dimensions group are
			// attached later, which only works because this field is already set by then.
			CondensateDrainProperty = DynamicProperty.Register<string>("CondensateDrain", typeof(Product), null, true);

			WaterPortDescriptionProperty = DynamicProperty.Register<string>("WaterPortDescription", typeof(Product), null, true);

			// These three string properties all start as null. UnitType and DigiregUnitType are
			// later placed in the internal group, and UnitType also gets a plain string name
			// instead of a resource key.
			UnitTypeProperty = DynamicProperty.Register<string>("UnitType", typeof(Product), null, true);
			DigiregUnitTypeProperty = DynamicProperty.Register<string>("DigiregUnitType", typeof(Product), null, true);
			UnitRoofSizeProperty = DynamicProperty.Register<string>("UnitRoofSize", typeof(Product), null, true);

			// PriceListKey is written for RegulationMontage through SetPriceListKey later in this
			// constructor. Both it and ClearPriceListKey are grouped as internal further down.
			PriceListKeyProperty = DynamicProperty.Register<string>("PriceListKey", typeof(Product), null, true);
			ClearPriceListKeyProperty = DynamicProperty.Register<bool>("ClearPriceListKey", typeof(Product), false, true);

			// Unlike its neighbours, this registration passes no owner type; the property name
			// keeps the spelling Dimesions, so lookups by this name have to match it exactly.
			BoundingBoxDimesionsGroupProperty = DynamicProperty.Register<string>("BoundingBoxDimesionsGroup", null, true);
			// The enumerable starts as null. A clone method set further down sends the value
			// through an IList cast, so a value that is an IEnumerable but not an IList reaches
			// Clone as null.
			ValidWaterTemperatureDataProperty = DynamicProperty.Register<IEnumerable<WaterTemperatureData>>("ValidWaterTemperatureData", typeof(Product), null, true);
			// Registered with only a name and owner and no default argument, unlike the properties
			// around it.
			WaterTemperatureDataProperty = DynamicProperty.Register<WaterTemperatureData>("WaterTemperatureData", typeof(Product));

			// The default is the float literal 1f, which widens to the double 1.0 because the type
			// argument is double.
			AmbienceNoiseDistanceProperty = DynamicProperty.Register<double>("AmbienceNoiseDistance", typeof(Product), 1f);

			AmbienceNoiseDirectionalFactorProperty = DynamicProperty.Register<DirectionalFactor>("AmbienceNoiseDirectionalFactor", typeof(Product), DirectionalFactor.Omni);

			// This group of electrical values is registered without a default. Their units
			// (ampere, watt, volt) and the technical group are attached in a single block further
			// down.
			MainCurrentProperty = DynamicProperty.Register<double>("MainCurrent", typeof(Product));
			MainBreakerTypeProperty = DynamicProperty.Register<string>("MainBreakerType", typeof(Product), null, true);
			HeatingSectionsProperty = DynamicProperty.Register<int>("HeatingSections", typeof(Product), 1, true);
			HeaterPowerProperty = DynamicProperty.Register<double>("HeaterPower", typeof(Product));
			HeaterVoltageProperty = DynamicProperty.Register<double>("HeaterVoltage", typeof(Product));
			HeaterCurrentProperty = DynamicProperty.Register<double>("HeaterCurrent", typeof(Product));
			FanCurrentProperty = DynamicProperty.Register<double>("FanCurrent", typeof(Product));

			// The inlet and outlet fan voltage and power values later receive volt or watt units
			// and an F1 format, so 12.34 displays with one decimal as 12.3.
			InletFanVoltageProperty = DynamicProperty.Register<double>("InletFanVoltage", typeof(Product));
			InletFanPowerProperty = DynamicProperty.Register<double>("InletFanPower", typeof(Product));
			OutletFanVoltageProperty = DynamicProperty.Register<double>("OutletFanVoltage", typeof(Product));
			OutletFanPowerProperty = DynamicProperty.Register<double>("OutletFanPower", typeof(Product));

			// The SSR current later gets the ampere unit. The count is an int and gets only a name
			// and a group.
			SSRHeaterCurrentProperty = DynamicProperty.Register<double>("SSRHeaterCurrent", typeof(Product));
			SSRHeaterCountProperty = DynamicProperty.Register<int>("SSRHeaterCount", typeof(Product));

			// GroupIndex is the only property here owned by Group rather than Product, and its
			// metadata later sets just a name, with no group.
			GroupIndexProperty = DynamicProperty.Register<int>("GroupIndex", typeof(Group));

			// Four point-list properties start as null and have no owner type. Any code that reads
			// them must handle the null default.
			BranchLinePointsProperty = DynamicProperty.Register<IList<Vector3>>("BranchLinePoints", null, true);
			InletBranchLinePointsProperty = DynamicProperty.Register<IList<Vector3>>("InletBranchLinePoints", null, true);
			OutletBranchLinePointsProperty = DynamicProperty.Register<IList<Vector3>>("OutletBranchLinePoints", null, true);
			CirculationBranchLinePointsProperty = DynamicProperty.Register<IList<Vector3>>("CirculationBranchLinePoints", null, true);

			SupportsAnalogControlProperty = DynamicProperty.Register<bool>("SupportsAnalogControl", false, true);

			// The value type is the FluidType enumeration, inferred from FluidType.None. Further
			// down it is marked with a read-only value and a value access flag that is false.
			FluidTypeProperty = DynamicProperty.Register("FluidType", FluidType.None, true);
			// RegisterUnset stores this property under the name GlycolPercentVolume with
			// DynamicProperties as the owner. The field name and the resource key for its display
			// name, GlycolConcentration, both differ from that registered name.
			GlycolConcentrationProperty = DynamicProperty.RegisterUnset<double>("GlycolPercentVolume", typeof(DynamicProperties), false, true);

			// The default is the literal string R407a, and the property is later made read-only in
			// the technical group.
			CoolingMediumProperty = DynamicProperty.Register<string>("CoolingMedium", "R407a", true);

			// FilterContent holds a mutable List<string>; the clone setup further down gives each
			// clone its own list.
			FilterContentProperty = DynamicProperty.Register<List<string>>("FilterContent", null, true);

			// ErPData starts as null and is later disabled through IsEnabled. RegulatorPlacement
			// infers its enumeration type from the default A.
			ErPDataProperty = DynamicProperty.Register<ErPData>("ErPData", null, true);
			RegulatorPlacementProperty = DynamicProperty.Register("RegulatorPlacement", RegulatorPlacement.A, true);

			AirQualitySensorProperty = DynamicProperty.Register("AirQualitySensor", AirQualitySensor.None, true);
			AirHumiditySensorProperty = DynamicProperty.Register("AirHumiditySensor", AirHumiditySensor.None, true);

			// The two sensor power defaults of 50.0 are doubles, and further down they get the
			// Effectivity quality and the MARSystem group.
			AirQualitySensorPowerProperty = DynamicProperty.Register("AirQualitySensorPower", 50.0, true);
			AirHumiditySensorPowerProperty = DynamicProperty.Register("AirHumiditySensorPower", 50.0, true);

			HygieneMinimumProperty = DynamicProperty.Register("HygieneMinimum", 30.0, true);

			// The default for AvailableControlers is one array instance created here and passed
			// once to Register.
			NumberOfControlersProperty = DynamicProperty.Register("NumberOfControlers", NumberOfControlers.One, true);
			AvailableControlersProperty = DynamicProperty.Register<IEnumerable<NumberOfControlers>>("AvailableControlers", new[] { NumberOfControlers.One, NumberOfControlers.Two }, true);

			RegulationMainSystemProperty = DynamicProperty.Register("RegulationMainSystem", RegulationMainSystem.None, true);

			// DesiredCO2Concentration defaults to 2000.0 and later gets Units.ContentVolume as its
			// quality; DesiredRelativeHumidity defaults to 50.0 and later gets Effectivity.
			DesiredCO2ConcentrationProperty = DynamicProperty.Register("DesiredCO2Concentration", 2000.0, true);
			DesiredRelativeHumidityProperty = DynamicProperty.Register("DesiredRelativeHumidity", 50.0, true);

			MinimalPowerInAutoModeProperty = DynamicProperty.Register("MinimalPowerInAutoMode", 50.0, true);

			HasAirMixingProperty = DynamicProperty.Register("HasAirMixing", false, true);
			HasCirculationProperty = DynamicProperty.Register("HasCirculation", false, true);

			UnitDesignProperty = DynamicProperty.Register<UnitDesign>("UnitDesign", UnitDesign.StandardDesign, true);

			// AvailableFilterAccess lists the two access options and is later hidden through
			// IsEnabled false; FilterAccess defaults to the first of them.
			FilterAccessProperty = DynamicProperty.Register<FilterAccess>("FilterAccess", FilterAccess.DoorsWithHinges, true);
			AvailableFilterAccessProperty = DynamicProperty.Register("AvailableFilterAccess", new[] { FilterAccess.DoorsWithHinges, FilterAccess.RemovablePanel }, true);

			// SFPClass, SFP, ERPStaticEfficiency and ERPClass2015 use the two-argument overload.
			// Further down they are all made read-only in the technical group.
			IsDismountableProperty = DynamicProperty.Register<bool>("IsDismountable", false, true);
			SFPClassProperty = DynamicProperty.Register<int>("SFPClass", 0);
			SFPProperty = DynamicProperty.Register<double>("SFP", 0);
			ERPStaticEfficiencyProperty = DynamicProperty.Register<double>("ERPStaticEfficiency", 0);
			ERPClass2015Property = DynamicProperty.Register<bool>("ERPClass2015", false);

			// The defaults are in kelvin, because the quality set further down is Kelvin: 323.15 K
			// is 50 °C and 279.15 K is 6 °C. With the F0 format they print as 323 and 279.
			CondensationTemperatureProperty = DynamicProperty.Register("CondensationTemperature", 323.15, true);
			EvaporationTemperatureProperty = DynamicProperty.Register("EvaporationTemperature", 279.15, true);

			PerceptiblePowerProperty = DynamicProperty.Register<double>("PerceptiblePower", 0);

			ExteriorDesignProperty = DynamicProperty.Register("ExteriorDesign", false, true);

			// The valve design defaults to ThreeWay and later gets only a display name, with no
			// group.
			WaterMixingValveDesignProperty = DynamicProperty.Register("WaterMixingValveDesign", WaterMixingValveDesign.ThreeWay, true);

			// TransportModules starts as a null array and is disabled further down, so code that
			// reads it must check for null.
			TransportModulesProperty = DynamicProperty.Register<TransportModuleData[]>("TransportModules", null, true);

			// The circuit count defaults to 1 and is inferred as int from the literal. A
			// PropertyChanged handler is attached to this property further down.
			NumberOfCircuitsProperty = DynamicProperty.Register("NumberOfCircuits", 1, true);
			// The field is named ImmediatePowerPerSingleCircuit, but the registered name and the
			// resource key used later are both TotalPowerPerSingleCircuit. The 0d literal makes
			// the value type double.
			ImmediatePowerPerSingleCircuitProperty = DynamicProperty.Register("TotalPowerPerSingleCircuit", 0d);

			// These eleven double properties start at 0. A later block makes every one of them
			// read-only in the technical group with an F1 format, and gives them watt or ampere
			// units.
			RatedCoolingPowerProperty = DynamicProperty.Register("RatedCoolingPower", 0d, true);
			RatedHeatingPowerProperty = DynamicProperty.Register("RatedHeatingPower", 0d, true);
			OperatingCoolingCurrentProperty = DynamicProperty.Register("OperatingCoolingCurrent", 0d, true);
			OperatingHeatingCurrentProperty = DynamicProperty.Register("OperatingHeatingCurrent", 0d, true);
			TotalMinimalCoolingPowerProperty = DynamicProperty.Register("TotalMinimalCoolingPower", 0d, true);
			TotalNominalCoolingPowerProperty = DynamicProperty.Register("TotalNominalCoolingPower", 0d, true);
			TotalMaximalCoolingPowerProperty = DynamicProperty.Register("TotalMaximalCoolingPower", 0d, true);
			TotalMinimalHeatingPowerProperty = DynamicProperty.Register("TotalMinimalHeatingPower", 0d, true);
			TotalNominalHeatingPowerProperty = DynamicProperty.Register("TotalNominalHeatingPower", 0d, true);
			TotalMaximalHeatingPowerProperty = DynamicProperty.Register("TotalMaximalHeatingPower", 0d, true);
			RecomendedBreakerCurrentProperty = DynamicProperty.Register("RecomendedBreakerCurrent", 0d, true);

			// The cast (string)null is needed because a bare null literal gives generic type
			// inference no type to work from; it makes these three properties string-valued.
			PowerCableTypeProperty = DynamicProperty.Register("PowerCableType", (string)null, true);
			GasConnectionProperty = DynamicProperty.Register("GasConnection", (string)null, true);
			LiquidConnectionProperty = DynamicProperty.Register("LiquidConnection", (string)null, true);
			IsGeneratedComponentProperty = DynamicProperty.Register("IsGeneratedComponent", false, true);
			// The two cooling-medium amounts start at 0, and their kilogram-based units are
			// assigned near the end of the constructor.
			AmountOfPreloadedCoolingMediumProperty = DynamicProperty.Register("AmountOfPreloadedCoolingMedium", 0d, true);
			CoolingMediumAmountPerMeterProperty = DynamicProperty.Register("CoolingMediumAmountPerMeter", 0d, true);

			#region Product Groups

			// Each Guid is parsed from a fixed braced string, so every run produces the same
			// identifiers.
			ManipulationSpaceId = new Guid("{0E261F40-4CE9-461A-B7C8-6264ADC878E5}");
			DragAndDropZoneLayerId = new Guid("{E89D4E98-DAF2-45FF-BE0A-FEF3A520EBC6}");
			DimensionLayerId = new Guid("{09508438-3593-44DC-9C90-A055D02724C5}");

			PlateWidth = 0.0045;
			// Each color is an sRGB triple of red, green and blue from 0 to 255. For example,
			// AirOutletColor 255,0,0 is pure red, and DimensionColor 75,75,75 is a dark grey.
			DimensionColor = new ColorSRGB(75, 75, 75);
			MARColor = new ColorSRGB(71, 147, 147);
			AirInletColor = new ColorSRGB(100, 130, 255);
			AirOutletColor = new ColorSRGB(255, 0, 0);
			AirCirculationColor = new ColorSRGB(90, 220, 60);

			// These group names are plain string constants, and their values do not follow one
			// pattern: FeetGroup is Feet while MaRBoxGroup keeps its suffix. Code that matches
			// groups by string must use these exact values.
			FeetGroup = "Feet";
			ManipulationSpaceGroup = "ManipulationSpace";
			BoundingBoxGroup = "BoundingBox";
			MaRBoxGroup = "MaRBoxGroup";

			AirPortsGroup = "AirPortsGroup";
			WaterPortsGroup = "WaterPortsGroup";
			WaterExhaustPortsGroup = "WaterExhaustPortsGroup";

			TransportModulesGroup = "TransportModules";

			AirPortsDescriptionGroup = "AirPortsDescriptionGroup";

			ComponentGroupGuId = new Guid("{A380C216-2BBD-4946-8512-62089CB02EE9}");
			#endregion

			#region Comparers

			// Orders products whose specification is the ESU type by three keys in turn: KVS, then
			// a two-digit number parsed from the type text, then the last character of that text.
			EsuComparer =
				ComparisonHelper.ToComparer<Product>((a, b) =>
				{
					var se1 = a.Specification as G7.G1.ESU.Specification;
					var se2 = b.Specification as G7.G1.ESU.Specification;

					// If either product has another specification type, the pair counts as equal.
					// Such products then get no ordering from this comparer.
					if (se1 == null || se2 == null)
					{
						return 0;
					}

					// KVS decides first; the type text is parsed only when the two KVS values
					// compare equal.
					int num = se1.KVS.CompareTo(se2.KVS);

					if (num != 0)
					{
						return num;
					}

					// Each side's type text comes from CurrentOrDefault, and the parse below
					// relies on its layout.
					var f = a.Type.CurrentOrDefault();
					var g = b.Type.CurrentOrDefault();

					// Reads two characters starting two places after the first space. For the text
					// AB C15D, the space is at index 2, the substring starts at 4 and gives 15.
					// The text must have two digits at that position, or int.Parse throws.
					var fv = int.Parse(f.Substring(f.IndexOf(' ') + 2, 2));
					var gv = int.Parse(g.Substring(g.IndexOf(' ') + 2, 2));

					num = fv.CompareTo(gv);

					if (num != 0)
					{
						return num;
					}

					// The final tie-break compares chars by their ordinal values: AB C15D sorts
					// before AB C15E because D is lower than E.
					return f.Last().CompareTo(g.Last());
				});

			// Builds an equality comparer whose hash function returns 0 for every product. All
			// products share one hash bucket, so only the equality lambda decides whether two
			// products are the same.
			ProductsComparer =
				ComparisonHelper.ToEqualityComparer<Product>(
					(a, b) =>
					{
						// When both specifications are actuators, equality depends only on the
						// Type text, and the power, filter and name checks below are skipped.
						if (a.Specification is LorsaRa.Products.Electrical.Components.Actuator.Specification && b.Specification is LorsaRa.Products.Electrical.Components.Actuator.Specification)
						{
							// supplied actuators are identical when their types are identical
							return a.Type.MultiCultureStringEquals(b.Type);
						}

						// The input power check looks only at whether a has the property. When the
						// values differ, the pair is unequal at once.
						if (a.Contains(LorsaRa.Products.Helper.InputPowerProperty))
						{
							if (a.Value(LorsaRa.Products.Helper.InputPowerProperty) != b.Value(LorsaRa.Products.Helper.InputPowerProperty))
							{
								return false;
							}

							// Two electric heaters with equal input power count as equal here,
							// even when their types or names differ.
							if (a.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification && b.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
							{
								return true;
							}
						}

						// Filters are told apart by filtration class only when both products have
						// it; if just one has it, the comparison falls through to the type and
						// name check.
						if ( a.Contains( LorsaRa.Products.HVAC.Components.Filter.Specification.FiltrationClassProperty ) && b.Contains( LorsaRa.Products.HVAC.Components.Filter.Specification.FiltrationClassProperty ) && a.Value( LorsaRa.Products.HVAC.Components.Filter.Specification.FiltrationClassProperty ) != b.Value( LorsaRa.Products.HVAC.Components.Filter.Specification.FiltrationClassProperty ) )
						{
							return false;
						}

						// In all remaining cases, both Type and Name must match through
						// MultiCultureStringEquals. The comparison == true turns a null result
						// from the null-conditional calls into false.
						return a?.Type.MultiCultureStringEquals(b?.Type) == true &&
							a?.Name.MultiCultureStringEquals(b?.Name) == true;
					}, p => 0);

			#endregion
			#region Common Symbol Logics

			// The values are in metres: 15/1000 gives 0.015 and 5/1000 gives 0.005, and the
			// trailing comments name the millimetre counts they come from.
			SymbolSize = 15.0 / 1000.0; // mm
			SymbolSpacing = 5.0 / 1000.0; // mm

			// One symbol plus one gap is 0.02, and 0.9 of that gives 0.018, so the drop area is a
			// little smaller than a symbol pitch.
			DragAndDropAreaSize = new Size2(SymbolSpacing + SymbolSize) * 0.9;
			// This Group_General resource is shared by the three Immediate effectivity properties
			// registered further down.
			var group = new ResourceValue<string>($"Group_General");
			// The half pitch is (0.015 + 0.005) / 2 = 0.01, and one more spacing puts the
			// single-symbol ports at x = -0.015 and x = 0.015.
			double halfSum = (SymbolSize + SymbolSpacing) / 2;
			SymbolLeftPortPosition = new Vector2(-halfSum - SymbolSpacing, 0);
			SymbolRightPortPosition = new Vector2(halfSum + SymbolSpacing, 0);

			// For double symbols the half extent is (0.0225 + 0.01) / 2 = 0.01625. The ports sit
			// at x = ±(0.01625 + 0.0075) = ±0.02375 and y = ±0.01625. Reusing the same half extent
			// for both axes ties the horizontal and vertical offsets together.
			halfSum = (SymbolSize * 1.5 + SymbolSpacing * 2) / 2;
			double halfDoubleSum = halfSum;
			DoubleSymbolTopLeftPortPosition = new Vector2(-halfDoubleSum - SymbolSpacing * 1.5, halfSum);
			DoubleSymbolBottomLeftPortPosition = new Vector2(-halfDoubleSum - SymbolSpacing * 1.5, -halfSum);
			DoubleSymbolTopRightPortPosition = new Vector2(halfDoubleSum + SymbolSpacing * 1.5, halfSum);
			DoubleSymbolBottomRightPortPosition = new Vector2(halfDoubleSum + SymbolSpacing * 1.5, -halfSum);
			// Registers the property with a write rule built from bound 0.0 and
			// ComparisonOperators.NotLess, then gives it a name, the technical group and the
			// Effectivity quality right away.
			HeatRecoveryEfficiencyProperty = DynamicProperty.Register("HeatRecoveryEfficiency", 0.0, true, DynamicProperty.CoerceWriteValidate(0.0, ComparisonOperators.NotLess));
			Metadata.Name.SetValue(HeatRecoveryEfficiencyProperty.Metadata, new ResourceValue<string>("HeatRecoveryEfficiency"));
			Metadata.Group[HeatRecoveryEfficiencyProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[HeatRecoveryEfficiencyProperty.Metadata] = Effectivity;

			// This registration matches HeatRecoveryEfficiency except for the third argument,
			// which is false here instead of true.
			FanEfficiencyProperty = DynamicProperty.Register("FanEfficiency", 0.0, false, DynamicProperty.CoerceWriteValidate(0.0, ComparisonOperators.NotLess));
			Metadata.Name.SetValue(FanEfficiencyProperty.Metadata, new ResourceValue<string>("FanEfficiency"));
			Metadata.Group[FanEfficiencyProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[FanEfficiencyProperty.Metadata] = Effectivity;

			// RegisterUnset gives this property the recuperator Type enumeration. Its display name
			// uses the generic resource key Type.
			RecuperatorTypeProperty = DynamicProperty.RegisterUnset<LorsaRa.Products.HVAC.Components.Recuperator.Type>("RecuperatorType", typeof(Product), false, true);
			Metadata.Name.SetValue(RecuperatorTypeProperty.Metadata, new ResourceValue<string>("Type"));
			Metadata.Group.SetValue(RecuperatorTypeProperty.Metadata, new ResourceValue<string>("Group_Technical"));

			// Use the same meshers for all products to support efficient duplicate vertex elimination.
			var simpleMesher = LorsaRa.Math.LinearAlgebra.Geometry.D3.SimpleMesher.FixedCount(48, 0.1);
			// The 2D mesher is likewise one instance, placed in both mesher slots of
			// SurfaceMeshParametes2D.
			var simpleMesher2D = LorsaRa.Math.LinearAlgebra.Geometry.D2.SimpleMesher.FixedCount(25, 0.001);
			// This Group_Technical resource is reused for the cooling, heating, current,
			// connection and cooling-medium properties near the end of the constructor.
			var group2 = new ResourceValue<string>("Group_Technical");
			// The one 3D mesher fills both mesher slots. The first channel set carries Position
			// and PolygonNormal, the second carries Position only, and 100 is passed as the last
			// argument.
			SurfaceMeshParametes = new SurfaceMeshParameters<Vector3>(
				simpleMesher,
				simpleMesher,
				new ChannelSetDeclaration<Vector3>(CommonChannelsD3.Position, CommonChannelsD3.PolygonNormal),
				new ChannelSetDeclaration<Vector3>(CommonChannelsD3.Position),
				100);

			// In 2D the channel sets swap sizes: the first carries Position only, and the second
			// adds TextureCoordinate to Position.
			SurfaceMeshParametes2D = new SurfaceMeshParameters<Vector2>(
				simpleMesher2D, 
				simpleMesher2D,
				new ChannelSetDeclaration<Vector2>(CommonChannelsD2.Position),
				new ChannelSetDeclaration<Vector2>(CommonChannelsD2.Position, CommonChannelsD2.TextureCoordinate),
				100);

			// Each of the three Immediate effectivity properties is registered with a 0.0 default,
			// then named, put in the general group, given the F0 format and the Effectivity
			// quality; for example, 87.6 displays as 88.
			ImmediateRecuperationEffectivityProperty = DynamicProperty.Register("ImmediateRecuperationEffectivity", 0.0);
			Metadata.Name.SetValue(ImmediateRecuperationEffectivityProperty.Metadata, new ResourceValue<string>("ImmediateRecuperation_efficiency"));
			Metadata.Group.SetValue(ImmediateRecuperationEffectivityProperty.Metadata, group);
			Metadata.NumberFormat[ImmediateRecuperationEffectivityProperty.Metadata] = "F0";
			Metadata.Quality[ImmediateRecuperationEffectivityProperty.Metadata] = Effectivity;

			ImmediateHumidityEffectivityProperty = DynamicProperty.Register("ImmediateHumidityEffectivity", 0.0);
			Metadata.Name.SetValue(ImmediateHumidityEffectivityProperty.Metadata, new ResourceValue<string>("ImmediateHumidity_efficiency"));
			Metadata.Group.SetValue(ImmediateHumidityEffectivityProperty.Metadata, group);
			Metadata.NumberFormat[ImmediateHumidityEffectivityProperty.Metadata] = "F0";
			Metadata.Quality[ImmediateHumidityEffectivityProperty.Metadata] = Effectivity;

			ImmediateRecuperationEffectivityWithoutCondensationProperty = DynamicProperty.Register("ImmediateRecuperationEffectivityWithoutCondensation", 0.0);
			Metadata.Name.SetValue(ImmediateRecuperationEffectivityWithoutCondensationProperty.Metadata, new ResourceValue<string>("ImmediateRecuperationWithoutCondensation_efficiency"));
			Metadata.Group.SetValue(ImmediateRecuperationEffectivityWithoutCondensationProperty.Metadata, group);
			Metadata.NumberFormat[ImmediateRecuperationEffectivityWithoutCondensationProperty.Metadata] = "F0";
			Metadata.Quality[ImmediateRecuperationEffectivityWithoutCondensationProperty.Metadata] = Effectivity;

			// These two properties were registered at the top with null defaults; here they only
			// receive names and the dimensions group.
			Metadata.Name.SetValue(CondensateDrainProperty.Metadata, new ResourceValue<string>("CondensateDrain"));
			Metadata.Group[CondensateDrainProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Dimensions;

			Metadata.Name.SetValue(WaterPortDescriptionProperty.Metadata, new ResourceValue<string>("WaterPortDescription"));
			Metadata.Group[WaterPortDescriptionProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Dimensions;

			// The clone method casts the stored value to IList and calls Clone on it, so the value
			// has to be a list for that call to receive it.
			ValidWaterTemperatureDataProperty.CloneValueMethod =
				data => (data as IList<WaterTemperatureData>).Clone();

			// The keys, unit types, water data and Count all go into the internal resource group,
			// which keeps them together apart from the technical and dimension groups.
			Metadata.Name.SetValue(ClearPriceListKeyProperty.Metadata, new ResourceValue<string>("ClearPriceListKey"));
			Metadata.Group[ClearPriceListKeyProperty.Metadata] = Properties.Resources.VentiCADInternalGroup;
			Metadata.Name.SetValue(PriceListKeyProperty.Metadata, new ResourceValue<string>("PriceListKey"));
			Metadata.Group[PriceListKeyProperty.Metadata] = Properties.Resources.VentiCADInternalGroup;
			Metadata.Group[UnitTypeProperty.Metadata] = Properties.Resources.VentiCADInternalGroup;
			Metadata.Group[DigiregUnitTypeProperty.Metadata] = Properties.Resources.VentiCADInternalGroup;
			Metadata.Group[ValidWaterTemperatureDataProperty.Metadata] = Properties.Resources.VentiCADInternalGroup;
			Metadata.Group[CountProperty.Metadata] = Properties.Resources.VentiCADInternalGroup;

			// Each electrical value gets a display name, the technical group and an SI quality:
			// currents in ampere, power in watt and voltage in volt.
			Metadata.Name.SetValue(MainCurrentProperty.Metadata, new ResourceValue<string>("Digireg_MainCurrent"));
			Metadata.Group[MainCurrentProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[MainCurrentProperty.Metadata] = Ampere;
			Metadata.Name.SetValue(HeaterPowerProperty.Metadata, new ResourceValue<string>("Digireg_HeaterPower"));
			Metadata.Group[HeaterPowerProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[HeaterPowerProperty.Metadata] = Watt;
			Metadata.Name.SetValue(HeaterVoltageProperty.Metadata, new ResourceValue<string>("Digireg_HeaterVoltage"));
			Metadata.Group[HeaterVoltageProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[HeaterVoltageProperty.Metadata] = Volt;
			Metadata.Name.SetValue(HeaterCurrentProperty.Metadata, new ResourceValue<string>("Digireg_HeaterCurrent"));
			Metadata.Group[HeaterCurrentProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[HeaterCurrentProperty.Metadata] = Ampere;
			Metadata.Name.SetValue(FanCurrentProperty.Metadata, new ResourceValue<string>("Digireg_FanCurrent"));
			Metadata.Group[FanCurrentProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[FanCurrentProperty.Metadata] = Ampere;

			// The fan voltage and power values also get the F1 format, so 230.04 displays as
			// 230.0.
			Metadata.Name.SetValue(InletFanVoltageProperty.Metadata, new ResourceValue<string>("Digireg_InletFanVoltage"));
			Metadata.Group[InletFanVoltageProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[InletFanVoltageProperty.Metadata] = Volt;
			Metadata.NumberFormat[InletFanVoltageProperty.Metadata] = "F1";
			Metadata.Name.SetValue(InletFanPowerProperty.Metadata, new ResourceValue<string>("Digireg_InletFanPower"));
			Metadata.Group[InletFanPowerProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[InletFanPowerProperty.Metadata] = Watt;
			Metadata.NumberFormat[InletFanPowerProperty.Metadata] = "F1";
			Metadata.Name.SetValue(OutletFanVoltageProperty.Metadata, new ResourceValue<string>("Digireg_OutletFanVoltage"));
			Metadata.Group[OutletFanVoltageProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[OutletFanVoltageProperty.Metadata] = Volt;
			Metadata.NumberFormat[OutletFanVoltageProperty.Metadata] = "F1";
			Metadata.Name.SetValue(OutletFanPowerProperty.Metadata, new ResourceValue<string>("Digireg_OutletFanPower"));
			Metadata.Group[OutletFanPowerProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[OutletFanPowerProperty.Metadata] = Watt;
			Metadata.NumberFormat[OutletFanPowerProperty.Metadata] = "F1";

			// The SSR count is a plain int, so it gets only a name and a group and no quality.
			Metadata.Name.SetValue(SSRHeaterCurrentProperty.Metadata, new ResourceValue<string>("Digireg_SSRCurrent"));
			Metadata.Group[SSRHeaterCurrentProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[SSRHeaterCurrentProperty.Metadata] = Ampere;
			Metadata.Name.SetValue(SSRHeaterCountProperty.Metadata, new ResourceValue<string>("Digireg_SSRCount"));
			Metadata.Group[SSRHeaterCountProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;

			Metadata.Name.SetValue(MainBreakerTypeProperty.Metadata, new ResourceValue<string>("Digireg_MainBreakerType"));
			Metadata.Group[MainBreakerTypeProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;

			Metadata.Name.SetValue(HeatingSectionsProperty.Metadata, new ResourceValue<string>("Minireg_HeatingSections"));
			Metadata.Group[HeatingSectionsProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;

			// GroupIndex gets a display name and no group.
			Metadata.Name.SetValue(GroupIndexProperty.Metadata, new ResourceValue<string>("GroupIndex"));

			// The cast to IMultiCulture<string> fixes the value type for inference from a null
			// default. The sort path metadata is set to the string Current.
			PositionProperty = DynamicProperty.Register("Position", (IMultiCulture<string>)null, true);
			Metadata.Name.SetValue(PositionProperty.Metadata, new ResourceValue<string>("Position"));
			Metadata.Group.SetValue(PositionProperty.Metadata, new ResourceValue<string>("Group_Technical"));
			Metadata.SortPath[PositionProperty.Metadata] = "Current";

			// Builds the Construction value as a sub-property of the product's specification,
			// typed through ISpecificationWithConstruction and given the display name key
			// Mounting. The typed result goes into ConstructionProperty, and the IProperty local
			// is used to reach its Metadata.
			var constructionProperty = Product.SpecificationProperty.SubProperty(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<ISpecificationWithConstruction>(nameof(ISpecificationWithConstruction.Construction), true, false, new ResourceValue<string>("Mounting")));
			IProperty property = constructionProperty;
			ConstructionProperty = constructionProperty;
			Metadata.Group[property.Metadata] = AlvoNor.Products.Properties.Resources.Group_Construction;

			// Repeats the pattern for ConstructionDesign and reuses the same IProperty local. Both
			// sub-properties end up in the construction group.
			var constructionDesignProperty = Product.SpecificationProperty.SubProperty(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<ISpecificationWithConstructionDesign>(nameof(ISpecificationWithConstructionDesign.ConstructionDesign), true, false, new ResourceValue<string>("ConstructionDesign")));
			property = constructionDesignProperty;
			ConstructionDesignProperty = constructionDesignProperty;
			Metadata.Group[property.Metadata] = AlvoNor.Products.Properties.Resources.Group_Construction;

			// RegulationMontage is a single Product instance created once here, with a fixed Id,
			// Name and Type. Every user of Helper shares this same object.
			RegulationMontage = new Product();
			RegulationMontage.Id = new Guid("{32E6AFD4-1008-402F-94CD-5027F4B6A250}");
			RegulationMontage.Name = new ResourceValue<string>("RegulationMontage");
			RegulationMontage.Type = new ResourceValue<string>("RegulationMontage");
			// The price-list key is written last, after the name and type are set, through the
			// SetPriceListKey helper.
			SetPriceListKey(RegulationMontage, "RegulationMontage");

			// Eight specification types are listed here. Code that tests membership in this array
			// must add any new residential type here.
			ResidentialUnitTypes = new System.Type[]
								   {
									   typeof(G3.EHR140.Specification),
									   typeof(G3.EHR280.Specification),
									   typeof(G3.EHR325.Specification),
									   typeof(G3.DOMEO210FL.Specification),
									   typeof(G3.EASY220.Specification),
									   typeof(G3.IDEO450.Specification),
									   typeof(G3.EHR300.Specification),
									   typeof(G3.EHR480.Specification),
								   };

			// Eight specification types are listed, and none of them is also in
			// ResidentialUnitTypes.
			ERPSatisfyingTypes = new System.Type[]
			{
				typeof(G3.CADB_S.Specification),
				typeof(G3.LORVILIA.Specification),
				typeof(G3.DuoventCompact2018.Specification),
				typeof(G3.DuoventCompactDVTop2018.Specification),
				typeof(G3.DuoventCompactRV2018.Specification),
				typeof(G3.DuoventCompactRVTOP.Specification),
				typeof(G3.DuoventModularDV.Specification),
				typeof(G3.DuoventModularRV.Specification)
			};


			// This only turns off the enabled flag in the metadata; the registered default of
			// false still applies.
			Metadata.IsEnabled[SupportsAnalogControlProperty.Metadata] = false;

			Metadata.Name.SetValue(FluidTypeProperty.Metadata, new ResourceValue<string>("Medium"));
			Metadata.Group.SetValue(FluidTypeProperty.Metadata, new ResourceValue<string>("Group_Technical"));
			// The medium gets a read-only value flag and a value access flag of false, the same
			// combination used for the glycol concentration below.
			Metadata.IsReadOnlyValue[FluidTypeProperty.Metadata] = true;
			Metadata.IsReadOnlyValueAccess[FluidTypeProperty.Metadata] = false;

			// The display name here uses the resource key GlycolConcentration, not the registered
			// name, and the quality is Concentration.
			Metadata.Name.SetValue(GlycolConcentrationProperty.Metadata, new ResourceValue<string>("GlycolConcentration"));
			Metadata.IsReadOnlyValue[GlycolConcentrationProperty.Metadata] = true;
			Metadata.IsReadOnlyValueAccess[GlycolConcentrationProperty.Metadata] = false;
			Metadata.Quality[GlycolConcentrationProperty.Metadata] = Concentration;
			Metadata.Group.SetValue(GlycolConcentrationProperty.Metadata, new ResourceValue<string>("Group_Technical"));

			// UnitType gets its name as a plain string through the indexer instead of a
			// ResourceValue.
			Metadata.Name[UnitTypeProperty.Metadata] = "UnitType";
			// FilterContent gets the opposite flag pattern from the medium: IsReadOnly false,
			// value access true and value false.
			Metadata.IsReadOnly[FilterContentProperty.Metadata] = false;
			Metadata.IsReadOnlyValueAccess[FilterContentProperty.Metadata] = true;
			Metadata.IsReadOnlyValue[FilterContentProperty.Metadata] = false;
			Metadata.Name.SetValue(FilterContentProperty.Metadata, new ResourceValue<string>("Group_Dimensions"));
			Metadata.Group.SetValue(FilterContentProperty.Metadata, LorsaRa.Common.Properties.Resources.Group_General);
			// Null stays null, and any other list is copied with LINQ ToList, which always returns
			// a new List. Clones therefore never share one list object.
			FilterContentProperty.CloneValueMethod = v => (v as List<string>) is null ? null : (v as List<string>).ToList();
			// The clone behavior is set to CloneBehaviorModes.None right after the clone method is
			// assigned.
			FilterContentProperty.CloneBehavior = DynamicProperty.CloneBehaviorModes.None;

			// The computed efficiency is read-only in the Computation group and uses the F1
			// format, so 78.25 displays as 78.3.
			ImmediateEnergyEfficiencyProperty = DynamicProperty.Register("ImmediateEnergyEfficiency", 0.0);
			Metadata.Quality[ImmediateEnergyEfficiencyProperty.Metadata] = Effectivity;
			Metadata.Name[ImmediateEnergyEfficiencyProperty.Metadata] = Properties.Resources.EnergyEfficiency;
			Metadata.IsReadOnly[ImmediateEnergyEfficiencyProperty.Metadata] = true;
			Metadata.NumberFormat[ImmediateEnergyEfficiencyProperty.Metadata] = "F1";
			Metadata.Group[ImmediateEnergyEfficiencyProperty.Metadata] = new ResourceValue<string>("Computation");

			// The class label starts as string.Empty rather than null, so it is string-typed and
			// read-only like the efficiency above.
			ImmediateEnergyEfficiencyClassProperty = DynamicProperty.Register("ImmediateEnergyEfficiencyClass", string.Empty);
			Metadata.Name[ImmediateEnergyEfficiencyClassProperty.Metadata] = Properties.Resources.EnergyEfficiencyClass;
			Metadata.Group[ImmediateEnergyEfficiencyClassProperty.Metadata] = new ResourceValue<string>("Computation");
			Metadata.IsReadOnly[ImmediateEnergyEfficiencyClassProperty.Metadata] = true;

			// The dry recovery power is stored in watts and shown in kilowatts with F1, so 1250 W
			// displays as 1.3 kW; the wet variant below is set up the same way.
			ImmediateInletHeatRecoveryDryProperty = DynamicProperty.Register("ImmediateInletHeatRecoveryDry", 0.0);
			Metadata.Quality[ImmediateInletHeatRecoveryDryProperty.Metadata] = Watt;
			Metadata.DisplayQuality[ImmediateInletHeatRecoveryDryProperty.Metadata] = Watt.Multiply(Kilo);
			Metadata.Name[ImmediateInletHeatRecoveryDryProperty.Metadata] = Properties.Resources.RecuperationPowerWithoutCondensation;
			Metadata.IsReadOnly[ImmediateInletHeatRecoveryDryProperty.Metadata] = true;
			Metadata.NumberFormat[ImmediateInletHeatRecoveryDryProperty.Metadata] = "F1";
			Metadata.Group[ImmediateInletHeatRecoveryDryProperty.Metadata] = new ResourceValue<string>("Computation");

			ImmediateInletHeatRecoveryWetProperty = DynamicProperty.Register("ImmediateInletHeatRecoveryWet", 0.0);
			Metadata.Quality[ImmediateInletHeatRecoveryWetProperty.Metadata] = Watt;
			Metadata.DisplayQuality[ImmediateInletHeatRecoveryWetProperty.Metadata] = Watt.Multiply(Kilo);
			Metadata.Name[ImmediateInletHeatRecoveryWetProperty.Metadata] = Properties.Resources.RecuperationPower;
			Metadata.IsReadOnly[ImmediateInletHeatRecoveryWetProperty.Metadata] = true;
			Metadata.NumberFormat[ImmediateInletHeatRecoveryWetProperty.Metadata] = "F1";
			Metadata.Group[ImmediateInletHeatRecoveryWetProperty.Metadata] = new ResourceValue<string>("Computation");

			// Condensation is stored in kg/s and shown in kg/h, 3600 times larger, so 0.001 kg/s
			// displays as 3.6.
			ImmediateOutletWaterCondensationProperty = DynamicProperty.Register("ImmediateOutletWaterCondensation", 0.0);
			Metadata.Quality[ImmediateOutletWaterCondensationProperty.Metadata] = Units.KilogramPerSecond;
			Metadata.DisplayQuality[ImmediateOutletWaterCondensationProperty.Metadata] = Units.KilogramPerHour;
			Metadata.Name[ImmediateOutletWaterCondensationProperty.Metadata] = Properties.Resources.Condensation;
			Metadata.IsReadOnly[ImmediateOutletWaterCondensationProperty.Metadata] = true;
			Metadata.NumberFormat[ImmediateOutletWaterCondensationProperty.Metadata] = "F1";
			Metadata.Group[ImmediateOutletWaterCondensationProperty.Metadata] = new ResourceValue<string>("Computation");

			Metadata.IsEnabled[ErPDataProperty.Metadata] = false;

			// Both airflow options are grouped under the Outlet resource, not the technical group.
			Metadata.Name.SetValue(HasAirMixingProperty.Metadata, new ResourceValue<string>("AirMixing"));
			Metadata.Group[HasAirMixingProperty.Metadata] = Properties.Resources.Outlet;
			Metadata.Name.SetValue(HasCirculationProperty.Metadata, new ResourceValue<string>("Circulation"));
			Metadata.Group[HasCirculationProperty.Metadata] = Properties.Resources.Outlet;

			// These eleven control-system properties get display names here, and the next block
			// puts the same eleven into the MARSystem group.
			Metadata.Name.SetValue(RegulatorPlacementProperty.Metadata, new ResourceValue<string>("RegulatorPlacement"));
			Metadata.Name.SetValue(AirQualitySensorProperty.Metadata, new ResourceValue<string>("AirQualitySensor"));
			Metadata.Name.SetValue(AirHumiditySensorProperty.Metadata, new ResourceValue<string>("AirHumiditySensor"));
			Metadata.Name.SetValue(HygieneMinimumProperty.Metadata, new ResourceValue<string>("HygieneMinimum"));
			Metadata.Name.SetValue(NumberOfControlersProperty.Metadata, new ResourceValue<string>("NumberOfControlers"));
			Metadata.Name.SetValue(RegulationMainSystemProperty.Metadata, new ResourceValue<string>("RegulationMainSystem"));
			Metadata.Name.SetValue(AirQualitySensorPowerProperty.Metadata, new ResourceValue<string>("AirQualitySensorPower"));
			Metadata.Name.SetValue(AirHumiditySensorPowerProperty.Metadata, new ResourceValue<string>("AirHumiditySensorPower"));
			Metadata.Name.SetValue(DesiredCO2ConcentrationProperty.Metadata, new ResourceValue<string>("DesiredCO2Concentration"));
			Metadata.Name.SetValue(DesiredRelativeHumidityProperty.Metadata, new ResourceValue<string>("DesiredRelativeHumidity"));
			Metadata.Name.SetValue(MinimalPowerInAutoModeProperty.Metadata, new ResourceValue<string>("MinimalPowerInAutoMode"));

			Metadata.Group.SetValue(RegulatorPlacementProperty.Metadata, Properties.Resources.MARSystem);
			Metadata.Group.SetValue(AirQualitySensorProperty.Metadata, Properties.Resources.MARSystem);
			Metadata.Group.SetValue(AirQualitySensorPowerProperty.Metadata, Properties.Resources.MARSystem);
			Metadata.Group.SetValue(AirHumiditySensorProperty.Metadata, Properties.Resources.MARSystem);
			Metadata.Group.SetValue(AirHumiditySensorPowerProperty.Metadata, Properties.Resources.MARSystem);
			Metadata.Group.SetValue(HygieneMinimumProperty.Metadata, Properties.Resources.MARSystem);
			Metadata.Group.SetValue(NumberOfControlersProperty.Metadata, Properties.Resources.MARSystem);
			Metadata.Group.SetValue(RegulationMainSystemProperty.Metadata, Properties.Resources.MARSystem);
			Metadata.Group.SetValue(DesiredCO2ConcentrationProperty.Metadata, Properties.Resources.MARSystem);
			Metadata.Group.SetValue(DesiredRelativeHumidityProperty.Metadata, Properties.Resources.MARSystem);
			Metadata.Group.SetValue(MinimalPowerInAutoModeProperty.Metadata, Properties.Resources.MARSystem);

			// Hygiene minimum, the two sensor powers, the humidity target and the minimal auto
			// power use Effectivity, while the CO2 target alone uses ContentVolume.
			Metadata.Quality[HygieneMinimumProperty.Metadata] = Effectivity;
			Metadata.Quality[AirHumiditySensorPowerProperty.Metadata] = Effectivity;
			Metadata.Quality[AirQualitySensorPowerProperty.Metadata] = Effectivity;
			Metadata.Quality[DesiredRelativeHumidityProperty.Metadata] = Effectivity;
			Metadata.Quality[DesiredCO2ConcentrationProperty.Metadata] = Units.ContentVolume;
			Metadata.Quality[MinimalPowerInAutoModeProperty.Metadata] = Effectivity;

			// UnitDesign goes to the technical group. FilterAccess and IsDismountable go to the
			// Mounting group.
			Metadata.Name[UnitDesignProperty.Metadata] = Properties.Resources.UnitDesign;
			Metadata.Group[UnitDesignProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Name[FilterAccessProperty.Metadata] = Properties.Resources.FilterAccess;
			Metadata.Group[FilterAccessProperty.Metadata] = Properties.Resources.Mounting;
			Metadata.Name[IsDismountableProperty.Metadata] = Properties.Resources.IsDismountable;
			Metadata.Group[IsDismountableProperty.Metadata] = Properties.Resources.Mounting;

			// The four fan-energy values are read-only. SFP is the only one with a unit: watt
			// divided by cubic metre per second, a power per unit of volume flow.
			Metadata.IsReadOnly[SFPClassProperty.Metadata] = true;
			Metadata.Group[SFPClassProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Name.SetValue(SFPClassProperty.Metadata, new ResourceValue<string>("SFPClass"));
			Metadata.IsReadOnly[SFPProperty.Metadata] = true;
			Metadata.Group[SFPProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Name.SetValue(SFPProperty.Metadata, new ResourceValue<string>("SFP"));
			Metadata.Quality[SFPProperty.Metadata] = Watt.Divide(CubicMeterPerSecond);
			Metadata.IsReadOnly[ERPStaticEfficiencyProperty.Metadata] = true;
			Metadata.Quality[ERPStaticEfficiencyProperty.Metadata] = Effectivity;
			Metadata.Group[ERPStaticEfficiencyProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Name.SetValue(ERPStaticEfficiencyProperty.Metadata, new ResourceValue<string>("ERPStaticEfficiency"));
			Metadata.IsReadOnly[ERPClass2015Property.Metadata] = true;
			Metadata.Group[ERPClass2015Property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Name.SetValue(ERPClass2015Property.Metadata, new ResourceValue<string>("ERPClass2015"));

			// Both temperatures get the Kelvin quality and the F0 format in the technical group,
			// which matches the kelvin defaults they were registered with.
			Metadata.Name.SetValue(CondensationTemperatureProperty.Metadata, new ResourceValue<string>("CondensationTemperature"));
			Metadata.Group[CondensationTemperatureProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[CondensationTemperatureProperty.Metadata] = Kelvin;
			Metadata.NumberFormat[CondensationTemperatureProperty.Metadata] = "F0";
			Metadata.Name.SetValue(EvaporationTemperatureProperty.Metadata, new ResourceValue<string>("EvaporationTemperature"));
			Metadata.Group[EvaporationTemperatureProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[EvaporationTemperatureProperty.Metadata] = Kelvin;
			Metadata.NumberFormat[EvaporationTemperatureProperty.Metadata] = "F0";

			// PerceptiblePower is stored in watts and shown in kilowatts with one decimal, so 1500
			// displays as 1.5.
			Metadata.Name.SetValue(PerceptiblePowerProperty.Metadata, new ResourceValue<string>("PerceptiblePower"));
			Metadata.Group[PerceptiblePowerProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.Quality[PerceptiblePowerProperty.Metadata] = Watt;
			Metadata.DisplayQuality[PerceptiblePowerProperty.Metadata] = Watt.Multiply(Kilo);
			Metadata.NumberFormat[PerceptiblePowerProperty.Metadata] = "F1";

			// Both properties stay registered but have IsEnabled set to false in their metadata.
			Metadata.IsEnabled[AvailableFilterAccessProperty.Metadata] = false;
			Metadata.IsEnabled[IsCableWithStarProperty.Metadata] = false;

			Metadata.Name.SetValue(ExteriorDesignProperty.Metadata, new ResourceValue<string>("ExteriorDesign"));
			Metadata.Group[ExteriorDesignProperty.Metadata] = Properties.Resources.Group_Construction;

			// WaterMixingValveDesign gets a display name and no group.
			Metadata.Name.SetValue(WaterMixingValveDesignProperty.Metadata, new ResourceValue<string>("WaterMixingValveDesign"));

			// The pole count is an int with a write rule built from bound 0 and NotLess. This
			// IsReadOnly assignment uses the four-argument SetValue with two null arguments
			// instead of the indexer.
			PoleCountProperty = DynamicProperty.Register("PoleCount", 0, true, DynamicProperty.CoerceWriteValidate(0, ComparisonOperators.NotLess));
			Metadata.Name.SetValue(PoleCountProperty.Metadata, new ResourceValue<string>("PoleCount"));
			Metadata.Group.SetValue(PoleCountProperty.Metadata, LorsaRa.Products.Electrical.Properties.Resources.Group_Electrical);
			Metadata.IsReadOnly.SetValue(PoleCountProperty.Metadata, true, null, null);

			Metadata.IsEnabled[TransportModulesProperty.Metadata] = false;


			// Subscribes the change handler once, on the property itself rather than on a product,
			// so it is attached for every product that uses this property.
			Metadata.Name.SetValue(NumberOfCircuitsProperty.Metadata, new ResourceValue<string>("NumberOfCircuits"));
			Metadata.Group[NumberOfCircuitsProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			NumberOfCircuitsProperty.PropertyChanged += OnNumberOfCircuitsPropertyChanged;

			// The per-circuit power is read-only, stored in watts and shown in kilowatts with F2,
			// so 1234 displays as 1.23.
			Metadata.Name.SetValue(ImmediatePowerPerSingleCircuitProperty.Metadata, new ResourceValue<string>("TotalPowerPerSingleCircuit"));
			Metadata.Group[ImmediatePowerPerSingleCircuitProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
			Metadata.NumberFormat[ImmediatePowerPerSingleCircuitProperty.Metadata] = "F2";
			Metadata.IsReadOnly[ImmediatePowerPerSingleCircuitProperty.Metadata] = true;
			Metadata.Quality[ImmediatePowerPerSingleCircuitProperty.Metadata] = Watt;
			Metadata.DisplayQuality[ImmediatePowerPerSingleCircuitProperty.Metadata] = Watt.Multiply(Kilo);

			// All eleven cooling, heating and breaker values and the three connection strings join
			// Group_Technical through the shared group2 resource.
			Metadata.Group.SetValue(RatedCoolingPowerProperty.Metadata, group2);
			Metadata.Group.SetValue(RatedHeatingPowerProperty.Metadata, group2);
			Metadata.Group.SetValue(OperatingCoolingCurrentProperty.Metadata, group2);
			Metadata.Group.SetValue(OperatingHeatingCurrentProperty.Metadata, group2);
			Metadata.Group.SetValue(TotalMinimalCoolingPowerProperty.Metadata, group2);
			Metadata.Group.SetValue(TotalNominalCoolingPowerProperty.Metadata, group2);
			Metadata.Group.SetValue(TotalMaximalCoolingPowerProperty.Metadata, group2);
			Metadata.Group.SetValue(TotalMinimalHeatingPowerProperty.Metadata, group2);
			Metadata.Group.SetValue(TotalNominalHeatingPowerProperty.Metadata, group2);
			Metadata.Group.SetValue(TotalMaximalHeatingPowerProperty.Metadata, group2);
			Metadata.Group.SetValue(RecomendedBreakerCurrentProperty.Metadata, group2);

			Metadata.Group.SetValue(PowerCableTypeProperty.Metadata, group2);
			Metadata.Group.SetValue(GasConnectionProperty.Metadata, group2);
			Metadata.Group.SetValue(LiquidConnectionProperty.Metadata, group2);

			// The same eleven values and the three connection strings are read-only, since this
			// constructor gives them no write path in the metadata.
			Metadata.IsReadOnly.SetValue(RatedCoolingPowerProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(RatedHeatingPowerProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(OperatingCoolingCurrentProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(OperatingHeatingCurrentProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(TotalMinimalCoolingPowerProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(TotalNominalCoolingPowerProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(TotalMaximalCoolingPowerProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(TotalMinimalHeatingPowerProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(TotalNominalHeatingPowerProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(TotalMaximalHeatingPowerProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(RecomendedBreakerCurrentProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(PowerCableTypeProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(GasConnectionProperty.Metadata, true);
			Metadata.IsReadOnly.SetValue(LiquidConnectionProperty.Metadata, true);

			// The two cooling-medium amounts get their F1 format here, ahead of their name, group
			// and unit blocks further down.
			Metadata.NumberFormat.SetValue(RatedCoolingPowerProperty.Metadata, "F1");
			Metadata.NumberFormat.SetValue(RatedHeatingPowerProperty.Metadata, "F1");
			Metadata.NumberFormat.SetValue(OperatingCoolingCurrentProperty.Metadata, "F1");
			Metadata.NumberFormat.SetValue(OperatingHeatingCurrentProperty.Metadata, "F1");
			Metadata.NumberFormat.SetValue(TotalMinimalCoolingPowerProperty.Metadata, "F1");
			Metadata.NumberFormat.SetValue(TotalNominalCoolingPowerProperty.Metadata, "F1");
			Metadata.NumberFormat.SetValue(TotalMaximalCoolingPowerProperty.Metadata, "F1");
			Metadata.NumberFormat.SetValue(TotalMinimalHeatingPowerProperty.Metadata, "F1");
			Metadata.NumberFormat.SetValue(TotalNominalHeatingPowerProperty.Metadata, "F1");
			Metadata.NumberFormat.SetValue(TotalMaximalHeatingPowerProperty.Metadata, "F1");
			Metadata.NumberFormat.SetValue(RecomendedBreakerCurrentProperty.Metadata, "F1");
			Metadata.NumberFormat.SetValue(CoolingMediumAmountPerMeterProperty.Metadata, "F1");
			Metadata.NumberFormat.SetValue(AmountOfPreloadedCoolingMediumProperty.Metadata, "F1");

			Metadata.Name.SetValue(RatedCoolingPowerProperty.Metadata, new ResourceValue<string>("RatedCoolingPower"));
			Metadata.Name.SetValue(RatedHeatingPowerProperty.Metadata, new ResourceValue<string>("RatedHeatingPower"));
			Metadata.Name.SetValue(OperatingCoolingCurrentProperty.Metadata, new ResourceValue<string>("OperatingCoolingCurrent"));
			Metadata.Name.SetValue(OperatingHeatingCurrentProperty.Metadata, new ResourceValue<string>("OperatingHeatingCurrent"));
			Metadata.Name.SetValue(TotalMinimalCoolingPowerProperty.Metadata, new ResourceValue<string>("TotalMinimalCoolingPower"));
			Metadata.Name.SetValue(TotalNominalCoolingPowerProperty.Metadata, new ResourceValue<string>("TotalNominalCoolingPower"));
			Metadata.Name.SetValue(TotalMaximalCoolingPowerProperty.Metadata, new ResourceValue<string>("TotalMaximalCoolingPower"));
			Metadata.Name.SetValue(TotalMinimalHeatingPowerProperty.Metadata, new ResourceValue<string>("TotalMinimalHeatingPower"));
			Metadata.Name.SetValue(TotalNominalHeatingPowerProperty.Metadata, new ResourceValue<string>("TotalNominalHeatingPower"));
			Metadata.Name.SetValue(TotalMaximalHeatingPowerProperty.Metadata, new ResourceValue<string>("TotalMaximalHeatingPower"));
			Metadata.Name.SetValue(RecomendedBreakerCurrentProperty.Metadata, new ResourceValue<string>("RecomendedBreakerCurrent"));
			Metadata.Name.SetValue(PowerCableTypeProperty.Metadata, new ResourceValue<string>("PowerCableType"));
			Metadata.Name.SetValue(GasConnectionProperty.Metadata, new ResourceValue<string>("GasConnection"));
			Metadata.Name.SetValue(LiquidConnectionProperty.Metadata, new ResourceValue<string>("LiquidConnection"));

			// The six total powers and the two rated powers use Watt. The two operating currents
			// and the breaker current use Ampere.
			Metadata.Quality.SetValue(RatedCoolingPowerProperty.Metadata, Watt);
			Metadata.Quality.SetValue(RatedHeatingPowerProperty.Metadata, Watt);
			Metadata.Quality.SetValue(OperatingCoolingCurrentProperty.Metadata, Ampere);
			Metadata.Quality.SetValue(OperatingHeatingCurrentProperty.Metadata, Ampere);
			Metadata.Quality.SetValue(TotalMinimalCoolingPowerProperty.Metadata, Watt);
			Metadata.Quality.SetValue(TotalNominalCoolingPowerProperty.Metadata, Watt);
			Metadata.Quality.SetValue(TotalMaximalCoolingPowerProperty.Metadata, Watt);
			Metadata.Quality.SetValue(TotalMinimalHeatingPowerProperty.Metadata, Watt);
			Metadata.Quality.SetValue(TotalNominalHeatingPowerProperty.Metadata, Watt);
			Metadata.Quality.SetValue(TotalMaximalHeatingPowerProperty.Metadata, Watt);
			Metadata.Quality.SetValue(RecomendedBreakerCurrentProperty.Metadata, Ampere);

			// Only the eight power properties get kilowatts for display, so a stored 3500 W shows
			// as 3.5. The three current properties keep showing amperes.
			var dv2 = Watt.Multiply(Kilo);
			Metadata.DisplayQuality.SetValue(RatedCoolingPowerProperty.Metadata, dv2);
			Metadata.DisplayQuality.SetValue(RatedHeatingPowerProperty.Metadata, dv2);
			Metadata.DisplayQuality.SetValue(TotalMinimalCoolingPowerProperty.Metadata, dv2);
			Metadata.DisplayQuality.SetValue(TotalNominalCoolingPowerProperty.Metadata, dv2);
			Metadata.DisplayQuality.SetValue(TotalMaximalCoolingPowerProperty.Metadata, dv2);
			Metadata.DisplayQuality.SetValue(TotalMinimalHeatingPowerProperty.Metadata, dv2);
			Metadata.DisplayQuality.SetValue(TotalNominalHeatingPowerProperty.Metadata, dv2);
			Metadata.DisplayQuality.SetValue(TotalMaximalHeatingPowerProperty.Metadata, dv2);

			// The generated-component flag stays registered with a false default but has IsEnabled
			// set to false in its metadata.
			Metadata.IsEnabled[IsGeneratedComponentProperty.Metadata] = false;

			Metadata.Name.SetValue(CoolingMediumProperty.Metadata, new ResourceValue<string>("CoolingMedium"));
			Metadata.Group.SetValue(CoolingMediumProperty.Metadata, group2);
			// The cooling medium name is read-only, so its R407a default appears only as a display
			// value.
			Metadata.IsReadOnly.SetValue(CoolingMediumProperty.Metadata, true);

			// The preloaded amount is read-only and stored in kilograms, and it gets no separate
			// display unit.
			Metadata.Name.SetValue(AmountOfPreloadedCoolingMediumProperty.Metadata, new ResourceValue<string>("AmountOfPreloadedCoolingMedium"));
			Metadata.IsReadOnly[AmountOfPreloadedCoolingMediumProperty.Metadata] = true;
			Metadata.Group[AmountOfPreloadedCoolingMediumProperty.Metadata] = group2;
			Metadata.Quality[AmountOfPreloadedCoolingMediumProperty.Metadata] = Kilogram;

			// The amount per metre is stored in kg/m and shown in g/m, 1000 times larger, so 0.05
			// kg/m displays as 50.0 with F1.
			Metadata.Name.SetValue(CoolingMediumAmountPerMeterProperty.Metadata, new ResourceValue<string>("CoolingMediumAmountPerMeter"));
			Metadata.IsReadOnly[CoolingMediumAmountPerMeterProperty.Metadata] = true;
			Metadata.Group[CoolingMediumAmountPerMeterProperty.Metadata] = group2;
			Metadata.Quality[CoolingMediumAmountPerMeterProperty.Metadata] = Kilogram.Divide(Meter);
			Metadata.DisplayQuality[CoolingMediumAmountPerMeterProperty.Metadata] = Gram.Divide(Meter);

			#endregion
		}
	}
}
