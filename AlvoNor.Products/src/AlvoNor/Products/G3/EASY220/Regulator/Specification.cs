/*
 * EASY220 regulator specification, usable as a fan regulator. It takes its valid states from the
 * EASY220 regulator Data and picks a state for a requested volume flow and pressure gradient. It
 * names no state.
 */
#region Using Directives

using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Regulators;

#endregion

namespace AlvoNor.Products.G3.EASY220.Regulator
{
	public class Specification : LorsaRa.Products.Regulators.Specification, IFanRegulator
	{
		public class Activator : SpecificationBase.Activator
		{
		    public override object CreateObject(IDeserializationData data)
		    {
		        return new Specification();
		    }
		}

		public new Data Data
		{
			get => base.Data as Data;
			set => base.Data = value;
		}

		public override LorsaRa.Common.Containments.IContainment<double> ValidStates => Data.ValidStates;

		/// <summary>
		/// States are tried in the order Data.ValidStates yields them, and the first one whose
		/// pressure gradient at the requested flow is strictly above the request is set. For
		/// example, if 0.1 and 0.2 fall short and 0.3 exceeds the request, 0.3 is set. An exact
		/// match does not qualify. If no state exceeds the request, 1.0 is set.
		/// </summary>
		public void ComputeState(double requestedVolumeFlow, double requestedPressureGradient,
			IVolumeFlowDependantCharacteristic characteristic, string context)
		{
			foreach (var state in Data.ValidStates)
			{
				if (characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow) > requestedPressureGradient)
				{
					SetState(context, state);
					return;
				}
			}

			SetState(context, 1.0);
		}

        /// <summary>
        /// Every state gets a null name.
        /// </summary>
        public override INameDescription GetStateName(double state) => null;
    }
}
