using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using System;
using LorsaRa.Common.Containments;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G9.MINIREG.ElectricHeater
{
    /// <summary>
    /// Implements an electric heater regulator
    /// </summary>
    public class Specification : LorsaRa.Products.Regulators.Specification, IElectricHeaterRegulator
    {
        /// <summary>
        /// Defines a static instance of the revolution control type property
        /// </summary>
        public static IProperty RevolutionControlTypeProperty = null;

        static Specification()
        {
        }

        /// <summary>
        /// See <see cref="LorsaRa.Common.Specifications.Specification.Name"/> for documentation.
        /// </summary>
        public override string Name
        {
            get { return "DigiReg"; }
        }

        /// <summary>
        /// See <see cref="LorsaRa.Common.Specifications.Specification.SettingsProperties"/> for documentation.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                return base.SettingsProperties.Concat(new IProperty[] { Specification.RevolutionControlTypeProperty });
            }
        }

        /// <summary>
        /// See <see cref="LorsaRa.Products.Regulators.Specification.ValidStates"/> for documentation.
        /// </summary>
        public override IContainment<double> ValidStates
        {
            // Any share between 0 and 1 inclusive is accepted; a new interval is returned on each
            // read.
            get { return new DoubleInterval(0, true, 1, true);  }
        }

        /// <summary>
        /// See <see cref="IElectricHeaterRegulator.ComputeState"/> for documentation.
        /// </summary>
        public bool ComputeState(Flow inputFlow, double requestedTemperature, ICharacteristic characteristic, string context, out double state)
        {
            // check if configured characteristic is a formula characteristic
            if (characteristic is FormulaCharacteristic)
            {
                // The formula characteristic computes the share itself; its success flag is passed
                // back unchanged.
                var result = (characteristic as FormulaCharacteristic).ComputeState(inputFlow, requestedTemperature, out state);
                SetState(context, state);
                return result;
            }

            // Other characteristic types cannot be solved, so full capacity is set and failure is
            // reported.
            state = 1;
            SetState(context, state);
            return false;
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

            // Resets every context to full capacity, since earlier states belonged to the previous
            // product.
            if (this.Contexts != null)
            {
                foreach (var context in this.Contexts)
                    SetState(context.Id, 1);
            }
        }

        /// <summary>
        /// Specifies an activator for <see cref="Specification">ElectricHeater.Specification</see> instances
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
