/*
 * Models the MINIREG regulation as a compound specification whose Data holds the fan, heater,
 * cooler and evaporator regulators, the damper actuators and the control unit. When the regulated
 * product changes, those sub-products are detached from the old unit and bound to the fan, heater
 * and damper components of the new one, but only if it is a unit with heater or a recuperator.
 * RevolutionControlType is not stored here; it is read from and written to the fan regulators' own
 * specifications. The settings list depends on the chosen sensors, the main regulation system and
 * the regulated unit, and choosing a main system also resets the controller options.
 */
using AlvoNor.Products.G9.MINIREG.Fan;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Properties;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Properties;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System;
using System.Linq;
using LorsaRa.Common.Specifications;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using Damper = LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.HVAC.Components.Heater;
using Recuperator = LorsaRa.Products.HVAC.Units.Recuperator;
using UnitWithHeater = LorsaRa.Products.HVAC.Units.UnitWithHeater;
using AlvoNor.Products.G9.FanRegulator;

namespace AlvoNor.Products.G9.MINIREG
{
    /// <summary>
	/// Specifikácia pre reguláciu MINIREG.
	/// </summary>
	public class Specification
		: CompoundSpecification, ISpecification
	{

		/// <summary>
		/// Builds the RevolutionControlType property once, as a sub-property of
		/// Product.SpecificationProperty, so SettingsProperties can yield it without wrapping it
		/// again. Its metadata places it in the settings group and marks the value read-only, while
		/// the property itself stays not read-only.
		/// </summary>
		static Specification()
		{
			IProperty p = Product.SpecificationProperty.SubProperty(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>("RevolutionControlType"));
			RevolutionControlTypeProperty = p;
            Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name.SetValue(p.Metadata, new ResourceValue<string>("RevolutionControlType"));
			Metadata.IsReadOnlyValueAccess[p.Metadata] = false;
			Metadata.IsReadOnlyValue[p.Metadata] = true;
			Metadata.IsReadOnly[p.Metadata] = false;
		}

		/// <summary>
		/// Assigned in the static constructor and already wrapped, unlike the Helper properties,
		/// which SettingsProperties wraps on each enumeration.
		/// </summary>
		public static IProperty RevolutionControlTypeProperty;

		/// <summary>
		/// Creates the specification.
		/// </summary>
		public Specification()
		{
			// New instances offer One as the only available controller count, which is the same
			// list the BUS branch of DoOnPropertyChanged sets.
			SetValueFast(Helper.AvailableControlersProperty, new NumberOfControlers[] { NumberOfControlers.One });
		}

		/// <summary>
		/// Narrows the base Data to the MINIREG Data type; the getter yields null when the base
		/// holds any other type.
		/// </summary>
		public new Data Data
		{
			get { return base.Data as Data; }
			set { base.Data = value; }
		}

		public override string Name
		{
			get
			{
				return Properties.Resources.MINIREG_Name;
			}
		}

		/// <summary>
		/// The getter prefers the inlet fan regulator, falls back to the exhaust one, and throws
		/// InvalidOperationException when neither exists. The setter reads the current value first,
		/// so it throws in that same case. It returns without notifying when the value is
		/// unchanged; otherwise it writes the value to each fan regulator present and then raises
		/// the change event with the new and old values.
		/// </summary>
		public Helper.RevolutionControl RevolutionControlType
		{
			get
			{
				Product p = Data.InletFanRegulator;
				if (p == null)
					p = Data.ExhaustFanRegulator;
				if (p == null)
					throw new InvalidOperationException();
				FanRegulator.Specification s = p.Specification as AlvoNor.Products.G9.FanRegulator.Specification;
				return s.RevolutionControlType;
			}
			set
			{
				Helper.RevolutionControl old = RevolutionControlType;
				if (value == old)
					return;

				Product p = Data.InletFanRegulator;
				if (p != null)
				{
					FanRegulator.Specification s = p.Specification as AlvoNor.Products.G9.FanRegulator.Specification;
					s.RevolutionControlType = value;
				}
				p = Data.ExhaustFanRegulator;
				if (p != null)
				{
					FanRegulator.Specification s = p.Specification as AlvoNor.Products.G9.FanRegulator.Specification;
					s.RevolutionControlType = value;
				}

				OnPropertyChanged("RevolutionControlType", value, old);
			}
		}

		/// <summary>
		/// An immutable pair of a revolution control type and a numeric parameter, both fixed in
		/// the constructor.
		/// </summary>
		public struct State
		{
			readonly Helper.RevolutionControl _revolutionControlType;
			readonly double _parameter;

			public State(Helper.RevolutionControl revolutionControlType, double parameter)
			{
				_parameter = parameter;
				_revolutionControlType = revolutionControlType;
			}

			public Helper.RevolutionControl RevolutionControlType { get { return _revolutionControlType; } }

			public double Parameter { get { return _parameter; } }
		}

		/// <summary>
		/// Because this is an iterator, the sensor and regulated-product checks run each time the
		/// sequence is enumerated, so the list follows the current settings. For example, an Analog
		/// humidity sensor with a Digital air quality sensor adds desired relative humidity, air
		/// quality sensor power and minimal power in auto mode.
		/// </summary>
		public override IEnumerable<IProperty> SettingsProperties
		{
			get
			{
				foreach (IProperty p in base.SettingsProperties)
					yield return Product.SpecificationProperty.SubProperty(p);

				yield return Product.SpecificationProperty.SubProperty(Helper.RegulatorPlacementProperty.Property);

				yield return RevolutionControlTypeProperty;

				yield return Product.SpecificationProperty.SubProperty(Helper.AirQualitySensorProperty.Property);
				yield return Product.SpecificationProperty.SubProperty(Helper.AirHumiditySensorProperty.Property);

				AirHumiditySensor shs = LorsaRa.Common.Collections.Helper.Value<AirHumiditySensor>(this, Helper.AirHumiditySensorProperty);
				if (shs == AirHumiditySensor.Analog)
					yield return Product.SpecificationProperty.SubProperty(Helper.DesiredRelativeHumidityProperty.Property);

				if (shs == AirHumiditySensor.Digital)
					yield return Product.SpecificationProperty.SubProperty(Helper.AirHumiditySensorPowerProperty.Property);

				AirQualitySensor cos = LorsaRa.Common.Collections.Helper.Value<AirQualitySensor>(this, Helper.AirQualitySensorProperty);
				if (cos == AirQualitySensor.Analog)
					yield return Product.SpecificationProperty.SubProperty(Helper.DesiredCO2ConcentrationProperty.Property);

				if (cos == AirQualitySensor.Digital)
					yield return Product.SpecificationProperty.SubProperty(Helper.AirQualitySensorPowerProperty.Property);

				if (cos == AirQualitySensor.Analog || shs == AirHumiditySensor.Analog)
					yield return Product.SpecificationProperty.SubProperty(Helper.MinimalPowerInAutoModeProperty.Property);

				// The hygiene minimum is offered only when a regulated product exists and Helper
				// reports air mixing or circulation for it.
				LorsaRa.Products.Specifications.ISpecification regulated = RegulatedProduct?.Specification;
				if (regulated != null && (Helper.HasAirMixing(regulated) || Helper.HasCirculation(regulated)))
					yield return Product.SpecificationProperty.SubProperty(Helper.HygieneMinimumProperty.Property);

				yield return Product.SpecificationProperty.SubProperty(Helper.NumberOfControlersProperty.Property);

				yield return Product.SpecificationProperty.SubProperty(Helper.RegulationMainSystemProperty.Property);
            }
		}

		/// <summary>
		/// Serialize writes this array, and the Activator restores it, using every
		/// RegulatorPlacement value when the stored array is absent.
		/// </summary>
		public RegulatorPlacement[] AllowedRegulatorPlacements { get; set; }

		/// <summary>
		/// The owner's Type is taken from the control unit's current or default type, but only when
		/// Data and the control unit exist and that type is non-empty. The price list key is then
		/// derived from the type in every case.
		/// </summary>
		public void UpdateTypeAndPriceListKey()
		{
			if (Data != null && Data.ControlUnit != null)
			{
				string type = Data.ControlUnit.Type.CurrentOrDefault();
				if (!string.IsNullOrEmpty(type))
					Owner.Type = type.Invariant();
			}

			Helper.SetPriceListKeyFromType(this);
		}

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddArray(AllowedRegulatorPlacements, "AllowedRegulatorPlacements", false, SerializationType.InnerValue);
        }

        /// <summary>
        /// A change to any of the listed names, including the nested Data path of the thermal
        /// sensor flag, always requires a set; any other name is left to the base rule.
        /// </summary>
        protected override bool IsSetRequired(EventArgs args, string propertyName)
		{
			bool forceSet = false;
			if (propertyName == "RevolutionControlType" ||
				propertyName == "RegulationMainSystem" ||
				propertyName == "AirHumiditySensor" ||
				propertyName == "AirQualitySensor" ||
				propertyName == "RegulatorPlacement" ||
				propertyName == "Data.ExternalInletOutputThermalSensorDisabled")
				forceSet = true;

			return forceSet || base.IsSetRequired(args, propertyName);
		}

		/// <summary>
		/// Runs the base handling first and stops there when there is no Data. When an old unit
		/// existed, the links are cleared from every regulator and from both actuators before
		/// anything is bound to the new unit.
		/// </summary>
		protected override void OnRegulatedProductChanged(Product newValue, Product oldValue)
		{
			base.OnRegulatedProductChanged(newValue, oldValue);

			if (Data == null)
				return;

			if (oldValue != null)
			{
				Helper.UnsetRegulatedProduct(Data.InletFanRegulator);
				Helper.UnsetRegulatedProduct(Data.ExhaustFanRegulator);
				Helper.UnsetRegulatedProduct(Data.ElectricHeaterRegulator);
				Helper.UnsetWaterMixingValve(Data.WaterHeaterRegulator);
				Helper.UnsetWaterMixingValve(Data.WaterCoolerRegulator);
				Helper.UnsetRegulatedProduct(Data.DirectEvaporatorRegulator);

				Helper.UnsetActuatorFromDamper(Data.InletActuator);
				Helper.UnsetActuatorFromDamper(Data.ExhaustActuator);
			}

			if (newValue != null)
			{
				LorsaRa.Products.Specifications.ISpecification s = newValue.Specification;
				if (s is UnitWithHeater.Specification)
				{
					UnitWithHeater.Specification us = s as UnitWithHeater.Specification;

					// A unit with heater binds only its single fan, to the inlet fan regulator;
					// the exhaust fan regulator is left unbound in this branch.
					G9.DIGIREG.Specification.SetFanRegulator(us.Data.Fan, Data.InletFanRegulator);
					G9.DIGIREG.Specification.SetHeaterRegulator(
						newValue,
						us.Data.Heater,
						Data.ElectricHeaterRegulator,
						Data.WaterHeaterRegulator,
						Data.DirectEvaporatorRegulator,
						Data.WaterCoolerRegulator);
				}
				else if (s is Recuperator.Specification)
				{
					Recuperator.Specification rs = s as Recuperator.Specification;
					if (rs.Data != null)
					{
						// Only the first fan found in the inlet path, with input components
						// checked before output ones, receives the inlet fan regulator. The
						// exhaust loop below does the same with the exhaust fan regulator.
						foreach (Product p in rs.Data.AirInletInputComponents.Concat(rs.Data.AirInletOutputComponents))
						{
							if (p.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification)
							{
                                G9.DIGIREG.Specification.SetFanRegulator(p, Data.InletFanRegulator);
								break;
							}
						}

						foreach (Product p in rs.Data.AirExhaustInputComponents.Concat(rs.Data.AirExhaustOutputComponents))
						{
							if (p.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification)
							{
                                G9.DIGIREG.Specification.SetFanRegulator(p, Data.ExhaustFanRegulator);
								break;
							}
						}
						
						// Each inlet component, not only heaters, is passed to SetHeaterRegulator
						// together with all four heater and cooler regulators.
						foreach (Product p in rs.Data.AirInletInputComponents.Concat(rs.Data.AirInletOutputComponents))
							G9.DIGIREG.Specification.SetHeaterRegulator(
								newValue,
								p,
								Data.ElectricHeaterRegulator,
								Data.WaterHeaterRegulator,
								Data.DirectEvaporatorRegulator,
								Data.WaterCoolerRegulator);

						// The inlet actuator goes to the first damper among the inlet input
						// components only, while the exhaust actuator is searched for in
						// AirExhaustComponents.
						Product p1 = rs.Data.AirInletInputComponents.FirstOrDefault(p => p.Specification is Damper.Specification);
						if (p1 != null)
							(p1.Specification as Damper.Specification).Actuator = Data.InletActuator;

						p1 = rs.Data.AirExhaustComponents.FirstOrDefault(p => p.Specification is Damper.Specification);
						if (p1 != null)
							(p1.Specification as Damper.Specification).Actuator = Data.ExhaustActuator;
					}
				}
			}
		}

		/// <summary>
		/// The type and price list key are updated after the base call, and the base result is
		/// returned unchanged.
		/// </summary>
		protected override bool SetToOwner(bool updateAppearances)
		{
			bool r = base.SetToOwner(updateAppearances);
			UpdateTypeAndPriceListKey();
			return r;
		}

		/// <summary>
		/// Only a change of the main regulation system is handled here. ModbusRTU makes the
		/// available list a one-element array holding the enum's default value and sets the count
		/// to None. BUS allows and selects One. Any other value keeps the controller settings. The
		/// external inlet/outlet thermal sensor flag is then set true for ModbusRTU and false for
		/// every other value.
		/// </summary>
		protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
		{
			base.DoOnPropertyChanged(property, newValue, oldValue);

			if (property == Helper.RegulationMainSystemProperty)
			{
				RegulationMainSystem value = LorsaRa.Common.Collections.Helper.Value<RegulationMainSystem>(this, Helper.RegulationMainSystemProperty);
				if (value == RegulationMainSystem.ModbusRTU)
				{
					SetValue(Helper.AvailableControlersProperty, new NumberOfControlers[1]);
					SetValue(Helper.NumberOfControlersProperty, NumberOfControlers.None);
				}
				else if (value == RegulationMainSystem.BUS)
				{
					SetValue(Helper.AvailableControlersProperty, new NumberOfControlers[] { NumberOfControlers.One });
					SetValue(Helper.NumberOfControlersProperty, NumberOfControlers.One);
				}

				if (Data != null)
					Data.ExternalInletOutputThermalSensorDisabled = 
						LorsaRa.Common.Collections.Helper.Value<RegulationMainSystem>(this, Helper.RegulationMainSystemProperty) == RegulationMainSystem.ModbusRTU;
			}
		}


		
		/// <summary>
		/// Creates specifications on deserialization; FillProperties lets the base fill its
		/// properties first and then restores AllowedRegulatorPlacements.
		/// </summary>
		public class Activator : SpecificationBase.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new AlvoNor.Products.G9.MINIREG.Specification();
			}

			public override void FillProperties(IDeserializationData data, object item)
			{
				base.FillProperties(data, item);
				Specification o = item as Specification;

				RegulatorPlacement[] rp = data.GetPropertyValue<RegulatorPlacement[]>("AllowedRegulatorPlacements", null);
				if (rp == null)
					rp = Enum.GetValues(typeof(RegulatorPlacement)).OfType<RegulatorPlacement>().ToArray();
				o.AllowedRegulatorPlacements = rp;
			}
		}
    }
}
