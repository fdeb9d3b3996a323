/*
 * Water cooler regulator with states in [-1, 1] whose ComputeState does no calculation. It always
 * stores state 1 for the context and returns false, so callers treat the cooler as not regulated
 * to the target.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System;
using System.Xml.Serialization;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Modelling;

namespace AlvoNor.Products.G9.Universal.WaterCooler
{
    public class Specification : LorsaRa.Products.Regulators.Specification
    {
        public override string Name => null;

        public override IContainment<double> ValidStates => new DoubleInterval(-1, true, 1, true);
        /// <summary>
        /// The inputs are ignored; the outcome is fixed at full state with a false result.
        /// </summary>
        public bool ComputeState(LorsaRa.Physics.Flows.Flow inputFlow, double requestedTemperature, ICharacteristic characteristic, string context, out double state)
        {
            state = 1;
            SetState(context, state);
            return false;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
