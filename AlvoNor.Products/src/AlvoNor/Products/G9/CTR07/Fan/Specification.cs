/*
 * Specification of the CTR07 fan regulator, which runs its fan at one of three fixed states, 0.3,
 * 0.6 and 1.0, kept in a shared static containment. Its control type is fixed, and ComputeState
 * picks a state by testing these states against the fan characteristic.
 */
using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Fan;
using AlvoNor.Products.G9.FanRegulator;
using AlvoNor.Products.Properties;
using System;
using System.Linq;

namespace AlvoNor.Products.G9.CTR07.Fan
{
    public class Specification : AlvoNor.Products.G9.FanRegulator.Specification
    {
        #region Statics
        
        private static EnumerableContainment<double> _validStates;

        static Specification()
        {
            _validStates = new EnumerableContainment<double>(0.3, 0.6, 1.0);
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
        /// The setter ignores its value, so reading always gives MultiStateMotor; with this value
        /// CTR07 Data leaves such a regulator out of its Components.
        /// </summary>
        public override Helper.RevolutionControl RevolutionControlType
        {
            get
            {
                return Helper.RevolutionControl.MultiStateMotor;
            }
            set
            {
                // revolution control type can not be changed
            }
        }

        /// <summary>
        /// States are tried in enumeration order; the first whose gradient at the requested flow
        /// exceeds the request is set under context, otherwise the last state is set. Example:
        /// request 100 with 80 at 0.3 and 120 at 0.6 gives 0.6; with 80, 90 and 95 it gives 1.0.
        /// </summary>
        public override void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, IVolumeFlowDependantCharacteristic characteristic, String context)
        {
            foreach (var state in _validStates)
            {
                if (characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow) > requestedPressureGradient)
                {
                    SetState(context, state);
                    return;
                }
            }
            SetState(context, _validStates.Last());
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
