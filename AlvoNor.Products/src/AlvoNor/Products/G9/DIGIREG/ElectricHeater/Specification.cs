using System;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;

namespace AlvoNor.Products.G9.DIGIREG.ElectricHeater
{
	/// <summary>
	/// Declaration of a Specification.
	/// </summary>
	public class Specification : LorsaRa.Products.Regulators.Specification, IElectricHeaterRegulator
	{
		#region Properties

		public override string Name
		{
			// The name is fixed and not localized, unlike the fan regulators.
			get { return "DigiReg"; }
		}

		/// <summary>
		/// A collection of valid states for the regulator.
		/// </summary>
		public override IContainment<double> ValidStates
			=> new DoubleInterval(0, true, 1, true);

		#endregion

		/// <summary>
		/// A formula characteristic computes the state itself. Any other characteristic leaves full
		/// power (1.0) set and reports false.
		/// </summary>
		public bool ComputeState(Flow inputFlow, double requestedTemperature, ICharacteristic characteristic, string context, out double state)
		{
			if (characteristic is FormulaCharacteristic aCharacteristic)
			{
				bool success = aCharacteristic.ComputeState(inputFlow, requestedTemperature, out state);
				SetState(context, state);
				return success;
			}
			else
			{
				state = 1.0;
				SetState(context, state);
				return false;
			}
		}

		protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
		{
			get
			{
				// This regulator contributes no appearances.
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

			// After the regulated product changes, every context is reset to full power.
			if (Contexts is not null)
			{
				foreach (IContext<string> aContext in Contexts)
				{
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
