/*
 * Fan regulator whose RevolutionControlType decides its valid states. The default is the interval
 * 0.2 to 1. For MultiStateMotor, the states are the discrete points from the regulated fan's
 * pressure characteristic graph. _validStates is cached and recomputed on first read, on a
 * regulated product change, and on a RevolutionControlType change through DoOnPropertyChanged.
 * ComputeState picks a low state meeting the requested pressure gradient and stores it per context
 * through SetState. RevolutionControlType is serialized and restored by the Activator.
 */
using System;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;

using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G9.CORRIGO.Fan
{
	public class Specification : AlvoNor.Products.G9.FanRegulator.Specification
	{
		/// <summary>
		/// Used as the continuous range and as the search bounds in ComputeState, whatever the
		/// control type.
		/// </summary>
		private static readonly Interval<double> _defaultValidStates = new Interval<double>(0.2, true, 1, true); // Means 20-100%

		private Helper.RevolutionControl _revolutionControlType;
		/// <summary>
		/// Null until first computed. See the ValidStates getter and UpdateValidStates.
		/// </summary>
		private IContainment<double> _validStates;

		public Specification() {}

		public override string Name
		{
			get { return AlvoNor.Products.Properties.Resources.RevolutionRegulator; }
		}

		public override Helper.RevolutionControl RevolutionControlType
		{
			get
			{
				return _revolutionControlType;
			}

			set
			{
				// The property name passed here is the one that DoOnPropertyChanged and
				// IsSetRequired compare against.
				SetValue("RevolutionControlType", value != _revolutionControlType, value, ref _revolutionControlType, false);
			}
		}

		public override IContainment<double> ValidStates
		{
			get
			{
				if (_validStates == null)
					UpdateValidStates();
				return _validStates;
			}
		}

		/// <summary>
		/// For MultiStateMotor, it tries the valid states in order first. Otherwise, or when no
		/// discrete state qualifies, it performs the same coarse-down, fine-up stepping as the EC
		/// fan regulator.
		/// </summary>
		public override void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, IVolumeFlowDependantCharacteristic characteristic, string context)
		{
			// When full speed cannot reach the requested gradient, the state is 1 for every
			// control type.
			var p = characteristic.VolumeFlowToPressureGradient(_defaultValidStates.ToValue, requestedVolumeFlow);
			if (p < requestedPressureGradient)
			{
				SetState(context, _defaultValidStates.ToValue);
			}
			else
			{
				var state = 1d;

				if (RevolutionControlType == AlvoNor.Products.Helper.RevolutionControl.MultiStateMotor)
				{
					// The first state whose gradient strictly exceeds the request wins. Example:
					// states 0.5, 0.75 and 1 giving 80, 120 and 160 against a request of 100
					// select 0.75. A gradient exactly equal to the request does not qualify here.
					foreach (var i in ValidStates as EnumerableContainment<double>)
					{
						state = i;
						p = characteristic.VolumeFlowToPressureGradient(i, requestedVolumeFlow);
						if (p > requestedPressureGradient)
						{
							SetState(context, i);
							return;
						}
					}
				}

				// If no discrete state was chosen, state and p still hold the last item's values.
				// Continuous stepping then goes on from there, so the result may lie off the
				// discrete set.
				while (p >= requestedPressureGradient)
				{
					state -= 0.05;
					if (state < _defaultValidStates.FromValue)
					{
						state = _defaultValidStates.FromValue;
						break;
					}
					p = characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow);
				}

				// Steps up by 0.01 until the request is met, capped at 1.
				while (characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow) < requestedPressureGradient)
				{
					state += 0.01;
					if (state > _defaultValidStates.ToValue)
					{
						state = _defaultValidStates.ToValue;
						break;
					}
				}

				if (state < _defaultValidStates.FromValue)
					state = _defaultValidStates.FromValue;

				SetState(context, state);
			}
		}

		public override void Serialize(ISerializationData data)
		{
			base.Serialize(data);
			data.AddValueType(_revolutionControlType, "RevolutionControlType");
		}

		/// <summary>
		/// Changes to RevolutionControlType always count as requiring a set, in addition to
		/// whatever the base requires.
		/// </summary>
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
			UpdateValidStates();
		}

		/// <summary>
		/// The valid-state cache is refreshed before the change is passed on to the base.
		/// </summary>
		protected override void DoOnPropertyChanged(string propertyName, object newValue, object oldValue)
		{
			if (propertyName == "RevolutionControlType")
			{
				UpdateValidStates();
			}

			base.DoOnPropertyChanged(propertyName, newValue, oldValue);
		}

		/// <summary>
		/// For MultiStateMotor, it follows the regulated product to a fan specification, its data,
		/// its air data and a graph pressure characteristic. Every other type gets the default
		/// interval.
		/// </summary>
		private void UpdateValidStates()
		{
			if (RevolutionControlType == AlvoNor.Products.Helper.RevolutionControl.MultiStateMotor)
			{
				if (RegulatedProduct != null)
				{
					var fanSpecification = RegulatedProduct.Specification as LorsaRa.Products.HVAC.Components.Fan.Specification;
					if (fanSpecification != null)
					{
						var fanData = fanSpecification.Data;
						if (fanData != null)
						{
							var fanAirData = fanData.Air;
							if (fanAirData != null)
							{
								var characteristic = fanAirData.PressureCharacteristic as VolumeFlowDependantGraphCharacteristic;
								if (characteristic != null)
								{
									// Takes the Value of each spline interpolation item, drops the
									// first and uses the rest as discrete states. Example: items
									// valued 0, 0.5 and 1 give states 0.5 and 1.
									_validStates = characteristic.SplineSetInterpolation.Items.Select(i => i.Value).Skip(1).ToArray().ToContainment();
									return;
								}
							}
						}
					}
				}

				// If any link in the chain is missing, the only valid state is 1.
				_validStates = new EnumerableContainment<double>(new double[] {1});
				return;
			}

			_validStates = _defaultValidStates;
		}

		public class Activator : LorsaRa.Products.Regulators.SpecificationBase.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}

			/// <summary>
			/// Assigns through the property setter rather than the field, so the value passes
			/// through SetValue.
			/// </summary>
			public override void FillProperties(IDeserializationData data, object item)
			{
				base.FillProperties(data, item);
				(item as Specification).RevolutionControlType = (Helper.RevolutionControl)data.GetPropertyValue("RevolutionControlType");
			}
		}
	}
}
