using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G3.IDEO450.Regulator
{
    /// <summary>
    /// Represents a fan regulator specification for IDEO 450 unit.
    /// </summary>
    public class Specification
        : LorsaRa.Products.Regulators.Specification, IFanRegulator
    {
        #region Properties and feilds

        /// <summary>
        /// Gets or sets the associated <see cref="Data">data</see> used to calculate the main regulator.
        /// </summary>
        public new Data Data
        {
            get
            {
                return base.Data as Data;
            }
            set
            {
                base.Data = value;
            }
        }

        /// <summary>
        /// Gets the valid regulator states presented with a containment.
        /// </summary>
        public override IContainment<double> ValidStates => Data.ValidStates;

        #endregion
        #region Methods

        /// <summary>
        /// Computes the state that corresponds to the specified requested volume
        /// flow and requested pressure gradient.
        /// </summary>
        /// <param name="requestedVolumeFlow">The requested volume flow [m3/s].</param>
        /// <param name="requestedPressureGradient">The requested pressure gradient is in pascals.</param>
        /// <param name="characteristic"> The matched fan characteristic. </param>
        /// <param name="context">The context in which to compute the state (for example:"MAINREGULATOR"
        /// or "PREHEATERREGULATOR")</param>
        public void ComputeState(double requestedVolumeFlow,
            double requestedPressureGradient,
            IVolumeFlowDependantCharacteristic characteristic,
            string context)
        {
            // Chooses the lowest step whose pressure at the requested flow exceeds the request;
            // equality is not enough.
            foreach(var state in Data.ValidStates)
            {
                var pressureGradient = 
                    characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow);
                if(pressureGradient > requestedPressureGradient)
                {
                    SetState(context, state);
                    return;
                }
            }
            // Falls back to full speed when no step is strictly above the request, even if full
            // speed is also short.
            SetState(context, 1);
        }



        public override INameDescription GetStateName(double state)
        {
            // Exact comparison works because states come from the same literals in Data; any other
            // value returns null.
            if (state == 0.1)
                return new NameDescription("4V", null);
            else if (state == 0.4)
                return new NameDescription("6V", null);
            else if (state == 0.8)
                return new NameDescription("8V", null);
            else if (state == 1.0)
                return new NameDescription("10V", null);

            return null;
        }
        #endregion
        #region Activator
        /// <summary>
        /// Represents an activator of <see cref="Specification"/>.
        /// </summary>
        public new class Activator : SpecificationBase.Activator
        {
            #region Overriden methods
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
            #endregion
        }
        #endregion
    }
}
