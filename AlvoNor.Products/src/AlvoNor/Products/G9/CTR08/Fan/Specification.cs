/*
 * Specification of the CTR08 fan regulator, a continuous VAV regulator whose valid states form a
 * shared static interval from 0.2 to 1.0. ComputeState finds a state by a coarse downward search
 * in steps of 0.05, then a fine upward search in steps of 0.01, both evaluated through the fan
 * characteristic.
 */
using LorsaRa.Common.Containments;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using System;

namespace AlvoNor.Products.G9.CTR08.Fan
{
    public class Specification : AlvoNor.Products.G9.FanRegulator.Specification
    {
        #region Statics

        private static Interval<double> _validStates;

        static Specification()
        {
            _validStates = new Interval<double>(0.2, true, 1.0, true, false);
        }

        #endregion
        #region ISpecification

        public override String Name
        {
            get
            {
                return AlvoNor.Products.Properties.Resources.RevolutionRegulator;
            }
        }

        #endregion
        #region Methods / Properties

        public override IContainment<double> ValidStates
        {
            get { return _validStates; }
        }

        /// <summary>
        /// The setter ignores its value, so the type is always VAV.
        /// </summary>
        public override Helper.RevolutionControl RevolutionControlType
        {
            get
            {
                return Helper.RevolutionControl.VAV;
            }
            set
            {
                // revolution control type can not be changed
            }
        }

        public override void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, IVolumeFlowDependantCharacteristic characteristic, String context)
        {
            var pressureGradient = characteristic.VolumeFlowToPressureGradient(_validStates.ToValue, requestedVolumeFlow);
            // When even ToValue yields less than the requested gradient, ToValue is set and no
            // search runs.
            if (pressureGradient < requestedPressureGradient)
            {
                SetState(context, _validStates.ToValue);
                return;
            }

            // coarse search downwards
            double state = 1.0;
            // Steps down from 1.0 until the gradient drops below the request. If a step goes under
            // FromValue, the state is clamped to FromValue and the loop ends without evaluating
            // it.
            while (pressureGradient >= requestedPressureGradient)
            {
                state -= 0.05;
                if (state < _validStates.FromValue)
                {
                    state = _validStates.FromValue;
                    break;
                }
                pressureGradient = characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow);
            }

            // fine search upwards
            while (characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow) < requestedPressureGradient)
            {
                // Climbs from where the coarse search stopped until the gradient reaches the
                // request, capped at ToValue. Example: request 100, with 95 at 0.70, ends the
                // coarse search at 0.70; 97 at 0.71, 99 at 0.72 and 101 at 0.73 then give about
                // 0.73, since steps accumulate in floating point.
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

        #endregion
        #region Handling

        public new class Activator : LorsaRa.Products.Regulators.SpecificationBase.Activator
        {
            public override object CreateObject( LorsaRa.Common.XML.IDeserializationData data )
            {
                return new Specification();
            }
        }

        #endregion
    }
}
