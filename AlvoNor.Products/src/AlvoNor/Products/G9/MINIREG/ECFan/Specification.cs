/*
 * Searches for the fan state at which the characteristic's pressure gradient, at the requested
 * volume flow, just reaches the requested gradient, and stores that state for the given context.
 * The search stays within the static range 0.2 to 1.0. A coarse pass steps down from 1.0 in steps
 * of 0.05, then a fine pass steps back up in steps of 0.01. If the top state already falls short,
 * the top state is stored.
 */
using System;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Specifications;
using LorsaRa.Physics.Flows.Characteristics.Pressure;

namespace AlvoNor.Products.G9.MINIREG.ECFan
{
    /// <summary>
    /// Specifies an EC-Fan control
    /// </summary>
    public class Specification : AlvoNor.Products.G9.FanRegulator.Specification
    {
        /// <summary>
        /// 	Initializes a new instance of the <see cref="Specification">Specification</see> class.
        /// </summary>
        public Specification()
            : base()
        {

        }

        /// <summary>
        /// See <see cref="LorsaRa.Products.Specifications.Specification.Name"/> for documentation.
        /// </summary>
        public override string Name
        {
            get { return Properties.Resources.ECFanRevolutionRegulator; }
        }

        /// <summary>
        /// See <see cref="IFanRegulator.RevolutionControlType"/> for documentation.
        /// </summary>
        public override Helper.RevolutionControl RevolutionControlType
        {
            get
            {
                // The control type is fixed to VAV; the setter discards any value assigned to it.
                return Helper.RevolutionControl.VAV;
            }
            set
            {
            }
        }

        /// <summary>
        /// See <see cref="IFanRegulator.ValidStates"/> for documentation.
        /// </summary>
        public override IContainment<double> ValidStates
        {
            get
            {
                return _validStates;
            }
        }

        /// <summary>
        /// See <see cref="IFanRegulator.ComputeState"/> for documentation.
        /// </summary>
        public override void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, IVolumeFlowDependantCharacteristic characteristic, string context)
        {
            double pg = characteristic.VolumeFlowToPressureGradient(_validStates.ToValue, requestedVolumeFlow);
            // If even the top state falls short of the request, the top state is stored and no
            // search runs.
            if (pg < requestedPressureGradient)
            {
                this.SetState(context, _validStates.ToValue);
                return;
            }

            double state = 1.0;
            // Coarse pass: stops at the first 0.05 step whose gradient falls below the request, or
            // clamps to 0.2 without evaluating it there. Example: if 0.75 still meets the request
            // and 0.70 does not, the state ends at 0.70.
            while (pg >= requestedPressureGradient)
            {
                state -= 0.05;
                if (state < _validStates.FromValue)
                {
                    state = _validStates.FromValue;
                    break;
                }

                pg = characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow);
            }

            // Fine pass: climbs in 0.01 steps from the coarse result until the gradient meets the
            // request again. In the example above this ends between 0.71 and 0.75, and it is
            // capped at 1.0.
            while (characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow) < requestedPressureGradient)
            {
                state += 0.01;
                if (state > _validStates.ToValue)
                {
                    state = _validStates.ToValue;
                    break; ;
                }
            }

            if (state < _validStates.FromValue) state = _validStates.FromValue;
            SetState(context, state);
        }

        /// <summary>
        /// Static, so every instance shares the same closed range 0.2 to 1.0.
        /// </summary>
        private static Interval<double> _validStates = new Interval<double>(0.2, true, 1.0, true, false);

        /// <summary>
        /// Specifies an activator for <see cref="Specification">ECFan.Specification</see> instances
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
