/*
 * Electric heater regulator with states in [0, 1] per context. ComputeState delegates to a formula
 * characteristic when one is given and stores the result through SetState. With any other
 * characteristic it falls back to full power and returns false. Changing the regulated product
 * resets every context to state 1.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace AlvoNor.Products.G9.Universal.ElectricHeater
{
    public class Specification : LorsaRa.Products.Regulators.Specification, IElectricHeaterRegulator
    {
        public override string Name => null;
        /// <summary>
        /// A fresh interval is returned on each access.
        /// </summary>
        public override IContainment<double> ValidStates => new DoubleInterval(0, true, 1, true);

        public bool ComputeState(LorsaRa.Physics.Flows.Flow inputFlow, double requestedTemperature, ICharacteristic characteristic, string context, out double state)
        {
            if (characteristic is FormulaCharacteristic)
            {
                // The formula characteristic fills state and reports success; the state is stored
                // whatever the outcome.
                var result = (characteristic as FormulaCharacteristic).ComputeState(inputFlow, requestedTemperature, out state);
                base.SetState(context, state);
                return result;
            }
            // Non-formula characteristics cannot be solved here, so the heater is set to full
            // power and false signals no regulated solution.
            state = 1;
            base.SetState(context, state);
            return false;
        }

        protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
        {
            get
            {
                yield break;
            }
        }
        protected override void OnRegulatedProductChanged(Product newValue, Product oldValue)
        {
            base.OnRegulatedProductChanged(newValue, oldValue);
            // Skipped when Contexts is null; otherwise every context starts again at full state.
            if (Contexts != null)
                foreach (var context in Contexts)
                    SetState(context.Id, 1);
        }
        public class Activator : SpecificationBase.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
