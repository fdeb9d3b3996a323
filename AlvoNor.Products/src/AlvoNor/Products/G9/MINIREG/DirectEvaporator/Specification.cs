/*
 * Regulates a direct evaporator by turning a requested leaving temperature into a state between -1
 * and 1, which it stores for each context with SetState. ComputeState compares the inlet
 * temperature plus the characteristic's temperature gradient with the request and sets the state
 * to the ratio of the needed gradient to the available one. When the characteristic returns no
 * data or cannot reach the request, the state is 1 and the method returns false. Changing the
 * regulated product resets every context to 1.
 */
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.DirectEvaporation;
using System;
using LorsaRa.Common.Containments;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G9.MINIREG.DirectEvaporator
{
    /// <summary>
    /// Implements a direct evaporator regulator
    /// </summary>
    public class Specification : LorsaRa.Products.Regulators.Specification, IDirectEvaporatorRegulator
    {
        /// <summary>
        /// See <see cref="LorsaRa.Common.Specifications.Specification.Name"/> for documentation.
        /// </summary>
        public override string Name
        {
            get { return "MiniReg"; }
        }

        /// <summary>
        /// See <see cref="LorsaRa.Products.Regulators.Specification.ValidStates"/> for documentation.
        /// </summary>
        public override IContainment<double> ValidStates
        {
            // A new interval, closed at both ends, is built on each read; -1 is the value
            // ComputeState assigns to a negative incoming state.
            get { return new DoubleInterval(-1, true, 1, true);  }
        }

        /// <summary>
        /// See <see cref="IDirectEvaporatorRegulator.ComputeState"/> for documentation.
        /// </summary>
        public bool ComputeState(Flow inputFlow, Flow liquidFlow, double requestedTemperature, ICharacteristic characteristic, string context, ref double state)
        {
            // A negative incoming state becomes the fixed value -1, is stored and is reported as
            // not computed, without consulting the characteristic.
            if (state < 0)
            {
                state = -1;
                SetState(context, state);
                return false;
            }

            inputFlow = inputFlow.Clone() as Flow;
            double temperatureIn = LorsaRa.Physics.Flows.Helper.Temperature(inputFlow);
            // Queried with 1 as the first argument; the returned TemperatureGradient is the
            // divisor for the state ratio below.
            ICharacteristicData data = characteristic.VolumeFlowToTemperatureGradient(1, inputFlow, liquidFlow);

            // Check if data available
            if (data == null)
            {
                state = 1;
                SetState(context, state);
                return false;
            }

            // Example: with inlet 20, gradient 10 and requested 35, 30 < 35, so the request is out
            // of reach, the state is 1 and false is returned.
            if (temperatureIn + data.TemperatureGradient < requestedTemperature)
            {
                state = 1;
                SetState(context, state);
                return false;
            }

            // Example: with inlet 20, gradient 10 and requested 25, the needed gradient is 5 and
            // the state is 0.5; requested 15 gives -5 and a state of 0. The clamp keeps the ratio
            // inside ValidStates.
            double temperatureGradient = requestedTemperature - temperatureIn;
            if (temperatureGradient < 0)         // leaving temperature would be lower than inlet temperature
                state = 0;
            else
            {
                state = temperatureGradient / data.TemperatureGradient;
                state = Math.Max(-1, state);
                state = Math.Min(1, state);
            }

            SetState(context, state);
            return true;
        }

        /// <summary>
        /// See <see cref="Specification.AppearanceFactories"/> for documentation.
        /// </summary>
        protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
        {
            get { yield break; }
        }

        /// <summary>
        /// See <see cref="Regulators.Specification.OnRegulatedProductChanged"/> for documentation.
        /// </summary>
        protected override void OnRegulatedProductChanged(Product newValue, Product oldValue)
        {
            base.OnRegulatedProductChanged(newValue, oldValue);

            // Contexts can be null, so the reset to 1 runs only when a context list is present.
            if (this.Contexts!= null)
            {
                foreach (var context in this.Contexts)
                    SetState(context.Id, 1);
            }
        }

        /// <summary>
        /// Specifies an activator for <see cref="Specification">DirectEvaporator.Specification</see> instances
        /// </summary>
        public class Activator : LorsaRa.Products.Regulators.SpecificationBase.Activator
        {
            /// <summary>
            /// See <see cref="LorsaRa.Common.ObjectActivator.CreateObject"/> for documentation.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
