/*
 * Regulator specification for the EHR325 remote controller; it supplies only a display name from
 * resources and declares no valid states and no state names.
 */
using LorsaRa.Common;
using AlvoNor.Products.Properties;
using System;
using LorsaRa.Products.Regulators;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Common.Containments;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.EHR325.RemoteControler
{
    public class Specification : LorsaRa.Products.Regulators.Specification
    {
        public override string Name
        {
            get { return Resources.G3_EHR_RemoteControler_Name; }
        }

        /// <summary>
        /// Null rather than an empty range, so no containment is offered for its states.
        /// </summary>
        public override IContainment<double> ValidStates
        {
            get { return null; }
        }

        /// <summary>
        /// Returns null for every state value.
        /// </summary>
        public override INameDescription GetStateName(double state)
        {
            return null;
        }

        public class Activator : LorsaRa.Products.Regulators.SpecificationBase.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
