/*
 * Builds Minireg unit products from a queue of variant records. Callers add Data records to
 * Variants, often built with CreateData, and DoGenerateProducts then empties that list from the
 * end, passing each record's fields to CreateMiniReg. CreateMiniReg clones a Minireg template from
 * the data source. It then attaches cloned component products to the template's Specification:
 * control unit, actuators, fan regulators, water heater and cooler regulators, and position-coded
 * sensors with cables. A static set of already generated unit types is shared by every Generator
 * instance and makes a repeated unit type produce nothing. A static product dictionary is also
 * shared, through ProductCache.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using AlvoNor.Products.G9.DIGIREG;
using System;
using System.Collections.Generic;
using System.Linq;
using AlvoNor.Products.G9.MINIREG.ECFan;

namespace AlvoNor.Products.G9.MINIREG
{
    public class Generator : ProductGeneratorBase
    {
        /// <summary>
        /// Pending variant records. DoGenerateProducts removes each one as it reads it, so a queued
        /// variant is turned into a product at most once, and the list is empty after a run.
        /// </summary>
        private IList<Data> _variants;

        public Generator(IDataSource dataSource)
            : base(dataSource)
        {
            // Starts empty; callers fill it through Variants before generation.
            _variants = new List<Data>();
        }

        /// <summary>
        /// Returns the same list instance as _variants, not a copy, so callers can add records to
        /// it directly.
        /// </summary>
        public IList<Data> Variants
        {
            get { return _variants; }
        }

        /// <summary>
        /// Only typeof(T) is recorded, as UnitSpecificationType, and T has no constraint. The S1
        /// sensor type and every cable type are fixed values set here rather than parameters. Both
        /// actuator types and the placements default to null, and revolutionControl defaults to
        /// VAV.
        /// </summary>
        public static Data CreateData<T>(
            string unitType,
            string controlUnitType,
            string inletFanRegulatorType,
            string outletFanRegulatorType,
            string pressureSensorType_S9,
            string pressureSensorType_S11,
            string pressureSensorType_S6,
            string thermalSensorType_S2,
            string thermalSensorType_S4,
            string thermalSensorType_S5,
            string thermalSensorType_S10,
            string waterHeaterIcingSensorType_S3,
            string waterHeaterRegulatorType,
            string inletActuatorType = null,
            string exhaustActuatorType = null,
            Helper.RevolutionControl revolutionControl = Helper.RevolutionControl.VAV,
            RegulatorPlacement[] allowedRegulatorPlacements = null)
        {
            // The cable strings and "ControlPanel" are stored as given; CreateMiniReg looks them
            // up or passes them to Helper.CreateCable.
            return new Data
            {
                UnitSpecificationType = typeof(T),
                UnitType = unitType,
                ControlUnitType = controlUnitType,
                InletFanRegulatorType = inletFanRegulatorType,
                OutletFanRegulatorType = outletFanRegulatorType,
                PressureSensorType_S9 = pressureSensorType_S9,
                PressureSensorType_S11 = pressureSensorType_S11,
                PressureSensorType_S6 = pressureSensorType_S6,
                ExternalInletOutputThermalSensorType_S1 = "ControlPanel",
                ThermalSensorType_S4 = thermalSensorType_S4,
                ThermalSensorType_S2 = thermalSensorType_S2,
                ThermalSensorType_S5 = thermalSensorType_S5,
                ThermalSensorType_S10 = thermalSensorType_S10,
                WaterHeaterIcingSensorType_S3 = waterHeaterIcingSensorType_S3,
                WaterHeaterRegulatorType = waterHeaterRegulatorType,

                S13CableType = "JYTY 2x1",
                S2s4s5s10CableType = "JYTY 2x1",
                S3CableType = "JYTY 2x1",
                S9s11CableType = "JYTY 2x1",
                S6s7CableType = "JYTY 2x1",
                ActuatorsCalbeType = "JYTY 4x1",

                InletActuatorType = inletActuatorType,
                ExhaustActuatorType = exhaustActuatorType,
                RevolutionControl = revolutionControl,
                AllowedRegulatorPlacements = allowedRegulatorPlacements,
            };
        }

        /// <summary>
        /// Backed by the static _cache, so every Generator instance sees the same dictionary.
        /// </summary>
        protected override Dictionary<string, Product> ProductCache
        {
            get { return _cache; }
        }

        /// <summary>
        /// Walks the list backward so that RemoveAt(i) never shifts an index still to be visited.
        /// As a result, products are appended in reverse queue order: for Variants [A, B, C], C is
        /// built first, then B, then A, and any null result is left out.
        /// </summary>
        protected override void DoGenerateProducts(List<Product> products)
        {
            for (int i = Variants.Count - 1; i >= 0; --i)
            {
                var variant = Variants[i];
                // The record is removed before the build runs, so it is gone from the queue even
                // if CreateMiniReg returns null or throws.
                Variants.RemoveAt(i);

                // The arguments follow CreateMiniReg's parameter order, which differs from Data's
                // property order: S1 comes before S2, and the water heater regulator comes after
                // the actuators. Since nearly all of them are strings, an argument in the wrong
                // place still compiles.
                var product = CreateMiniReg(variant.UnitType, variant.ControlUnitType,
                    variant.InletFanRegulatorType, variant.OutletFanRegulatorType,
                    variant.PressureSensorType_S9, variant.PressureSensorType_S11, variant.PressureSensorType_S6,
                    variant.ExternalInletOutputThermalSensorType_S1,
                    variant.ThermalSensorType_S2, variant.ThermalSensorType_S4, variant.ThermalSensorType_S5, variant.ThermalSensorType_S10,
                    variant.WaterHeaterIcingSensorType_S3,
                    variant.InletActuatorType, variant.ExhaustActuatorType,
                    variant.WaterHeaterRegulatorType,
                    variant.S13CableType, variant.S2s4s5s10CableType, variant.S3CableType,
                    variant.S9s11CableType, variant.S6s7CableType,
                    variant.ActuatorsCalbeType,
                    variant.RevolutionControl, variant.AllowedRegulatorPlacements);
                // A null result means the variant had no control unit type, or its unit type was
                // already generated.
                if (product != null)
                {
                    products.Add(product);
                }
            }
        }

        /// <summary>
        /// Each component type string is matched against data-source products by the product's
        /// current type. A null or empty string leaves that component unset, except the water
        /// cooler regulator, which is always looked up. Every clone made for this unit goes through
        /// one CloningContext. The unit type is recorded as generated only when the method reaches
        /// its end.
        /// </summary>
        private Product CreateMiniReg(string digiregUnitType, string controlUnitType,
            string inletFanRegulatorType, string outletFanRegulatorType,
            string pressureSensorType_S9, string pressureSensorType_S11, string pressureSensorType_S6,
            string externalInletOutputThermalSensorType_S1,
            string thermalSensorType_S2, string thermalSensorType_S4, string thermalSensorType_S5, string thermalSensorType_S10,
            string waterHeaterIcingSensorType_S3,
            string inletActuatorType, string exhaustActuatorType,
            string waterHeaterRegulatorType,
            string s13CableType, string s2s4s5s10CableType, string s3CableType, string s9s11CableType, string s6s7CableType,
            string actuatorsCalbeType,
            Helper.RevolutionControl revolutionControl,
            RegulatorPlacement[] allowedRegulatorPlacements)
        {
            // With no control unit type, nothing is built and nothing is recorded in
            // _generatedUnitTypes, so the same unit type can still be built later.
            if (string.IsNullOrEmpty(controlUnitType))
            {
                return null;
            }
            // The check is skipped when the unit type is null, so variants with a null unit type
            // are never filtered here. The set is static, so a unit type built by any Generator
            // instance is skipped by all of them.
            if (digiregUnitType != null && _generatedUnitTypes.Contains(digiregUnitType))
            {
                return null;
            }

            // Created once per unit and passed to every CloneWithContext call below. The next unit
            // gets a new context.
            var cloningContext = new CloningContext(false);

            // The template is the data-source product whose Specification is this namespace's
            // Specification type. The "Minireg" string is the second argument to the lookup.
            var miniReg = GetProductFromDataSource(p => p.Specification is Specification, "Minireg")
                .CloneWithContext(cloningContext);
            // Sets the unit type and the placement list on the clone before any components are
            // added. A null placement array is stored as is.
            Helper.SetDigiregUnitType(miniReg, digiregUnitType);
            (miniReg.Specification as Specification).AllowedRegulatorPlacements = allowedRegulatorPlacements;

            // Refers to the same Specification object that the previous line cast and changed.
            var miniRegSpec = miniReg.Specification as Specification;

            // Compares the product's current type with the requested type using string.Equals,
            // which is ordinal and case-sensitive. Most lookups below use the same rule.
            var controlUnitProduct = GetProductFromDataSource(
                p => (string.Equals(p.Type.CurrentOrDefault(), controlUnitType)), controlUnitType);
            miniRegSpec.Data.ControlUnit =
                controlUnitProduct.CloneWithContext(cloningContext);

            // Each actuator is optional. It gets a fixed resource name that marks its role as
            // inlet or exhaust.
            if (!string.IsNullOrEmpty(inletActuatorType))
            {
                Product inletActuatorProduct = GetProductFromDataSource(
                    (p => string.Equals(p.Type.CurrentOrDefault(), inletActuatorType)), inletActuatorType).CloneWithContext(cloningContext);
                inletActuatorProduct.Name = new ResourceValue<string>("InletActuator");
                miniRegSpec.Data.InletActuator = inletActuatorProduct;
            }
            if (!string.IsNullOrEmpty(exhaustActuatorType))
            {
                Product exhaustActuatorProduct = GetProductFromDataSource(
                    (p => string.Equals(p.Type.CurrentOrDefault(), exhaustActuatorType)), exhaustActuatorType).CloneWithContext(cloningContext);
                exhaustActuatorProduct.Name = new ResourceValue<string>("ExhaustActuator");
                miniRegSpec.Data.ExhaustActuator = exhaustActuatorProduct;
            }

            // FanRegulatorFilter accepts only Fan or ECFan specifications with a matching type.
            // revolutionControl is written only when the clone has a Fan.Specification; an ECFan
            // regulator is not changed here.
            if (!string.IsNullOrEmpty(inletFanRegulatorType))
            {
                var inletFanRegulatorProduct = GetProductFromDataSource(
                    (p => FanRegulatorFilter(p, inletFanRegulatorType)), inletFanRegulatorType).CloneWithContext(cloningContext);
                if (inletFanRegulatorProduct != null && (inletFanRegulatorProduct.Specification as Fan.Specification) != null)
                {
                    (inletFanRegulatorProduct.Specification as FanRegulator.Specification).RevolutionControlType = revolutionControl;
                }
                // This is assigned even when the lookup result is null.
                miniRegSpec.Data.InletFanRegulator = inletFanRegulatorProduct;
            }

            // The outlet regulator type fills the ExhaustFanRegulator slot.
            if (!string.IsNullOrEmpty(outletFanRegulatorType))
            {
                var exhaustFanRegulatorProduct = GetProductFromDataSource(
                    (p => FanRegulatorFilter(p, outletFanRegulatorType)), outletFanRegulatorType).CloneWithContext(cloningContext);
                if (exhaustFanRegulatorProduct != null && (exhaustFanRegulatorProduct.Specification as Fan.Specification) != null)
                {
                    (exhaustFanRegulatorProduct.Specification as FanRegulator.Specification).RevolutionControlType = revolutionControl;
                }
                miniRegSpec.Data.ExhaustFanRegulator = exhaustFanRegulatorProduct;
            }

            // This regulator is optional. When present, it is positioned at "ST2" and then cloned
            // again with the same context before it is stored.
            if (!string.IsNullOrEmpty(waterHeaterRegulatorType))
            {
                var waterHeaterRegulatorProduct =
                    GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(),
                    waterHeaterRegulatorType), waterHeaterRegulatorType).CloneWithContext(cloningContext);
                if (waterHeaterRegulatorProduct != null)
                {
                    waterHeaterRegulatorProduct.SetPosition(LorsaRa.Common.Collections.Helper.Invariant("ST2"));
                    miniRegSpec.Data.WaterHeaterRegulator =
                      waterHeaterRegulatorProduct.CloneWithContext(cloningContext);
                }
            }

            // The cooler type is derived from the heater type by the DIGIREG generator. Unlike the
            // heater, this lookup runs without a guard, so the cooler is attached only when the
            // lookup gives back a product.
            string waterCoolerRegulatorType = DIGIREG.Generator.GetWaterCoolerType(waterHeaterRegulatorType);
            var waterCoolerRegulatorProduct =
                GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(),
                waterCoolerRegulatorType), waterCoolerRegulatorType).CloneWithContext(cloningContext);
            if (waterCoolerRegulatorProduct != null)
            {
                waterCoolerRegulatorProduct.SetPosition(LorsaRa.Common.Collections.Helper.Invariant("ST2"));
                miniRegSpec.Data.WaterCoolerRegulator =
                  waterCoolerRegulatorProduct.CloneWithContext(cloningContext);
            }

            // The electric heater and direct evaporator regulators are always fresh products that
            // carry only an empty Specification. They are not taken from the data source.
            miniRegSpec.Data.ElectricHeaterRegulator = new Product
            {
                Specification = new ElectricHeater.Specification(),
            };

            miniRegSpec.Data.DirectEvaporatorRegulator = new Product
            {
                Specification = new DirectEvaporator.Specification(),
            };

            // Pressure sensors follow a fixed pattern: clone the product, set its position code,
            // give it a resource name, and add a cable product to its Content. S11 and S9 share
            // s9s11CableType, and S6 uses s6s7CableType.
            if (!string.IsNullOrEmpty(pressureSensorType_S11))
            {
                var recuperatorIcingSensor =
                    GetProductFromDataSource(p =>
                        string.Equals(p.Type.CurrentOrDefault(), pressureSensorType_S11), pressureSensorType_S11).CloneWithContext(cloningContext);
                recuperatorIcingSensor.SetPosition(LorsaRa.Common.Collections.Helper.Invariant("S11"));
                recuperatorIcingSensor.Name = new ResourceValue<string>("RecuperatorIcingSensor");
                recuperatorIcingSensor.Content.Add(Helper.CreateCable(s9s11CableType));
                miniRegSpec.Data.RecuperatorIcingSensor = recuperatorIcingSensor;
            }

            if (!string.IsNullOrEmpty(pressureSensorType_S9))
            {
                var inletFanPressureSensor =
                    GetProductFromDataSource(p =>
                        string.Equals(p.Type.CurrentOrDefault(), pressureSensorType_S9), pressureSensorType_S9).CloneWithContext(cloningContext);
                inletFanPressureSensor.SetPosition(LorsaRa.Common.Collections.Helper.Invariant("S9"));
                inletFanPressureSensor.Name = new ResourceValue<string>("InletFanPressureSensor");
                inletFanPressureSensor.Content.Add(Helper.CreateCable(s9s11CableType));
                miniRegSpec.Data.InletFanPressureSensor = inletFanPressureSensor;
            }

            if (!string.IsNullOrEmpty(pressureSensorType_S6))
            {
                var inletFilterPressureSensor =
                    GetProductFromDataSource(p =>
                        string.Equals(p.Type.CurrentOrDefault(), pressureSensorType_S6), pressureSensorType_S6).CloneWithContext(cloningContext);
                inletFilterPressureSensor.SetPosition(LorsaRa.Common.Collections.Helper.Invariant("S6"));
                inletFilterPressureSensor.Name = new ResourceValue<string>("InletFilterPressureSensor");
                inletFilterPressureSensor.Content.Add(Helper.CreateCable(s6s7CableType));
                miniRegSpec.Data.InletFilterPressureSensor = inletFilterPressureSensor;
            }
            // CreateData always sets this type to "ControlPanel", so this branch runs for every
            // record built that way.
            if (!string.IsNullOrEmpty(externalInletOutputThermalSensorType_S1))
            {
                var externalInletOutputThermalSensor =
                    GetProductFromDataSource(p => string.Equals(p.Type.CurrentOrDefault(),
                        externalInletOutputThermalSensorType_S1), externalInletOutputThermalSensorType_S1).CloneWithContext(cloningContext);
                // If the current-type match fails, the lookup falls back to the Name of a
                // ResourceValue<string> type. For any other type, the ?. operator yields null, so
                // such products cannot match in the fallback.
                if (externalInletOutputThermalSensor == null)
                {
                    externalInletOutputThermalSensor =
                    GetProductFromDataSource(p => string.Equals((p.Type as ResourceValue<string>)?.Name,
                        externalInletOutputThermalSensorType_S1), externalInletOutputThermalSensorType_S1).CloneWithContext(cloningContext);
                }
                if (externalInletOutputThermalSensor != null)
                {
                    externalInletOutputThermalSensor.SetPosition(LorsaRa.Common.Collections.Helper.Invariant("S1"));
                    externalInletOutputThermalSensor.Name = new ResourceValue<string>("ExternalInletOutputThermalSensor");
                    // The cable type comes from the "MiniRegCable" resource rather than from a
                    // parameter.
                    externalInletOutputThermalSensor.Content.Add(Helper.CreateCable(ResourceValue<string>.GetValue("MiniRegCable")));
                    miniRegSpec.Data.ExternalInletOutputThermalSensor = externalInletOutputThermalSensor;
                }
            }
            // Thermal sensors S2, S4, S5 and S10 all receive a cable of s2s4s5s10CableType. Only
            // the position code, resource name and target slot differ between them.
            if (!string.IsNullOrEmpty(thermalSensorType_S2))
            {
                var inletOutputThermalSensor =
                    GetProductFromDataSource(p =>
                        string.Equals(p.Type.CurrentOrDefault(), thermalSensorType_S2), thermalSensorType_S2).CloneWithContext(cloningContext);
                inletOutputThermalSensor.SetPosition(LorsaRa.Common.Collections.Helper.Invariant("S2"));
                inletOutputThermalSensor.Name = new ResourceValue<string>("InletOutputThermalSensor");
                inletOutputThermalSensor.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
                miniRegSpec.Data.InletOutputThermalSensor = inletOutputThermalSensor;
            }
            if (!string.IsNullOrEmpty(thermalSensorType_S4))
            {
                var exhaustInputThermalSensor =
                    GetProductFromDataSource(p =>
                        string.Equals(p.Type.CurrentOrDefault(), thermalSensorType_S4), thermalSensorType_S4).CloneWithContext(cloningContext);
                exhaustInputThermalSensor.SetPosition(LorsaRa.Common.Collections.Helper.Invariant("S4"));
                exhaustInputThermalSensor.Name = new ResourceValue<string>("ExhaustInputThermalSensor");
                exhaustInputThermalSensor.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
                miniRegSpec.Data.ExhaustInputThermalSensor = exhaustInputThermalSensor;
            }
            if (!string.IsNullOrEmpty(thermalSensorType_S5))
            {
                var exhaustOutputThermalSensor =
                    GetProductFromDataSource(p =>
                        string.Equals(p.Type.CurrentOrDefault(), thermalSensorType_S5), thermalSensorType_S5).CloneWithContext(cloningContext);
                exhaustOutputThermalSensor.SetPosition(LorsaRa.Common.Collections.Helper.Invariant("S5"));
                exhaustOutputThermalSensor.Name = new ResourceValue<string>("ExhaustOutputThermalSensor");
                exhaustOutputThermalSensor.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
                miniRegSpec.Data.ExhaustOutputThermalSensor = exhaustOutputThermalSensor;
            }
            if (!string.IsNullOrEmpty(thermalSensorType_S10))
            {
                var inletInputThermalSensor =
                    GetProductFromDataSource(p =>
                        string.Equals(p.Type.CurrentOrDefault(), thermalSensorType_S10), thermalSensorType_S10).CloneWithContext(cloningContext);
                inletInputThermalSensor.SetPosition(LorsaRa.Common.Collections.Helper.Invariant("S10"));
                inletInputThermalSensor.Name = new ResourceValue<string>("InletInputThermalSensor");
                inletInputThermalSensor.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
                miniRegSpec.Data.InletInputThermalSensor = inletInputThermalSensor;
            }
            // The icing sensor uses its own cable type, s3CableType, and is placed at "S3".
            if (!string.IsNullOrEmpty(waterHeaterIcingSensorType_S3))
            {
                var waterHeaterIcingSensor =
                    GetProductFromDataSource(p => string.Equals(
                        p.Type.CurrentOrDefault(), waterHeaterIcingSensorType_S3), waterHeaterIcingSensorType_S3).CloneWithContext(cloningContext);
                waterHeaterIcingSensor.SetPosition(LorsaRa.Common.Collections.Helper.Invariant("S3"));
                waterHeaterIcingSensor.Name = new ResourceValue<string>("WaterHeaterIcingSensor");
                waterHeaterIcingSensor.Content.Add(Helper.CreateCable(s3CableType));
                miniRegSpec.Data.WaterHeaterIcingSensor = waterHeaterIcingSensor;
            }
            // Runs after every component has been attached, so whatever it derives sees the
            // finished unit.
            miniRegSpec.UpdateTypeAndPriceListKey();
            // Recorded only after a successful build. A null unit type is added as well, because
            // HashSet allows one null, but the check above never consults it.
            _generatedUnitTypes.Add(digiregUnitType);
            return miniReg;
        }

        /// <summary>
        /// True only when the product has a Fan or ECFan specification and its current type equals
        /// regulatorType exactly. Products of other specification types never pass, even when their
        /// type string matches.
        /// </summary>
        private static bool FanRegulatorFilter(Product product, string regulatorType)
        {
            return (product.Specification is Fan.Specification || product.Specification is ECFan.Specification) && string.Equals(product.Type.CurrentOrDefault(), regulatorType);
        }

        /// <summary>
        /// Static and never cleared here, so it keeps growing for as long as the process runs and
        /// applies to every Generator instance.
        /// </summary>
        private static HashSet<string> _generatedUnitTypes = new HashSet<string>();
        /// <summary>
        /// Static storage behind ProductCache; nothing in this class adds to it directly.
        /// </summary>
        private static Dictionary<string, Product> _cache = new Dictionary<string, Product>();

        /// <summary>
        /// A variant record queued in Variants. Its string fields mirror CreateMiniReg's
        /// parameters, and a null or empty value usually means that component is left out.
        /// </summary>
        public class Data
        {
            public Type UnitSpecificationType { get; set; }
            public string UnitType { get; set; }
            public string ControlUnitType { get; set; }
            public string InletFanRegulatorType { get; set; }
            public string OutletFanRegulatorType { get; set; }
            public string PressureSensorType_S9 { get; set; }
            public string PressureSensorType_S11 { get; set; }
            public string PressureSensorType_S6 { get; set; }
            public string ExternalInletOutputThermalSensorType_S1 { get; set; }
            public string ThermalSensorType_S2 { get; set; }
            public string ThermalSensorType_S4 { get; set; }
            public string ThermalSensorType_S5 { get; set; }
            public string ThermalSensorType_S10 { get; set; }
            public string WaterHeaterIcingSensorType_S3 { get; set; }
            public string InletActuatorType { get; set; }
            public string ExhaustActuatorType { get; set; }
            public string WaterHeaterRegulatorType { get; set; }
            public string S13CableType { get; set; }
            public string S2s4s5s10CableType { get; set; }
            public string S3CableType { get; set; }
            public string S9s11CableType { get; set; }
            public string S6s7CableType { get; set; }
            public string ActuatorsCalbeType { get; set; }
            /// <summary>
            /// Applied only to fan regulators whose clone has a Fan.Specification.
            /// </summary>
            public Helper.RevolutionControl RevolutionControl { get; set; }
            /// <summary>
            /// Copied onto the Minireg specification as is, including when it is null.
            /// </summary>
            public RegulatorPlacement[] AllowedRegulatorPlacements { get; set; }
        }
    }
}
