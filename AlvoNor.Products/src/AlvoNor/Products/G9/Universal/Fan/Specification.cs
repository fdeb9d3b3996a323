/*
 * Fan regulator whose state is a speed fraction within a fixed range of [0.2, 1] and whose
 * revolution control is always VAV. ComputeState searches for the lowest speed whose pressure
 * gradient still reaches the request at the requested volume flow. It first steps down coarsely,
 * then steps up finely, and stores the result through SetState for the given context.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G9.Universal.Fan
{
    public class Specification : AlvoNor.Products.G9.FanRegulator.Specification
    {
		public Specification()
		{
		}

        public override string Name => null;
      
		/// <summary>
		/// Static, so all instances share the same range object.
		/// </summary>
		private static LorsaRa.Common.Containments.Interval<double> _defaultValidStates = new LorsaRa.Common.Containments.Interval<double>(0.2, true, 1, true);
			
        public override IContainment<double> ValidStates => _defaultValidStates;

        public override Helper.RevolutionControl RevolutionControlType
        {
            // Always reports VAV; the setter drops any assigned value.
            get => Helper.RevolutionControl.VAV;
            set
            {
            }
        }

        public override void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, IVolumeFlowDependantCharacteristic characteristic, string context)
        {
            // Pressure at the top speed of 1; if even that falls short, the fan runs at full
            // speed.
            var p = characteristic.VolumeFlowToPressureGradient(_defaultValidStates.ToValue, requestedVolumeFlow);
            if (p < requestedPressureGradient)
            {
                SetState(context, _defaultValidStates.ToValue);
                return;
            }
            double state = 1;
            if (RevolutionControlType == Helper.RevolutionControl.MultiStateMotor)
            {
                foreach (var curState in ValidStates as EnumerableContainment<double>)
                {
                    state = curState;
                    p = characteristic.VolumeFlowToPressureGradient(curState, requestedVolumeFlow);
                    if (p > requestedPressureGradient)
                    {
                        SetState(context, curState);
                        return;
                    }
                }
            }
            // Coarse search downward in steps of 0.05 while pressure still meets the request,
            // stopping at the 0.2 floor. Example: if 1.0, 0.95 and 0.90 meet the request but 0.85
            // does not, the loop ends at 0.85.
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
            // Fine search upward in steps of 0.01 until pressure reaches the request, capped at 1.
            // Continuing the example, it steps 0.86, 0.87 and so on.
            while (characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow) < requestedPressureGradient)
            {
                state += 0.01;
                if (state > _defaultValidStates.ToValue)
                {
                    state = _defaultValidStates.ToValue;
                    break;
                }
            }
            // Final guard so the stored state never goes below the range floor.
            if (state < _defaultValidStates.FromValue)
            {
                state = _defaultValidStates.FromValue;
            }
            SetState(context, state);
        }
        public class Activator : SpecificationBase.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
