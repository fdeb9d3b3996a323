/*
 * Fan regulator whose revolution control is fixed to VAV and whose state is a fraction from 0.2 to
 * 1. ComputeState searches the characteristic for a low state that still reaches the requested
 * pressure gradient at the requested volume flow. It stores that state for the given context
 * through SetState.
 */
using System;

using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Physics.Flows.Characteristics.Pressure;

namespace AlvoNor.Products.G9.CORRIGO.ECFan
{
	public class Specification : AlvoNor.Products.G9.FanRegulator.Specification
	{
		/// <summary>
		/// Both ends are inclusive. The 'new' modifier hides the base class field of the same name.
		/// </summary>
		private static new readonly Interval<double> _validStates = new Interval<double>(0.2, true, 1, true); // Means 20-100%

		public Specification() {}

		public override string Name
		{
			get { return AlvoNor.Products.Properties.Resources.ECFanRevolutionRegulator; }
		}

		public override Helper.RevolutionControl RevolutionControlType
		{
			get { return Helper.RevolutionControl.VAV; }
			// The setter discards its value, so the type always reads as VAV.
			set { }
		}

		public override IContainment<double> ValidStates
		{
			get { return _validStates; }
		}

		/// <summary>
		/// Searches coarsely downward, then finely upward. Example: if the gradient at 1 exceeds
		/// the request and first falls short at 0.70, the second loop tries 0.71, 0.72 and so on,
		/// stopping at the first state that meets the request. Repeated adding of 0.05 and 0.01
		/// accumulates floating-point rounding, so states are not exact multiples.
		/// </summary>
		public override void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, IVolumeFlowDependantCharacteristic characteristic, string context)
		{
			var p = characteristic.VolumeFlowToPressureGradient(_validStates.ToValue, requestedVolumeFlow);
			// When even the top state cannot reach the requested gradient, the state is set to the
			// maximum of 1.
			if (p < requestedPressureGradient)
			{
				SetState(context, _validStates.ToValue);
			}
			else
			{
				var state = 1d;
				// Lowers the state by 0.05 while the gradient still meets the request. If it would
				// drop below 0.2, it clamps there and stops.
				while (p >= requestedPressureGradient)
				{
					state -= 0.05;
					if (state < _validStates.FromValue)
					{
						state = _validStates.FromValue;
						break;
					}
					p = characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow);
				}

				// Raises the state by 0.01 until the request is met, capping at 1.
				while (characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow) < requestedPressureGradient)
				{
					state += 0.01;
					if (state > _validStates.ToValue)
					{
						state = _validStates.ToValue;
						break;
					}
				}

				if (state < _validStates.FromValue)
					state = _validStates.FromValue;

				SetState(context, state);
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
