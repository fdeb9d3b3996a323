/*
 * Builds CORRIGO control products from a queue of variant descriptions. Callers fill Variants,
 * usually with entries made by CreateData, and DoGenerateProducts, an override of the base
 * generator, empties that list and hands each entry to CreateCORRIGO. CreateCORRIGO clones a
 * CORRIGO template from the data source. It then looks up each component by its Type string: the
 * control unit, the fan and water heater regulators and every named sensor. It gives each sensor
 * its position code, resource name and cable, and stores the clones in the template's
 * specification. An entry whose Type is empty yields no product, and all instances give the base
 * class one static product cache.
 */
using AlvoNor.Products.G9.CORRIGO.Fan;
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Products;
using LorsaRa.Products.Properties;
using LorsaRa.Common.Collections;

namespace AlvoNor.Products.G9.CORRIGO
{
		public class Generator : ProductGeneratorBase
		{
        /// <summary>
        /// One variant to generate. Its strings name catalog products by their Type value, and it
        /// also holds cable types for each sensor group and the fan revolution control mode. A null
        /// or empty component string makes CreateCORRIGO skip that slot, except Type, which drops
        /// the whole variant.
        /// </summary>
        public class Data
        {
            /// <summary>
            /// Passed to CreateCORRIGO as the digireg unit type, not used for the control unit
            /// lookup.
            /// </summary>
            public string ControlUnitType { get; set; }
            /// <summary>
            /// Used to find the control unit product by Type; null or empty makes CreateCORRIGO
            /// return null, so the variant yields no product.
            /// </summary>
            public string Type { get; set; }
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
            /// Cable type strings handed to Helper.CreateCable; each is shared by every sensor its
            /// name lists, for example S2s4s5s10CableType by S2, S4, S5 and S10. S1 has no entry
            /// here because CreateCORRIGO gives it a fixed cable.
            /// </summary>
            public string S13CableType { get; set; }
            public string S2s4s5s10CableType { get; set; }
            public string S3CableType { get; set; }
            public string S9s11CableType { get; set; }
            public string S6s7CableType { get; set; }
            public string ActuatorsCalbeType { get; set; }

            /// <summary>
            /// Copied onto both fan regulators when their specification is the Fan kind; ECFan
            /// regulators do not receive it.
            /// </summary>
            public Helper.RevolutionControl RevolutionControl { get; set; }
        }



        /// <summary>
        /// Builds a Data with default cables: JYTY 2x1 on every sensor group, JYTY 4x1 for
        /// actuators, and VAV revolution control unless given. The arguments are positional strings
        /// whose order differs from CreateCORRIGO's (S13 comes before S1 here but after it there),
        /// so check each call against this list. Callers can change the public setters afterwards
        /// to use other cables.
        /// </summary>
        public static Data CreateData(string unitType, string type, string inletFanRegulatorType, string outletFanRegulatorType,
            string pressureSensorType_S9, string pressureSensorType_S11,
            string pressureSensorType_S6, string pressureSensorType_S7,
            string externalInletInputThermalSensorType_S13, string externalInletOutputThermalSensorType_S1,
            string thermalSensorType_S2, string thermalSensorType_S4, string thermalSensorType_S5, string thermalSensorType_S10,
            string waterHeaterIcingSensorType_S3,
            string inletActuatorType, string exhaustActuatorType, string waterHeaterRegulatorType,
            Helper.RevolutionControl revolutionControl = Helper.RevolutionControl.VAV)
        {
            return new Data()
            {
                ControlUnitType = unitType,
                Type = type,

                InletFanRegulatorType = inletFanRegulatorType,
                OutletFanRegulatorType = outletFanRegulatorType,

                //PressureSensors
                PressureSensorType_S9 = pressureSensorType_S9,
                PressureSensorType_S11 = pressureSensorType_S11,
                PressureSensorType_S6 = pressureSensorType_S6,
                PressureSensorType_S7 = pressureSensorType_S7,

                ExternalInletInputThermalSensorType_S13 = externalInletInputThermalSensorType_S13,
                ExternalInletOutputThermalSensorType_S1 = externalInletOutputThermalSensorType_S1,
                //ThermalSensors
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
                RevolutionControl = revolutionControl
            };
        }

				public Generator(IDataSource dataSource)
            : base(dataSource)
        {
            // Starts empty; entries are added through Variants and removed again as they are
            // generated.
            _variants = new List<Data>();
        }

        /// <summary>
        /// Static, so every Generator instance hands the same dictionary to the base class through
        /// ProductCache.
        /// </summary>
        private static Dictionary<string, Product> _cache = new Dictionary<string, Product>();
        private IList<Data> _variants;


				protected override Dictionary<string, Product> ProductCache
        {
            get { return _cache; }
        }

				/// <summary>
				/// Returns the live list, not a copy: callers add Data entries here before
				/// generation, and DoGenerateProducts removes them.
				/// </summary>
				public IList<Data> Variants
				{
					get { return _variants; }
				}

				/// <summary>
				/// Turns every queued variant into a product and empties the queue. Walking
				/// backwards lets RemoveAt run without shifting entries still to visit, and
				/// products come out in reverse order: with Variants [A, B, C], i runs 2, 1, 0 and
				/// products gets C, B, A. A variant whose Type is empty is still removed but adds
				/// nothing, so [A, empty, C] gives C, A.
				/// </summary>
				protected override void DoGenerateProducts(List<Product> products)
				{
					for (int i = Variants.Count - 1; i >= 0; i--)
					{
                        Data data = Variants[i];
                        // Removed before CreateCORRIGO runs, so an entry is gone from Variants
                        // even if building it throws.
                        Variants.RemoveAt(i);
                        // ControlUnitType goes in as digiregUnitType and Type as controlUnitType;
                        // S1 is passed before S13 to match the parameter order.
                        var p = CreateCORRIGO(
										data.ControlUnitType, data.Type,
										data.InletFanRegulatorType, data.OutletFanRegulatorType,
										data.PressureSensorType_S9, data.PressureSensorType_S11,
										data.PressureSensorType_S6, data.PressureSensorType_S7,
										data.ExternalInletOutputThermalSensorType_S1, data.ExternalInletInputThermalSensorType_S13,
										data.ThermalSensorType_S2, data.ThermalSensorType_S4, data.ThermalSensorType_S5, data.ThermalSensorType_S10,
										data.WaterHeaterIcingSensorType_S3,
										data.InletActuatorType, data.ExhaustActuatorType, data.WaterHeaterRegulatorType,
                                        data.S13CableType, data.S2s4s5s10CableType, data.S3CableType,
                                        data.S9s11CableType, data.S6s7CableType,
                                        data.ActuatorsCalbeType, data.RevolutionControl);       
                        if (p != null)
                            products.Add(p);
					}
				}

        /// <summary>
        /// Assembles one CORRIGO product. Components found by Type are stored as clones. Each
        /// sensor block runs only when its type string is non-empty, otherwise the template's slot
        /// is left untouched. Virtual so a subclass can change how a variant is assembled.
        /// </summary>
        protected virtual Product CreateCORRIGO(  string digiregUnitType, string controlUnitType,
											string inletFanRegulatorType, string outletFanRegulatorType,
											string pressureSensorType_S9 /*N3 4-20mA*/, string pressureSensorType_S11 /*N4 4-20mA*/,
											string pressureSensorType_S6 /*N9 0-10V*/, string pressureSensorType_S7 /*N10 0-10V*/,
											string externalInletOutputThermalSensorType_S1 /*N12 Pt1000*/, string externalInletInputThermalSensorType_S13 /*N0+1 Pt1000*/,
											string thermalSensorType_S2 /*N11 Pt1000*/, string thermalSensorType_S4 /*N5 Pt1000*/,
											string thermalSensorType_S5 /*N13 Pt1000*/, string thermalSensorType_S10 /*N1nd Pt1000*/, 
											string waterHeaterIcingSensorType_S3 /*N8 -ID 4-20mA*/,
											string inletActuatorType, string exhaustActuatorType, string waterHeaterRegulatorType,
                                            string s13CableType, string s2s4s5s10CableType, string s3CableType,
                                            string s9s11CableType, string s6s7CableType,
                                            string actuatorsCalbeType, Helper.RevolutionControl revolutionControlType)
        {
            // Checked before any lookup, so a variant with no Type does no work and yields null,
            // which DoGenerateProducts skips.
            if (String.IsNullOrEmpty(controlUnitType))
                return null;

            // The template is the data-source product whose specification is this namespace's
            // Specification; every slot below is filled on this clone.
            Product result = GetProductFromDataSource(p => p.Specification is Specification, "CORRIGO").Clone();
            Helper.SetDigiregUnitType(result, digiregUnitType);

            // Data below refers to this specification's component slots; the cast relies on the
            // template having passed the Specification filter above.
            Specification specification = result.Specification as Specification;

            // Matched on both specification kind and Type, so a sensor or regulator sharing the
            // same Type string is not taken as the control unit.
            Product control_unit = GetProductFromDataSource(p => p.Specification is ControlUnit.Specification && 
                String.Equals(p.Type.CurrentOrDefault(), controlUnitType),
                controlUnitType + "UnitType");
            specification.Data.ControlUnit = control_unit.Clone();

            // Fan regulators are found through FanRegulatorFilter, which accepts Fan and ECFan
            // specifications with this Type.
            if (!String.IsNullOrEmpty(inletFanRegulatorType))
            {
                Product inlet_fan_reg = GetProductFromDataSource(p => FanRegulatorFilter(p, inletFanRegulatorType), inletFanRegulatorType)
                        .CloneOrDefault();
                // The null check guards a lookup that may find nothing; only the Fan kind carries
                // RevolutionControlType, so an ECFan regulator is stored without it.
                if (inlet_fan_reg != null && inlet_fan_reg.Specification is AlvoNor.Products.G9.CORRIGO.Fan.Specification)
                {
                    var f = inlet_fan_reg.Specification as AlvoNor.Products.G9.CORRIGO.Fan.Specification;
                    f.RevolutionControlType = revolutionControlType;
                }
                                
                // Assigned even when the lookup gave null, which leaves this slot null.
                specification.Data.InletFanRegulator = inlet_fan_reg;
            }
            if (!String.IsNullOrEmpty(outletFanRegulatorType))
            {
                Product outlet_fan_reg = GetProductFromDataSource(p => FanRegulatorFilter(p, outletFanRegulatorType), outletFanRegulatorType)
                        .CloneOrDefault();
                if (outlet_fan_reg != null && outlet_fan_reg.Specification is AlvoNor.Products.G9.CORRIGO.Fan.Specification)
                {
                    var f = outlet_fan_reg.Specification as AlvoNor.Products.G9.CORRIGO.Fan.Specification;
                    f.RevolutionControlType = revolutionControlType;
                }
                specification.Data.ExhaustFanRegulator = outlet_fan_reg;
            }
            // The water heater regulator is matched on Type alone and stored only when found, with
            // position ST2.
            if (!String.IsNullOrEmpty(waterHeaterRegulatorType))
            {
                Product water_heater_reg = GetProductFromDataSource(p => String.Equals(p.Type.CurrentOrDefault(), waterHeaterRegulatorType), waterHeaterRegulatorType);

                if (water_heater_reg != null)
                {
                    Helper.SetPosition(water_heater_reg, "ST2".Invariant());

                    specification.Data.WaterHeaterRegulator = water_heater_reg.CloneOrDefault();
                }
            }
            // Always set, whatever the variant asks for, to a new product holding an empty
            // ElectricHeater specification.
            specification.Data.ElectricHeaterRegulator = new Product()
            {
                Specification = new AlvoNor.Products.G9.CORRIGO.ElectricHeater.Specification()
            };

            // Each sensor block below follows one pattern: find by Type, clone, set its position
            // code, name it with a resource key and append a cable product to its Content. S9 and
            // S11 share s9s11CableType.
            if (!String.IsNullOrEmpty(pressureSensorType_S9))
            {
                Product inlet_fan_press = GetProductFromDataSource(p => String.Equals(p.Type.CurrentOrDefault(), pressureSensorType_S9), pressureSensorType_S9).Clone();
                Helper.SetPosition(inlet_fan_press, "S9".Invariant());               
                inlet_fan_press.Name = new ResourceValue<string>("InletFanPressureSensor");
                // Add cable
                inlet_fan_press.Content.Add(Helper.CreateCable(s9s11CableType));
                specification.Data.InletFanPressureSensor = inlet_fan_press;
            }

            if (!String.IsNullOrEmpty(pressureSensorType_S11))
            {
                Product icing_press = GetProductFromDataSource(p => String.Equals(p.Type.CurrentOrDefault(), pressureSensorType_S11), pressureSensorType_S11).Clone();
                Helper.SetPosition(icing_press, "S11".Invariant());               
                icing_press.Name = new ResourceValue<string>("RecuperatorIcingSensor");
                icing_press.Content.Add(Helper.CreateCable(s9s11CableType));
                specification.Data.RecuperatorIcingSensor = icing_press;
            }

            // S6 and S7 share s6s7CableType.
            if (!String.IsNullOrEmpty(pressureSensorType_S6))
            {
                Product filter_press = GetProductFromDataSource(p => String.Equals(p.Type.CurrentOrDefault(), pressureSensorType_S6), pressureSensorType_S6).CloneOrDefault();
                Helper.SetPosition(filter_press, "S6".Invariant());               
                filter_press.Name = new ResourceValue<string>("InletFilterPressureSensor");
                filter_press.Content.Add(Helper.CreateCable(s6s7CableType));
                specification.Data.InletFilterPressureSensor = filter_press;
            }

            if (!String.IsNullOrEmpty(pressureSensorType_S7))
            {
                Product filter_press = GetProductFromDataSource(p => String.Equals(p.Type.CurrentOrDefault(), pressureSensorType_S7), pressureSensorType_S7).CloneOrDefault();
                Helper.SetPosition(filter_press, "S7".Invariant());              
                filter_press.Name = new ResourceValue<string>("ExhaustFilterPressureSensor");
                filter_press.Content.Add(Helper.CreateCable(s6s7CableType));
                specification.Data.ExhaustFilterPressureSensor = filter_press;
            }

            // S1's lookup also requires the specification's type full name to contain CORRIGO, so
            // a product of another family with the same Type string is skipped. The
            // null-conditional chain makes a product without a specification fail the match
            // instead of throwing.
            if (!String.IsNullOrEmpty(externalInletOutputThermalSensorType_S1))
            {
                Product outlet_therm_ext = GetProductFromDataSource(p => (String.Equals(p.Type.CurrentOrDefault(), externalInletOutputThermalSensorType_S1) && (p.Specification?.GetType()?.FullName?.Contains("CORRIGO") == true)), externalInletOutputThermalSensorType_S1).Clone();
                Helper.SetPosition(outlet_therm_ext, "S1".Invariant());                
                outlet_therm_ext.Name = new ResourceValue<string>("ExternalInletOutputThermalSensor");
                // S1 gets this fixed cable; no Data field or parameter changes it.
                outlet_therm_ext.Content.Add(Helper.CreateCable("CMFM 2x2x0,5"));
                specification.Data.ExternalInletOutputThermalSensor = outlet_therm_ext;
            }

            if (!String.IsNullOrEmpty(externalInletInputThermalSensorType_S13))
            {
                // S13 gets its cable from S13CableType.
                Product inlet_therm_ex = GetProductFromDataSource(p => String.Equals(p.Type.CurrentOrDefault(), externalInletInputThermalSensorType_S13), externalInletInputThermalSensorType_S13).Clone();
                Helper.SetPosition(inlet_therm_ex, "S13".Invariant());                
                inlet_therm_ex.Name = new ResourceValue<string>("ExternalInletInputThermalSensor");
                inlet_therm_ex.Content.Add(Helper.CreateCable(s13CableType));
                specification.Data.ExternalInletInputThermalSensor = inlet_therm_ex;
            }

            // S2, S4, S5 and S10 all take s2s4s5s10CableType.
            if (!String.IsNullOrEmpty(thermalSensorType_S2))
            {
                Product inlet_therm = GetProductFromDataSource(p => String.Equals(p.Type.CurrentOrDefault(), thermalSensorType_S2), thermalSensorType_S2).Clone();
                Helper.SetPosition(inlet_therm, "S2".Invariant());               
                inlet_therm.Name = new ResourceValue<string>("InletOutputThermalSensor");
                inlet_therm.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
                specification.Data.InletOutputThermalSensor = inlet_therm;
            }

            if (!String.IsNullOrEmpty(thermalSensorType_S4))
            {
                Product exhaust_therm_input = GetProductFromDataSource(p => String.Equals(p.Type.CurrentOrDefault(), thermalSensorType_S4), thermalSensorType_S4).Clone();
                Helper.SetPosition(exhaust_therm_input, "S4".Invariant());                
                exhaust_therm_input.Name = new ResourceValue<string>("ExhaustInputThermalSensor");
                exhaust_therm_input.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
                specification.Data.ExhaustInputThermalSensor = exhaust_therm_input;
            }

            if (!String.IsNullOrEmpty(thermalSensorType_S5))
            {
                Product exhaust_therm_output = GetProductFromDataSource(p => String.Equals(p.Type.CurrentOrDefault(), thermalSensorType_S5), thermalSensorType_S5).Clone();
                Helper.SetPosition(exhaust_therm_output, "S5".Invariant());               
                exhaust_therm_output.Name = new ResourceValue<string>("ExhaustOutputThermalSensor");
                exhaust_therm_output.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
                specification.Data.ExhaustOutputThermalSensor = exhaust_therm_output;
            }

            if (!String.IsNullOrEmpty(thermalSensorType_S10))
            {
                Product inlet_therm = GetProductFromDataSource(p => String.Equals(p.Type.CurrentOrDefault(), thermalSensorType_S10), thermalSensorType_S10).Clone();
                Helper.SetPosition(inlet_therm, "S10".Invariant());               
                inlet_therm.Name = new ResourceValue<string>("InletInputThermalSensor");
                inlet_therm.Content.Add(Helper.CreateCable(s2s4s5s10CableType));
                specification.Data.InletInputThermalSensor = inlet_therm;
            }

            // S3 takes its own s3CableType.
            if (!String.IsNullOrEmpty(waterHeaterIcingSensorType_S3))
            {
                Product water_heater_press = GetProductFromDataSource(p => String.Equals(p.Type.CurrentOrDefault(), waterHeaterIcingSensorType_S3), waterHeaterIcingSensorType_S3).Clone();
                Helper.SetPosition(water_heater_press, "S3".Invariant());               
                water_heater_press.Name = new ResourceValue<string>("WaterHeaterIcingSensor");
                water_heater_press.Content.Add(Helper.CreateCable(s3CableType));
                specification.Data.WaterHeaterIcingSensor = water_heater_press;
            }

            // Runs after every slot is assigned, so it sees the finished set of components.
            specification.UpdateTypeAndPriceListKey();
            return result;
        }

				/// <summary>
				/// Lookup predicate for both fan regulators: the specification must be of the Fan
				/// or ECFan kind and its Type must match exactly, using the ordinal, case-sensitive
				/// String.Equals.
				/// </summary>
				private static bool FanRegulatorFilter(Product product, string regulatorType)
				{
					return (product.Specification is Fan.Specification || product.Specification is ECFan.Specification) &&
								String.Equals(product.Type.CurrentOrDefault(), regulatorType);
				}

		}
}
