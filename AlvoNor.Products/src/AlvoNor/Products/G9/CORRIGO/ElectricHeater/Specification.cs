/*
 * Electric heater regulator whose state ranges from 0 to 1. ComputeState delegates to a
 * FormulaCharacteristic when the characteristic is one, and otherwise stores full state 1 and
 * reports false. When the regulated product changes, the stored state of every context is reset to
 * 1.
 */
using System;

using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;

using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using LorsaRa.Physics.Flows;

namespace AlvoNor.Products.G9.CORRIGO.ElectricHeater
{
	public class Specification : LorsaRa.Products.Regulators.Specification, IElectricHeaterRegulator
	{
		public override string Name
		{
			get { return "Corrigo"; }
		}

		public override IContainment<double> ValidStates
		{
			// A new interval object is built on each read.
			get { return new DoubleInterval(0, true, 1, true); }
		}

		public bool ComputeState(Flow inputFlow, double requestedTemperature, ICharacteristic characteristic, string context, out double state)
		{
			// The characteristic's result is passed through unchanged. The computed state is
			// stored even when that result is false.
			if (characteristic is FormulaCharacteristic)
			{
				var result = (characteristic as FormulaCharacteristic).ComputeState(inputFlow, requestedTemperature, out state);
				SetState(context, state);
				return result;
			}
			// For any other characteristic type, the heater is set to full state and false tells
			// the caller no state was computed.
			state = 1;
			SetState(context, state);
			return false;
		}

		protected override System.Collections.Generic.IEnumerable<IProductAppearanceFactory> AppearanceFactories
		{
			get
			{
				yield break;
			}
		}

		protected override void OnRegulatedProductChanged(Product newValue, Product oldValue)
		{
			base.OnRegulatedProductChanged(newValue, oldValue);

			// Skips the reset when Contexts is null. Otherwise every context starts again at state
			// 1 for the new product.
			if (Contexts != null)
			{
				foreach (var i in Contexts)
				{
					SetState(i.Id, 1);
				}
			}
		}

		public class Activator : LorsaRa.Products.Regulators.SpecificationBase.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}
		}
	}
}
