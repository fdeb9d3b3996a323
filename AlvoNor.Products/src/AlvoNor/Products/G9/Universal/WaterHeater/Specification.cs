/*
 * Water heater regulator built on the water mixing valve specification. ComputeState delegates to
 * a formula characteristic when one is given and otherwise sets full state 1 and returns false.
 * The result is stored per context either way. It accepts any pump and produces no appearances or
 * 3D model.
 */
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.WaterMixingValve;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;

namespace AlvoNor.Products.G9.Universal.WaterHeater
{
    public class Specification : LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification
    {
        public override string Name => null;

        public bool ComputeState(LorsaRa.Physics.Flows.Flow inputFlow, double requestedTemperature, ICharacteristic characteristic, string context, out double state)
        {
            if (characteristic is FormulaCharacteristic)
            {
                // The characteristic solves for the state; the state is stored whether or not it
                // succeeds.
                var result = (characteristic as FormulaCharacteristic).ComputeState(inputFlow, requestedTemperature, out state);
                base.SetState(context, state);
                return result;
            }
            state = 1;
            base.SetState(context, state);
            return false;
        }
        /// <summary>
        /// Accepts every pump specification.
        /// </summary>
        public override bool IsValidPump(LorsaRa.Products.HVAC.Components.Pump.Specification specification) => true;
        protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
        {
            get
            {
                yield break;
            }
        }
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }
        public class Activator : LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
