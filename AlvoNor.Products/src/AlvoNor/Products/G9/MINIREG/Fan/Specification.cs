/*
 * Regulates a fan through a set of discrete states. For each context it stores the first state
 * whose pressure gradient at the requested volume flow exceeds the request, or 1.0 when none does.
 * The state set is cached in a field, filled lazily by the ValidStates getter and rebuilt whenever
 * the regulated product or RevolutionControlType changes. For a multi-state motor the set is read
 * from the points of the fan's pressure graph; otherwise three default steps are used.
 * RevolutionControlType is written on serialization and read back by the activator.
 */
using System;
using System.Linq;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Specifications;
using LorsaRa.Physics.Flows.Characteristics.Pressure;

namespace AlvoNor.Products.G9.MINIREG.Fan
{
    /// <summary>
    /// Specifies a fan revolution control
    /// </summary>
    public class Specification : AlvoNor.Products.G9.FanRegulator.Specification
    {
        private Helper.RevolutionControl _revolutionControlType = default(Helper.RevolutionControl);
        /// <summary>
        /// Null means the state set has not been built yet; the ValidStates getter builds it on
        /// first read.
        /// </summary>
        private IContainment<double> _validStates = null;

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
            get { return Properties.Resources.RevolutionRegulator; }
        }

        /// <summary>
        /// See <see cref="IFanRegulator.RevolutionControlType"/> for documentation.
        /// </summary>
        public override Helper.RevolutionControl RevolutionControlType
        {
            get
            {
                return this._revolutionControlType;
            }
            set
            {
                // The second argument is true only when the new value differs from the current
                // field.
                this.SetValue("RevolutionControlType", !(value == this._revolutionControlType), value, ref this._revolutionControlType, false);
            }
        }

        /// <summary>
        /// See <see cref="IFanRegulator.ValidStates"/> for documentation.
        /// </summary>
        public override IContainment<double> ValidStates
        {
            get
            {
                if (this._validStates == null)
                    this.UpdateValidStates();
                return this._validStates;
            }
        }

        /// <summary>
        /// See <see cref="IFanRegulator.ComputeState"/> for documentation.
        /// </summary>
        public override void ComputeState(double requestedVolumeFlow, double requestedPressureGradient, IVolumeFlowDependantCharacteristic characteristic, string context)
        {
            // States are tried in their stored order, so with the default set 0.33 is tried before
            // 0.66 and 1.0; the first state whose gradient is strictly above the request wins.
            foreach (double state in this.ValidStates as EnumerableContainment<double>)
            {
                double pressureGradient = characteristic.VolumeFlowToPressureGradient(state, requestedVolumeFlow);
                if (pressureGradient > requestedPressureGradient)
                {
                    SetState(context, state);
                    return;
                }
            }

            // Reached when no state exceeds the request, which includes an empty state set; the
            // full state 1.0 is stored.
            SetState(context, 1.0);
        }

        /// <summary>
        /// See <see cref="Specification.Serialize"/> for documentation.
        /// </summary>
        public override void Serialize(LorsaRa.Common.XML.ISerializationData data)
        {
            base.Serialize(data);
            // Pairs with FillProperties in the activator, which reads the same
            // "RevolutionControlType" key back.
            data.AddValueType(this._revolutionControlType, "RevolutionControlType");
        }

        /// <summary>
        /// See <see cref="NotifyPropertyChange.IsSetRequired"/> for documentation.
        /// </summary>
        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            bool updateData = false;

            switch (propertyName)
            {
                // A change of the control type always counts as requiring a set, whatever the base
                // class decides.
                case "RevolutionControlType":
                    updateData = true;
                    break;
            }

            return updateData || base.IsSetRequired(args, propertyName);
        }

        /// <summary>
        /// See <see cref="Regulators.Specification.OnRegulatedProductChanged"/> for documentation.
        /// </summary>
        protected override void OnRegulatedProductChanged(Product newValue, Product oldValue)
        {
            base.OnRegulatedProductChanged(newValue, oldValue);
            // The graph-based state set depends on the regulated product's fan data, so it is
            // rebuilt after the base handling.
            UpdateValidStates();
        }

        /// <summary>
        /// See <see cref="Specification.DoOnPropertyChanged"/> for documentation.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, System.Object newValue = null, System.Object oldValue = null)
        {
            switch (propertyName)
            {
                case "RevolutionControlType":
                    // The state set for the new control type is rebuilt before the base handling
                    // runs.
                    UpdateValidStates();
                    break;
            }

            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
        }

        private void UpdateValidStates()
        {
            // If any step in this chain fails, the default set is used: a missing regulated
            // product, a specification that is not a fan specification, or missing data, air data
            // or graph characteristic.
            if (this.RevolutionControlType == Helper.RevolutionControl.MultiStateMotor && this.RegulatedProduct != null)
            {
                LorsaRa.Products.HVAC.Components.Fan.Specification fanSpecification = this.RegulatedProduct.Specification as LorsaRa.Products.HVAC.Components.Fan.Specification;
                if (fanSpecification != null)
                {
                    LorsaRa.Products.HVAC.Components.Fan.Data fanData = fanSpecification.Data;
                    if (fanData != null)
                    {
                        LorsaRa.Products.HVAC.Components.Fan.AirData airData = fanData.Air;
                        if (airData != null)
                        {
                            VolumeFlowDependantGraphCharacteristic gchar = airData.PressureCharacteristic as VolumeFlowDependantGraphCharacteristic;
                            if (gchar != null)
                            {
                                // first item in graph is dropped
                                this._validStates = (from i in gchar.SplineSetInterpolation.Items select i.Value).Skip(1).ToArray().ToContainment<double>();
                                return;
                            }
                        }
                    }
                }
            }

            this._validStates = _defaultValidStates;
        }

        /// <summary>
        /// Static default set shared by all instances.
        /// </summary>
        private static IContainment<double> _defaultValidStates = new double[] { 0.33, 0.66, 1.0 }.ToContainment<double>();

        /// <summary>
        /// Specifies an activator for <see cref="Specification">Fan.Specification</see> instances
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

            /// <summary>
            /// See <see cref="Data.Activator.FillProperties"/> for documentation.
            /// </summary>
            public override void FillProperties(LorsaRa.Common.XML.IDeserializationData data, object item)
            {
                // After the base class fills its properties, the control type is assigned through
                // the property setter rather than directly to the field.
                base.FillProperties(data, item);

                (item as Specification).RevolutionControlType = (Helper.RevolutionControl)data.GetPropertyValue("RevolutionControlType");
            }
        }
    }
}
