/*
 * Regulator for a direct evaporator that computes a state in [-1, 1] per context. The state is the
 * share of full evaporator output needed to bring the input flow to a requested temperature.
 * ComputeState stores the result through SetState and returns true only when the target is
 * reachable. Whenever the regulated product changes, every context is reset to state 1. The
 * regulator has no appearance.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Physics.Flows.Characteristics;
using AlvoNor.Products.G9.Universal.ElectricHeater;
using LorsaRa.Physics.Flows.Characteristics.DirectEvaporation;

namespace AlvoNor.Products.G9.Universal.DirectEvaporator
{
    public class Specification : LorsaRa.Products.Regulators.Specification, IDirectEvaporatorRegulator
    {
        public override string Name => null;
        /// <summary>
        /// A new interval object is created on each read.
        /// </summary>
        public override IContainment<double> ValidStates => new DoubleInterval(-1, true, 1, true);

        /// <summary>
        /// Returns false with state -1 for "Summer", and false with state 1 when no gradient is
        /// available or full output cannot reach the target. Otherwise it returns true with a
        /// proportional state.
        /// </summary>
        public bool ComputeState(LorsaRa.Physics.Flows.Flow inputFlow, LorsaRa.Physics.Flows.Flow liquidFlow, double requestedTemperature, LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.ICharacteristic characteristic, string context, ref double state)
        {
            if (context == "Summer")
            {
                state = -1;
                SetState(context, state);
                return false;
            }
            var inputTemp = inputFlow.Temperature();
            // The gradient is evaluated at volume flow 1, meaning full output, and later scaled
            // down linearly.
            var result = characteristic.VolumeFlowToTemperatureGradient(1, inputFlow, liquidFlow);
            if (result == null)
            {
                state = 1;
                SetState(context, state);
                return false;
            }
            // Even full output leaves the temperature below the target, so the state saturates at
            // 1.
            if (inputTemp + result.TemperatureGradient < requestedTemperature)
            {
                state = 1;
                SetState(context, state);
                return false;
            }
            var tempDiff = requestedTemperature - inputTemp;
            // Target below the input temperature: the evaporator stays off with state 0.
            if (tempDiff < 0)
                state = 0;
            else
            {
                // Example: input 10, gradient 8, target 14 gives a diff of 4 and a state of 4 / 8
                // = 0.5; the clamp keeps the result within ValidStates.
                state = tempDiff / result.TemperatureGradient;
                state = Math.Max(-1, state);
                state = Math.Min(1, state);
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
		/// Every context gets state 1 after the base handler runs; nothing happens when Contexts is
		/// null.
		/// </summary>
		protected override void OnRegulatedProductChanged(Product newValue, Product oldValue)
		{
			base.OnRegulatedProductChanged(newValue, oldValue);
			if (Contexts != null)
				foreach (var context in Contexts)
					SetState(context.Id, 1);
        }
        public class Activator : SpecificationBase.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
