using System;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.DirectEvaporation;
using LorsaRa.Common.Collections;

namespace AlvoNor.Products.G9.DIGIREG.DirectEvaporator
{
	/// <summary>
	/// Declaration of a Specification.
	/// </summary>
	public class Specification : LorsaRa.Products.Regulators.Specification, IDirectEvaporatorRegulator
	{
		#region Properties

		public override string Name
		{
			get { return "DigiReg"; }
		}

		/// <summary>
		/// A collection of valid states for the regulator.
		/// </summary>
		public override IContainment<double> ValidStates
		{
			// The state range spans -1 to 1, unlike the electric heater's 0 to 1.
			get { return new DoubleInterval(-1, true, 1, true); }
		}

		#endregion

		public bool ComputeState(Flow inputFlow, Flow liquidFlow, double requestedTemperature, ICharacteristic characteristic, string context, ref double state)
		{
			// In the "Summer" context the state is forced to -1 and false is returned without
			// evaluating the characteristic.
			if (context == "Summer")
			{
				state = -1.0;
				SetState(context, state);
				return false;
			}

			double temp = inputFlow.Temperature();
			// The gradient is evaluated at full state (1.0) and used as the full-scale reference
			// below.
			ICharacteristicData aData = characteristic.VolumeFlowToTemperatureGradient(1.0, inputFlow, liquidFlow);
			if (aData == null)
			{
				state = 1.0;
				SetState(context, state);
				return false;
			}

			// If full output still stays below the requested temperature, the state is full (1.0)
			// and false is returned.
			if (temp + aData.TemperatureGradient < requestedTemperature)
			{
				state = 1.0;
				SetState(context, state);
				return false;
			}

			double temperature = requestedTemperature - temp;

			// When the request is at or below the inlet temperature, the state is 0.
			if(temperature < 0)
			{
				state = 0.0;
			}
			else
			{
				// The state is linear in the gradient. For example, an inlet of 10, a request of
				// 15 and a full gradient of 20 give 5 / 20 = 0.25, clamped to -1 to 1.
				state = temperature / aData.TemperatureGradient;
				state = Math.Max(-1.0, state);
				state = Math.Min(1.0, state);
			}

			SetState(context, state);
			return true;
		}

		protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
		{
			get
			{
				yield break;
			}
		}

		/// <summary>
		/// Executed when the <see cref="RegulatedProduct" /> was changed.
		/// </summary>
		/// <param name="newValue">The new value.</param>
		/// <param name="oldValue">The old value.</param>
		protected override void OnRegulatedProductChanged(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue)
		{
			base.OnRegulatedProductChanged(newValue, oldValue);

			if (Contexts is not null)
			{
				foreach (IContext<string> aContext in Contexts)
				{
					// After the regulated product changes, every context is reset to full state.
					SetState(aContext.Id, 1.0);
				}
			}
		}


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

			#endregion
		}

		#endregion
	}
}
