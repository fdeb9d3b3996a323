using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G3.RADB.Regulator.Fan
{
    /// <summary>
    /// Represents the specification of a fan regulator
    /// </summary>
    public class Specification : LorsaRa.Products.Regulators.Specification, IFanRegulator
    {
        #region Public Properties

        /// <summary>
        /// Returns the data object associated with this entry
        /// </summary>
        public new Data Data { get => base.Data as Data; set => base.Data = value; }

        public override IContainment<double> ValidStates => Data.ValidStates;

        /// <summary>
        /// Each valid state maps to a label: 1 gives V1, 0.75 gives V2 and 0.50 gives V3. Any other
        /// value returns null, and the comparison is exact floating point equality.
        /// </summary>
        public override INameDescription GetStateName(double state)
        {

            if (state == 1)
            {
                return new NameDescription("V1");
            }

            else if (state == 0.75)
            {
                return new NameDescription("V2");
            }

            else if (state == 0.50)
            {
                return new NameDescription("V3");
            }          
            return null;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Picks the slowest of the valid states (listed in ascending order) whose pressure
        /// exceeds the request, as the other multi-state fan regulators do; if none does, the
        /// fastest state is used.
        /// </summary>
        public void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, IVolumeFlowDependantCharacteristic characteristic, string context)
        {
            foreach (var state in Data.ValidStates)
            {
                if (characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow) > requestedPressureGradient)
                {
                    SetState(context, state);
                    return;
                }
            }
            SetState(context, Data.ValidStates.Last());
        }

        #endregion
    }
}
