using System;
using LorsaRa.Common;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.Containments;

namespace AlvoNor.Products.G3.DOMEO210FL.Regulator
{
    /// <summary>
    /// The Specification of PressureController. Can be used to generate the
    /// part list of the PressureController.
    /// </summary>
    public class Specification : LorsaRa.Products.Regulators.Specification, IFanRegulator
    {
        #region properties

        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// Gets the valid states of the PressureController.
        /// </summary>
        public override IContainment<double> ValidStates
        {
            get { return Data.ValidStates; }
        }
        #endregion

        #region methods
        public void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, LorsaRa.Physics.Flows.Characteristics.Pressure.IVolumeFlowDependantCharacteristic characteristic, string context)
        {
            // Picks the first step, in ascending order, whose characteristic pressure gradient at
            // the requested flow is strictly above the requested one.
            foreach (double validState in this.Data.ValidStates)
            {
                if (characteristic.VolumeFlowToPressureGradient(validState, requestedVolumeFlow) > requestedPressureGradient)
                {
                    this.SetState(context, validState);
                    return;
                }
            }

            // When no step exceeds the request, full speed (1) is used.
            this.SetState(context, 1);
        }

        public override LorsaRa.Common.INameDescription GetStateName(double state)
        {
            // This regulator supplies no state names, so callers receive null for every state.
            return null;
        }

        #endregion

        /// <summary>
        /// Represents the deserailization activator of this <see cref="Specification"/>
        /// </summary>
        new public class Activator : LorsaRa.Products.Regulators.SpecificationBase.Activator
        {
            /// <summary>
            /// Deserializes an object that is deserializing with the <paramref name="data"/> XmlElement 
            /// </summary>
            /// <param name="data">XmlElement with the serialized data</param>
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
