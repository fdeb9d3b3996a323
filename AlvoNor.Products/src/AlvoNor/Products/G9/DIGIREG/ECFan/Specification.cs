/*
 * Regulates a fan's speed state so that it meets a requested pressure gradient at a requested
 * volume flow, storing the result per context through SetState. The valid states depend on
 * RevolutionControlType: a multi-state motor uses discrete steps taken from the regulated fan's
 * pressure graph, and any other type uses the continuous range 0.2 to 1. That set is cached in
 * _validStates, filled on first read and rebuilt when the regulated product or
 * RevolutionControlType changes. RevolutionControlType is saved by Serialize and restored by the
 * nested Activator, which defaults to VAV.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using LorsaRa.Common;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products;
using AlvoNor.Products.Properties;
using LorsaRa.Common.Events;
using Electrical = LorsaRa.Products.Electrical;
using FanRegulator = AlvoNor.Products.G9.FanRegulator;

namespace AlvoNor.Products.G9.DIGIREG.ECFan
{
	/// <summary>
	/// Declaration of a Specification.
	/// </summary>
	public class Specification : FanRegulator.Specification
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public Specification()
		{
		}

		#endregion

		#region Properties

		/// <inheritdoc />
		public override string Name
		{
			get { return AlvoNor.Products.Properties.Resources.RevolutionRegulator; }
		}

		#region RevolutionControlType

		private Helper.RevolutionControl _revolutionControlType;

		/// <inheritdoc />
		public override Helper.RevolutionControl RevolutionControlType
		{
			get { return _revolutionControlType; }
			set
			{
				SetValue(nameof(RevolutionControlType),
						 value != _revolutionControlType,
						 value,
						 ref _revolutionControlType,
						 false);
			}
		}
		#endregion
		#region ValidStates

		/// <summary>
		/// A collection of valid states for the regulator.
		/// </summary>
		public override IContainment<double> ValidStates
		{
			get
			{
				// Null only until the first rebuild; after that the cached set is returned as it
				// is.
				if (_validStates is null)
				{
					UpdateValidStates();
				}
				return _validStates;
			}
		}

		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// Compute the state according requested properties and characteristics.
		/// </summary>
		/// <param name="requestedVolumeFlow">Requested volume flow.</param>
		/// <param name="requestedPressureGradient">Requested pressure gradient.</param>
		/// <param name="characteristic">Characteristic to be used for computing state.</param>
		/// <param name="context">Context for which to update the state.</param>
		public override void ComputeState(double requestedVolumeFlow,
		                         double requestedPressureGradient,
		                         LorsaRa.Physics.Flows.Characteristics.Pressure.IVolumeFlowDependantCharacteristic characteristic,
		                         string context)
		{
			// Probes the characteristic at state 1, the top of the default range, to learn whether
			// full speed can reach the request at all.
			double pressure = characteristic.VolumeFlowToPressureGradient(_defaultValidStates.ToValue, requestedVolumeFlow);

			// Even full speed falls short here, so the state is set to 1 and no search is run.
			if (pressure < requestedPressureGradient)
			{
				SetState(context, _defaultValidStates.ToValue);
				return;
			}
			double state = 1.0;
			// Discrete steps are tried in the order ValidStates yields them, and the first whose
			// pressure exceeds the request is taken as is. If none does, state and pressure keep
			// the last step tried, and the searches below go on from there.
			if (RevolutionControlType == Helper.RevolutionControl.MultiStateMotor)
			{
				foreach (double aValidState in ValidStates as LorsaRa.Common.Containments.EnumerableContainment<double>)
				{
					state = aValidState;
					pressure = characteristic.VolumeFlowToPressureGradient(aValidState, requestedVolumeFlow);

					if (pressure > requestedPressureGradient)
					{
						SetState(context, aValidState);
						return;
					}
				}
			}

			// Coarse search downward in steps of 0.05 until the pressure drops below the request,
			// stopping at the 0.2 floor. For example, with a characteristic giving 300 × state Pa
			// and a request of 200 Pa, this stops near 0.65 (195 Pa).
			while (pressure >= requestedPressureGradient)
			{
				state -= 0.05;
				if (state < _defaultValidStates.FromValue)
				{
					state = _defaultValidStates.FromValue;
					break;
				}
				pressure = characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow);
			}

			// Fine search back upward in steps of 0.01, capped at 1. Continuing the example, 0.66
			// gives 198 Pa and 0.67 gives 201 Pa, so the state ends near 0.67.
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
			{
				state = _defaultValidStates.FromValue;
			}

			SetState(context, state);
		}

		#endregion

		/// <inheritdoc />
		public override void Serialize(ISerializationData data)
		{
			base.Serialize(data);

			data.AddValueType(_revolutionControlType, nameof(RevolutionControlType));
		}

		#region Protected methods

		protected override bool IsSetRequired(EventArgs args, string propertyName)
		{
			bool result = false;

			// A set is always required for RevolutionControlType; every other property is left to
			// the base class.
			if (propertyName == nameof(RevolutionControlType))
			{
				result = true;
			}

			return result || base.IsSetRequired(args, propertyName);
		}

		/// <summary>
		/// Executed when the <see cref="RegulatedProduct" /> was changed.
		/// </summary>
		/// <param name="newValue">The new value.</param>
		/// <param name="oldValue">The old value.</param>
		protected override void OnRegulatedProductChanged(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue)
		{
			base.OnRegulatedProductChanged(newValue, oldValue);
			// A different fan can carry a different pressure graph, so the discrete steps are
			// rebuilt.
			UpdateValidStates();
		}

		protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
		{
			// The cache is refreshed before the base handling runs, so it already matches the new
			// control type when the base is called.
			if (propertyName == nameof(RevolutionControlType))
			{
				UpdateValidStates();
			}

			base.DoOnPropertyChanged(propertyName, newValue, oldValue);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Refreshes <see cref="ValidStates"/> property.
		/// </summary>
		private void UpdateValidStates()
		{
			if (RevolutionControlType == Helper.RevolutionControl.MultiStateMotor)
			{
				if (RegulatedProduct != null)
				{
					if (RegulatedProduct.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification aFanSpec)
					{
						if (aFanSpec.Data is LorsaRa.Products.HVAC.Components.Fan.Data aFanData)
						{
							if (aFanData.Air is LorsaRa.Products.HVAC.Components.Fan.AirData aFanAirData)
							{
								if (aFanAirData.PressureCharacteristic is LorsaRa.Physics.Flows.Characteristics.Pressure.VolumeFlowDependantGraphCharacteristic aFanGraphCharact)
								{
									// The discrete steps are the values of the fan pressure
									// graph's spline items, with the first item skipped.
									_validStates = LorsaRa.Common.Containments.Helper.ToContainment(aFanGraphCharact.SplineSetInterpolation.Items.Select(i => i.Value).Skip(1).ToArray());
									return;
								}
							}
						}
					}
				}
				// Used when no regulated fan with a graph pressure characteristic is found: a
				// single state of 1.
				_validStates = new LorsaRa.Common.Containments.EnumerableContainment<double>(new[] { 1.0 });
				return;
			}
			_validStates = _defaultValidStates;
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Class that handles saving and loading of the data.
		/// </summary>
		public new class Activator : LorsaRa.Products.Regulators.SpecificationBase.Activator
		{
			#region Methods

			/// <summary>
			/// Creates an object with the provided name.
			/// </summary>
			/// <param name="data">Provide additional data, if necessary.</param>
			/// <returns>The created object.</returns>
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}

			/// <summary>
			/// Fills properties for an item object.
			/// </summary>
			/// <param name="data">Provide additional data, if necessary.</param>
			/// <param name="item">The item to fill the data in.</param>
			public override void FillProperties(IDeserializationData data, object item)
			{
				base.FillProperties(data, item);
				Specification aThisSpec = item as Specification;
				object valueObject = data.GetPropertyValue("RevolutionControlType");
				// A missing or non-enum stored value falls back to VAV, so the control type is
				// always set after loading.
				if (valueObject is Helper.RevolutionControl aValue)
				{
					aThisSpec.RevolutionControlType = aValue;
				}
				else
				{
					aThisSpec.RevolutionControlType = Helper.RevolutionControl.VAV;
				}
			}

			#endregion
		}
		#endregion

		private IContainment<double> _validStates;
		/// <summary>
		/// Continuous range from 0.2 to 1. ComputeState also uses it for the full-speed probe and
		/// for its floor and ceiling.
		/// </summary>
		private static readonly Interval<double> _defaultValidStates = new(0.2, true, 1, true, false);
	}
}
