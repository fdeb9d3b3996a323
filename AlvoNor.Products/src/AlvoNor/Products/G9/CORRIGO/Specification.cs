/*
 * Compound regulator specification whose Data bundles a control unit, inlet and exhaust fan
 * regulators, and electric and water heater regulators, and which wires them to the fans and
 * heaters of the regulated unit. On a regulated product change it detaches the regulators from the
 * old unit and attaches them to the new one. A unit with heater gets its fan and heater. A
 * recuperator gets its first inlet-side fan, first exhaust-side fan and first inlet-side heater.
 * RevolutionControlType has no own field: it is read from and written to the fan regulators. After
 * SetToOwner, the owner's type and price-list key are taken from the control unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

using LorsaRa.Products;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G9.CORRIGO
{
	public class Specification : CompoundSpecification, ISpecification
	{
		/// <summary>
		/// Defines the property as a sub-property under Product.SpecificationProperty and hides the
		/// base definition.
		/// </summary>
		public static new readonly IProperty RevolutionControlTypeProperty = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(
			Product.SpecificationProperty,
			LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>("RevolutionControlType", true, false));

		/// <summary>
		/// Runs once per type and sets the property's metadata: settings group, resource name and
		/// read-only flags.
		/// </summary>
		static Specification()
		{
			var rcProperty = RevolutionControlTypeProperty;

			Metadata.Group[rcProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name.SetValue(rcProperty.Metadata, new ResourceValue<string>("RevolutionControlType"));
			Metadata.IsReadOnlyValueAccess[rcProperty.Metadata] = false;
			Metadata.IsReadOnlyValue[rcProperty.Metadata] = true;
			Metadata.IsReadOnly[rcProperty.Metadata] = false;
		}

		public new Data Data
		{
			get { return base.Data as Data; }
			set { base.Data = value; }
		}

		public override string Name
		{
			get { return AlvoNor.Products.Properties.Resources.CORRIGO_Name; }
		}

		public new Helper.RevolutionControl RevolutionControlType
		{
			get
			{
				// Reads the inlet regulator first and falls back to the exhaust one. If neither
				// exists it throws, so reading requires at least one fan regulator.
				var fanRegulatorProduct = Data.InletFanRegulator;
				if (fanRegulatorProduct == null)
					fanRegulatorProduct = Data.ExhaustFanRegulator;
				if (fanRegulatorProduct == null)
					throw new InvalidOperationException();
				return (fanRegulatorProduct.Specification as AlvoNor.Products.G9.FanRegulator.Specification).RevolutionControlType;
			}

			set
			{
				// Reading the old value throws when neither regulator exists, so setting needs one
				// too. Equal values return early without a change notification.
				var oldValue = RevolutionControlType;
				if (value == oldValue) return;

				var fanRegulatorProduct = Data.InletFanRegulator;
				if (fanRegulatorProduct != null)
					(fanRegulatorProduct.Specification as AlvoNor.Products.G9.FanRegulator.Specification).RevolutionControlType = value;
				fanRegulatorProduct = Data.ExhaustFanRegulator;
				if (fanRegulatorProduct != null)
					(fanRegulatorProduct.Specification as AlvoNor.Products.G9.FanRegulator.Specification).RevolutionControlType = value;
				// Raised once for the compound, after every present regulator has been updated.
				OnPropertyChanged("RevolutionControlType", value, oldValue);
			}
		}

		public override IEnumerable<IProperty> SettingsProperties
		{
			// Appends the revolution-control property to the base settings so it is listed with
			// them.
			get { return base.SettingsProperties.Concat(RevolutionControlTypeProperty); }
		}

		public void UpdateTypeAndPriceListKey()
		{
			if (Data != null && Data.ControlUnit != null)
			{
				// A non-empty control unit type becomes the owner's type in its invariant form.
				// Otherwise the owner's type is left as it is. The price-list key is recomputed in
				// both cases.
				var type1 = Data.ControlUnit.Type.CurrentOrDefault();
				if (!string.IsNullOrEmpty(type1))
					Owner.Type = type1.Invariant();
			}
			Helper.SetPriceListKeyFromType(this);
		}

		protected override bool IsSetRequired(EventArgs args, string propertyName)
		{
			var required = false;

			if (propertyName == "RevolutionControlType")
			{
				required = true;
			}

			return required || base.IsSetRequired(args, propertyName);
		}

		protected override void OnRegulatedProductChanged(Product newValue, Product oldValue)
		{
			base.OnRegulatedProductChanged(newValue, oldValue);

			// All four regulators are passed to Helper to be detached before any are attached to
			// the new product.
			if (oldValue != null)
			{
				Helper.UnsetRegulatedProduct(Data.InletFanRegulator);
				Helper.UnsetRegulatedProduct(Data.ExhaustFanRegulator);
				Helper.UnsetRegulatedProduct(Data.ElectricHeaterRegulator);
				Helper.UnsetWaterMixingValve(Data.WaterHeaterRegulator);
			}

			if (newValue != null)
			{
				var specification = newValue.Specification;

				// A unit with heater is checked first. The recuperator branch runs only when it is
				// not one, and any other specification leaves the regulators unattached.
				var unitWithHeater = specification as LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification;
				if (unitWithHeater != null)
				{
					var unitWithHeaterData = unitWithHeater.Data;
					SetFanRegulator(true, true, unitWithHeaterData.Fan);
					SetHeaterRegulator(true, newValue, unitWithHeaterData.Heater);
				}
				else
				{
					var recuperator = specification as LorsaRa.Products.HVAC.Units.Recuperator.Specification;
					if (recuperator != null)
					{
						var recuperatorData = recuperator.Data;
						// The first fan among the inlet input components, then the inlet output
						// components, gets the inlet regulator. The break stops the search after
						// one.
						foreach (var i in recuperatorData.AirInletInputComponents.Concat(recuperatorData.AirInletOutputComponents))
						{
							if (i.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification)
							{
								SetFanRegulator(true, true, i);
								break;
							}
						}
						foreach (var i in recuperatorData.AirExhaustInputComponents.Concat(recuperatorData.AirExhaustOutputComponents))
						{
							if (i.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification)
							{
								SetFanRegulator(true, false, i);
								break;
							}
						}
						// The first component that SetHeaterRegulator accepts ends the search,
						// whether it is an electric or a water heater.
						foreach (var i in recuperatorData.AirInletInputComponents.Concat(recuperatorData.AirInletOutputComponents))
						{
							if (SetHeaterRegulator(true, newValue, i))
								break;
						}
					}
				}
			}
		}

		protected override bool SetToOwner(bool updateAppearances)
		{
			// Updates type and key after the base SetToOwner, the reverse order of the LCD panel
			// specification.
			var result = base.SetToOwner(updateAppearances);
			UpdateTypeAndPriceListKey();
			return result;
		}

		/// <summary>
		/// Passing set as false clears the fan's regulator, but every caller here passes true.
		/// Returns false when the product is null or not a fan.
		/// </summary>
		private bool SetFanRegulator(bool set, bool inlet, Product fan)
		{
			if (fan == null)
				return false;

			var specification = fan.Specification as LorsaRa.Products.HVAC.Components.Fan.Specification;
			if (specification == null)
				return false;

			if (set)
			{
				if (inlet)
					specification.Regulator = Data.InletFanRegulator;
				else
					specification.Regulator = Data.ExhaustFanRegulator;
			}
			else
			{
				specification.Regulator = null;
			}
			return true;
		}

		/// <summary>
		/// Returns true for an electric or water heater even if nothing was assigned, and false for
		/// null or any other kind. The caller's loop relies on that to stop.
		/// </summary>
		private bool SetHeaterRegulator(bool set, Product unit, Product heater)
		{
			if (heater == null)
				return false;

			var electricHeaterSpec = heater.Specification as LorsaRa.Products.HVAC.Components.Heater.Electric.Specification;
			if (electricHeaterSpec != null)
			{
				if (set)
					electricHeaterSpec.Regulator = Data.ElectricHeaterRegulator;
				else
					electricHeaterSpec.Regulator = null;
				return true;
			}

			var waterHeaterSpec = heater.Specification as LorsaRa.Products.HVAC.Components.Heater.Water.Specification;
			if (waterHeaterSpec != null)
			{
				// Walks up the containers from the owner until one has a
				// UniversalCompoundSpecification. The water heater regulator is assigned only
				// inside such a container.
				var ahu = Owner.Container;
				while (ahu != null && !(ahu.Specification is UniversalCompoundSpecification))
				{
					ahu = ahu.Container;
					if (ahu == null) break;
				}
				if (ahu != null && ahu.Specification is UniversalCompoundSpecification)
				{
					if (set)
						waterHeaterSpec.Regulator = Data.WaterHeaterRegulator;
				}
				return true;
			}
			return false;
		}

		public class Activator : SpecificationBase.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}
		}

		/// <summary>
		/// Pairs a revolution control type with a parameter. Both are fixed at construction and
		/// exposed read-only.
		/// </summary>
		public struct State
		{
			public State(Helper.RevolutionControl revolutionControlType, double parameter)
			{
				_parameter = parameter;
				_revolutionControlType = revolutionControlType;
			}

			public Helper.RevolutionControl RevolutionControlType
			{
				get { return _revolutionControlType; }
			}

			public double Parameter
			{
				get { return _parameter; }
			}

			private Helper.RevolutionControl _revolutionControlType;
			private double _parameter;
		}
	}
}
