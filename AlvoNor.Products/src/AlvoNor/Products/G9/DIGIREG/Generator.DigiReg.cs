/*
 * Builds DIGIREG control products from variant descriptions. Callers fill Variants with Data
 * objects, such as those CreateData builds. DoGenerateProducts then takes the variants out of the
 * list from last to first and hands each one to CreateDigiReg. CreateDigiReg clones a base Digireg
 * product from the data source and looks up and clones each named part: control unit, actuators,
 * fan regulators, water heater and cooler regulators, and pressure and thermal sensors. It gives
 * each sensor a position, a name and cables, and stores every part in the specification's Data.
 * The product cache is a static dictionary that every Generator instance shares.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.G9.DIGIREG
{
	public class Generator : ProductGeneratorBase
	{
		/// <summary>
		/// Variants waiting to be built. DoGenerateProducts empties this list, so each variant
		/// added yields at most one product per generation run.
		/// </summary>
		private IList<Data> _variants;

		public Generator(IDataSource dataSource) : base(dataSource)
		{
			_variants = new List<Data>();
		}

		/// <summary>
		/// Exposes the live list, not a copy, so callers add variants straight into it before
		/// generation.
		/// </summary>
		public IList<Data> Variants
		{
			get { return _variants; }
		}

		/// <summary>
		/// Packs a variant into Data and records typeof(T) as the unit specification type. Every
		/// cable type is fixed here: the five sensor cable fields get "JYTY 2x1" and the actuator
		/// field gets "JYTY 4x1", whatever the variant. When the optional arguments are left out,
		/// revolution control is VAV and allowed placements stay null.
		/// </summary>
		public static Data CreateData<T>(
			string unitType,
			string controlUnitType,
			string inletFanRegulatorType,
			string outletFanRegulatorType,
			string pressureSensorType_S9,
			string pressureSensorType_S11,
			string pressureSensorType_S6,
			string pressureSensorType_S7,
			string externalInletInputThermalSensorType_S13,
			string externalInletOutputThermalSensorType_S1,
			string thermalSensorType_S2,
			string thermalSensorType_S4,
			string thermalSensorType_S5,
			string thermalSensorType_S10,
			string waterHeaterIcingSensorType_S3,
			string inletActuatorType,
			string exhaustActuatorType,
			string waterHeaterRegulatorType,
			Helper.RevolutionControl revolutionControl = Helper.RevolutionControl.VAV,
			RegulatorPlacement[] allowedRegulatorPlacements = null
		)
		{
			return new Data()
			{
				UnitSpecificationType = typeof(T),
				UnitType = unitType,
				ControlUnitType = controlUnitType,
				InletFanRegulatorType = inletFanRegulatorType,
				OutletFanRegulatorType = outletFanRegulatorType,
				PressureSensorType_S9 = pressureSensorType_S9,
				PressureSensorType_S11 = pressureSensorType_S11,
				PressureSensorType_S6 = pressureSensorType_S6,
				PressureSensorType_S7 = pressureSensorType_S7,
				ExternalInletInputThermalSensorType_S13 = externalInletInputThermalSensorType_S13,
				ExternalInletOutputThermalSensorType_S1 = externalInletOutputThermalSensorType_S1,
				ThermalSensorType_S2 = thermalSensorType_S2,
				ThermalSensorType_S4 = thermalSensorType_S4,
				ThermalSensorType_S5 = thermalSensorType_S5,
				ThermalSensorType_S10 = thermalSensorType_S10,
				WaterHeaterIcingSensorType_S3 = waterHeaterIcingSensorType_S3,
				InletActuatorType = inletActuatorType,
				ExhaustActuatorType = exhaustActuatorType,
				WaterHeaterRegulatorType = waterHeaterRegulatorType,
				S13CableType = "JYTY 2x1",
				S2s4s5s10CableType = "JYTY 2x1",
				S3CableType = "JYTY 2x1",
				S9s11CableType = "JYTY 2x1",
				S6s7CableType = "JYTY 2x1",
				ActuatorsCalbeType = "JYTY 4x1",
				RevolutionControl = revolutionControl,
				AllowedRegulatorPlacements = allowedRegulatorPlacements,
			};
		}

		/// <summary>
		/// The same variant description under the names G2 RM gives the parts, in the same order:
		/// control panel, fan regulators, pressure sensors S9, S11, S6, S7, thermal sensors S13, S1,
		/// S2, S4, S5, S10, the icing sensor S3, the actuators and the heater regulator. The damper
		/// actuator has no place in a variant; it is taken as callers pass it.
		/// </summary>
		public static Data CreateData<T>(string name, string cntrlPanelTgCU, string cntrlPanelTemplateName, string controlPanelLcd,
			string magnetChrgDt, string magnetWaterPhBatt, string magnetWaterPhDt, string magnetWaterCooling,
			string sensorExT, string sensorLCD, string sensorRoom, string sensorExCondition, string sensorNightUse, string sensorT2, string sensorT2Wl,
			string actuatorFM, string actuatorDM, string voltageDivider, Helper.RevolutionControl revolutionControl, object clapetActuator)
		{
			// Forwards by position: name becomes the unit type and cntrlPanelTgCU the control unit
			// type, and so on, down to voltageDivider as the water heater regulator type. Allowed
			// placements are left at their null default.
			return CreateData<T>(name, cntrlPanelTgCU, cntrlPanelTemplateName, controlPanelLcd, magnetChrgDt, magnetWaterPhBatt, magnetWaterPhDt, magnetWaterCooling,
				sensorExT, sensorLCD, sensorRoom, sensorExCondition, sensorNightUse, sensorT2, sensorT2Wl, actuatorFM, actuatorDM, voltageDivider, revolutionControl);
		}

		/// <summary>
		/// Derives a cooler regulator type from a heater regulator type by replacing everything
		/// after the last space with "A". For "RW 25" the last space is at index 2, so the result
		/// is "RW A". Returns null for null input, for a string with no space, or when the only
		/// space is at index 0, since ix must be above 0.
		/// </summary>
		public static string GetWaterCoolerType(string waterHeaterRegulatorType)
		{
			var type = waterHeaterRegulatorType;
			if (type != null)
			{
				int ix = type.LastIndexOf(' ');
				if (ix > 0)
				{
					return type.Substring(0, ix) + " A";
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the static _cache, so the cache is shared by every Generator instance rather
		/// than held per object.
		/// </summary>
		protected override Dictionary<string, Product> ProductCache
		{
			get { return _cache; }
		}

		/// <summary>
		/// Builds one product from a variant. Here S1 comes before S13, while CreateData takes S13
		/// first, so positional callers must keep this order. Each part whose type string is null
		/// or empty is skipped and its slot in specification.Data stays unset. The electric heater
		/// and direct evaporator regulators are the exception and are always set.
		/// </summary>
		protected virtual Product CreateDigiReg(
			Type unitSpecificationType,
			string digiregUnitType,
			string controlUnitType,
			string inletFanRegulatorType,
			string outletFanRegulatorType,
			string pressureSensorType_S9,
			string pressureSensorType_S11,
			string pressureSensorType_S6,
			string pressureSensorType_S7,
			string externalInletOutputThermalSensorType_S1,
			string externalInletInputThermalSensorType_S13,
			string thermalSensorType_S2,
			string thermalSensorType_S4,
			string thermalSensorType_S5,
			string thermalSensorType_S10,
			string waterHeaterIcingSensorType_S3,
			string inletActuatorType,
			string exhaustActuatorType,
			string waterHeaterRegulatorType,

			string s13CableType,
			string s2s4s5s10CableType,
			string s3CableType,
			string s9s11CableType,
			string s6s7CableType,
			string actuatorsCalbeType,
			AlvoNor.Products.Helper.RevolutionControl revolutionControlType,
			RegulatorPlacement[] allowedRegulatorPlacements
		)
		{
			// Without a control unit no product is made; DoGenerateProducts drops the null.
			if (string.IsNullOrEmpty(controlUnitType))
			{
				return null;
			}

			// One cloning context is used for the clones made for this product (the exhaust fan
			// regulator excepted), so its parts are copied within the same context.
			CloningContext ctx = new CloningContext(false);
			// The base product is found by its specification type, not by a type string. The clone
			// is what gets filled and returned.
			var result = GetProductFromDataSource(p => p.Specification is Specification, "Digireg").CloneWithContext(ctx);

			Helper.SetDigiregUnitType(result, digiregUnitType);

			var specification = result.Specification as Specification;
			specification.AllowedRegulatorPlacements = allowedRegulatorPlacements;
			// Stores only the full type name, which is null when no type was given.
			specification.UnitSpecificationType = unitSpecificationType?.FullName;

			// Matches the catalogue product whose current type equals controlUnitType exactly,
			// using an ordinal, case-sensitive comparison.
			var controlUnitProduct = GetProductFromDataSource(p =>
			{
				if (!string.Equals(p.Type.CurrentOrDefault(), controlUnitType))
				{
					return false;
				}

				return true;

			}, controlUnitType);

			specification.Data.ControlUnit = controlUnitProduct.CloneWithContext(ctx);

			if (!string.IsNullOrEmpty(inletActuatorType))
			{
				var inletActuator = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), inletActuatorType), inletActuatorType).CloneWithContext(ctx);
				// The catalogue name is replaced by a role resource key. The exhaust actuator
				// below gets its own key in the same way.
				inletActuator.Name = new ResourceValue<string>("InletActuator");
				specification.Data.InletActuator = inletActuator;
			}

			if (!string.IsNullOrEmpty(exhaustActuatorType))
			{
				var exhaustActuator = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), exhaustActuatorType), exhaustActuatorType).CloneWithContext(ctx);
				exhaustActuator.Name = new ResourceValue<string>("ExhaustActuator");
				specification.Data.ExhaustActuator = exhaustActuator;
			}

			if (!string.IsNullOrEmpty(inletFanRegulatorType))
			{
				// FanRegulatorFilter accepts both Fan and ECFan specifications, but revolution
				// control is set only on Fan ones, so an ECFan regulator keeps its own setting.
				var inletFanRegulator = GetProductFromDataSource(p => FanRegulatorFilter(p, inletFanRegulatorType), inletFanRegulatorType).CloneWithContext(ctx);
				if (inletFanRegulator != null && inletFanRegulator.Specification is Fan.Specification)
				{
					(inletFanRegulator.Specification as Fan.Specification).RevolutionControlType = revolutionControlType;
				}
				specification.Data.InletFanRegulator = inletFanRegulator;
			}

			if (!string.IsNullOrEmpty(outletFanRegulatorType))
			{
				// a context of its own: the same catalogue regulator as the inlet's, yet the exhaust fan's own state
				var outletFanRegulator = GetProductFromDataSource(p => FanRegulatorFilter(p, outletFanRegulatorType), outletFanRegulatorType).CloneWithContext(new CloningContext(false));
				if (outletFanRegulator != null && outletFanRegulator.Specification is Fan.Specification)
				{
					(outletFanRegulator.Specification as Fan.Specification).RevolutionControlType = revolutionControlType;
				}
				specification.Data.ExhaustFanRegulator = outletFanRegulator;
			}

			if (!string.IsNullOrEmpty(waterHeaterRegulatorType))
			{
				var waterHeaterRegulator = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), waterHeaterRegulatorType), waterHeaterRegulatorType).CloneWithContext(ctx);
				if (waterHeaterRegulator != null)
				{
					// The position is set on the looked-up clone, and then a further clone in ctx
					// is stored, so the stored regulator carries ST2.
					waterHeaterRegulator.SetPosition("ST2".Invariant());
					specification.Data.WaterHeaterRegulator = waterHeaterRegulator.CloneWithContext(ctx);
				}


				// The cooler regulator is looked for only when a heater regulator type is given.
				// Its type comes from GetWaterCoolerType: a heater type "RW 25" leads to a lookup
				// of "RW A".
				string waterCoolerRegulatorType = GetWaterCoolerType(waterHeaterRegulatorType);

				var waterCoolerRegulator = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), waterCoolerRegulatorType), waterCoolerRegulatorType).CloneWithContext(ctx);

				if (waterCoolerRegulator != null)
				{
					// As with the heater, the stored cooler regulator is a second clone in ctx,
					// made after ST2 is set.
					waterCoolerRegulator.SetPosition("ST2".Invariant());
					specification.Data.WaterCoolerRegulator = waterCoolerRegulator.CloneWithContext(ctx);
				}
			}

			// Both regulators are set on every product, as empty products that hold only a new
			// specification.
			specification.Data.ElectricHeaterRegulator = new Product() { Specification = new ElectricHeater.Specification() };
			specification.Data.DirectEvaporatorRegulator = new Product() { Specification = new DirectEvaporator.Specification() };

			if (!string.IsNullOrEmpty(pressureSensorType_S9))
			{
				var sensor = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), pressureSensorType_S9), pressureSensorType_S9).CloneWithContext(ctx);

				// Each sensor block follows the same steps: clone the catalogue part, set its
				// position code, replace its name with a role key, add its cable and attach it to
				// its slot in Data. S9 and S11 share one cable type, as do S6 and S7.
				sensor.SetPosition("S9".Invariant());
				sensor.Name = new ResourceValue<string>("InletFanPressureSensor");
				sensor.Content.Add(Helper.CreateCable(s9s11CableType));
				specification.Data.InletFanPressureSensor = sensor;
			}

			if (!string.IsNullOrEmpty(pressureSensorType_S11))
			{
				var sensor = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), pressureSensorType_S11), pressureSensorType_S11).CloneWithContext(ctx);

				sensor.SetPosition("S11".Invariant());
				sensor.Name = new ResourceValue<string>("RecuperatorIcingSensor");
				sensor.Content.Add(Helper.CreateCable(s9s11CableType));
				specification.Data.RecuperatorIcingSensor = sensor;
			}

			if (!string.IsNullOrEmpty(pressureSensorType_S6))
			{
				var sensor = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), pressureSensorType_S6), pressureSensorType_S6).CloneWithContext(ctx);

				sensor.SetPosition("S6".Invariant());
				sensor.Name = new ResourceValue<string>("InletFilterPressureSensor");
				sensor.Content.Add(Helper.CreateCable(s6s7CableType));
				specification.Data.InletFilterPressureSensor = sensor;
			}

			if (!string.IsNullOrEmpty(pressureSensorType_S7))
			{
				var sensor = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), pressureSensorType_S7), pressureSensorType_S7).CloneWithContext(ctx);

				sensor.SetPosition("S7".Invariant());
				sensor.Name = new ResourceValue<string>("ExhaustFilterPressureSensor");
				sensor.Content.Add(Helper.CreateCable(s6s7CableType));
				specification.Data.ExhaustFilterPressureSensor = sensor;
			}

			if (!string.IsNullOrEmpty(externalInletOutputThermalSensorType_S1))
			{
				// S1 also needs a specification whose type full name contains "DIGIREG". A
				// catalogue product with the same type string but another specification, or none
				// at all, is passed over.
				var sensor = GetProductFromDataSource(p =>
				{
					if (!string.Equals(p.Type.CurrentOrDefault(), externalInletOutputThermalSensorType_S1))
					{
						return false;
					}

					var typeString = p.Specification?.GetType()?.FullName;
					if (typeString == null)
					{
						return false; // ovo su modeli Product u sebi "None"
					}
					return typeString.Contains("DIGIREG");
				}, externalInletOutputThermalSensorType_S1).CloneWithContext(ctx);

				sensor.SetPosition("S1".Invariant());
				sensor.Name = new ResourceValue<string>("ExternalInletOutputThermalSensor");
				// S1 gets two cables: a fixed SYKFY cable and the shared S2/S4/S5/S10 cable type.
				sensor.Content.Add(Helper.CreateCable("SYKFY(CMFM) 2x2x0,5"));
				sensor.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
				specification.Data.ExternalInletOutputThermalSensor = sensor;
			}

			if (!string.IsNullOrEmpty(externalInletInputThermalSensorType_S13))  // TEMPERATURNI HOLENDER PROPORCIONALNI SENZOR - SCREEN B41
			{
				var sensor = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), externalInletInputThermalSensorType_S13), externalInletInputThermalSensorType_S13).CloneWithContext(ctx);

				sensor.SetPosition("S13".Invariant());
				sensor.Name = new ResourceValue<string>("ExternalInletInputThermalSensor");
				// S13 uses the shared S2/S4/S5/S10 cable type, flagged with the star property,
				// which no other sensor cable here gets.
				var cable = Helper.CreateCable(s2s4s5s10CableType);
				cable.Item.SetValueFast(Helper.IsCableWithStarProperty, true);
				sensor.Content.Add(cable);
				specification.Data.ExternalInletInputThermalSensor = sensor;
			}

			if (!string.IsNullOrEmpty(thermalSensorType_S2))
			{
				var sensor = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), thermalSensorType_S2), thermalSensorType_S2).CloneWithContext(ctx);

				// S2, S4, S5 and S10 all take the same shared cable type. They differ only in
				// position code, role key and Data slot.
				sensor.SetPosition("S2".Invariant());
				sensor.Name = new ResourceValue<string>("InletOutputThermalSensor");
				sensor.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
				specification.Data.InletOutputThermalSensor = sensor;
			}

			if (!string.IsNullOrEmpty(thermalSensorType_S4))
			{
				var sensor = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), thermalSensorType_S4), thermalSensorType_S4).CloneWithContext(ctx);

				sensor.SetPosition("S4".Invariant());
				sensor.Name = new ResourceValue<string>("ExhaustInputThermalSensor");
				sensor.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
				specification.Data.ExhaustInputThermalSensor = sensor;
			}

			if (!string.IsNullOrEmpty(thermalSensorType_S5))
			{
				var sensor = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), thermalSensorType_S5), thermalSensorType_S5).CloneWithContext(ctx);

				sensor.SetPosition("S5".Invariant());
				sensor.Name = new ResourceValue<string>("ExhaustOutputThermalSensor");
				sensor.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
				specification.Data.ExhaustOutputThermalSensor = sensor;
			}

			if (!string.IsNullOrEmpty(thermalSensorType_S10))
			{
				var sensor = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), thermalSensorType_S10), thermalSensorType_S10).CloneWithContext(ctx);

				sensor.SetPosition("S10".Invariant());
				sensor.Name = new ResourceValue<string>("InletInputThermalSensor");
				sensor.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
				specification.Data.InletInputThermalSensor = sensor;
			}

			if (!string.IsNullOrEmpty(waterHeaterIcingSensorType_S3))  // TERMOSTAT ZA ZALEDJIVANJE TOPLOVODNOG IZMENJIVACA
			{
				var sensor = GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(), waterHeaterIcingSensorType_S3), waterHeaterIcingSensorType_S3).CloneWithContext(ctx);

				// The icing sensor is the only part here that uses the S3 cable type.
				sensor.SetPosition("S3".Invariant());
				sensor.Name = new ResourceValue<string>("WaterHeaterIcingSensor");
				sensor.Content.Add(Helper.CreateCable(s3CableType));
				specification.Data.WaterHeaterIcingSensor = sensor;
			}

			// Runs after every part has been attached to specification.Data.
			specification.UpdateTypeAndPriceListKey();
			return result;
		}

		/// <summary>
		/// Walks Variants from the end so that RemoveAt never shifts an entry not yet visited;
		/// products therefore come out in reverse order of the list. Each variant is removed before
		/// it is built, so the list is empty after a run. A variant whose build throws is already
		/// gone from the list.
		/// </summary>
		protected override void DoGenerateProducts(List<Product> products)
		{
			for (int i = (Variants.Count - 1); i >= 0; i--)
			{
				var v = Variants[i];
				this.Variants.RemoveAt(i);
				var product = this.CreateDigiReg(
					v.UnitSpecificationType,
					v.UnitType,
					v.ControlUnitType,
					v.InletFanRegulatorType,
					v.OutletFanRegulatorType,
					v.PressureSensorType_S9,
					v.PressureSensorType_S11,
					v.PressureSensorType_S6,
					v.PressureSensorType_S7,
					v.ExternalInletOutputThermalSensorType_S1,
					v.ExternalInletInputThermalSensorType_S13,
					v.ThermalSensorType_S2,
					v.ThermalSensorType_S4,
					v.ThermalSensorType_S5,
					v.ThermalSensorType_S10,
					v.WaterHeaterIcingSensorType_S3,
					v.InletActuatorType,
					v.ExhaustActuatorType,
					v.WaterHeaterRegulatorType,
					v.S13CableType,
					v.S2s4s5s10CableType,
					v.S3CableType,
					v.S9s11CableType,
					v.S6s7CableType,
					v.ActuatorsCalbeType,
					v.RevolutionControl,
					v.AllowedRegulatorPlacements
				);

				// Variants without a control unit yield null and add nothing.
				if (product != null)
					products.Add(product);
			}
		}

		/// <summary>
		/// True for a Fan or ECFan product whose current type equals regulatorType exactly.
		/// </summary>
		private static bool FanRegulatorFilter(Product product, string regulatorType)
		{
			return (
				(product.Specification is Fan.Specification || product.Specification is ECFan.Specification) && string.Equals(product.Type.CurrentOrDefault(), regulatorType)
			);
		}

		/// <summary>
		/// Static, so every instance and every run reach the same dictionary through ProductCache.
		/// </summary>
		private static Dictionary<string, Product> _cache = new Dictionary<string, Product>();

		/// <summary>
		/// One variant's settings, named to match CreateDigiReg's parameters; DoGenerateProducts
		/// copies them across by name, so the differing S1 and S13 order does not matter there.
		/// </summary>
		public class Data
		{
			/// <summary>
			/// Kept as a Type; CreateDigiReg stores only its full name.
			/// </summary>
			public Type UnitSpecificationType { get; set; }

			public string UnitType { get; set; }

			public string ControlUnitType { get; set; }

			public string ExternalInletOutputThermalSensorType_S1 { get; set; }

			public string ThermalSensorType_S2 { get; set; }

			public string WaterHeaterIcingSensorType_S3 { get; set; }

			public string ThermalSensorType_S4 { get; set; }

			public string ThermalSensorType_S5 { get; set; }

			public string PressureSensorType_S6 { get; set; }

			public string PressureSensorType_S7 { get; set; }

			public string PressureSensorType_S9 { get; set; }

			public string ThermalSensorType_S10 { get; set; }

			public string PressureSensorType_S11 { get; set; }

			public string ExternalInletInputThermalSensorType_S13 { get; set; }

			public string InletFanRegulatorType { get; set; }

			public string OutletFanRegulatorType { get; set; }

			public string InletActuatorType { get; set; }

			public string ExhaustActuatorType { get; set; }

			public string WaterHeaterRegulatorType { get; set; }
			  
			/// <summary>
			/// Cable types for sensor groups, whose names join the sensor numbers that share a
			/// cable. CreateData fills them with fixed values.
			/// </summary>
			public string S13CableType { get; set; }

			public string S2s4s5s10CableType { get; set; }

			public string S3CableType { get; set; }

			public string S9s11CableType { get; set; }

			public string S6s7CableType { get; set; }

			public string ActuatorsCalbeType { get; set; }

			public Helper.RevolutionControl RevolutionControl { get; set; }

			/// <summary>
			/// Passed through unchanged to the specification; null when CreateData is called
			/// without placements.
			/// </summary>
			public RegulatorPlacement[] AllowedRegulatorPlacements { get; set; }
		}
	}
}
