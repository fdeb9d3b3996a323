/*
 * Damper specification that accepts any actuator and builds no 3D appearance factory. The unit's
 * CreateDamper wraps one around its damper data. The unit's InletDamper, ExhaustDamper, AddDampers
 * and RemoveDampers find dampers only by testing for this type.
 */
using System;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.Specifications.Flows;

using PortData = LorsaRa.Products.Specifications.PortData;

namespace AlvoNor.Products.G3.DuoventModularRV.Damper
{
    public class Specification : LorsaRa.Products.HVAC.Components.Damper.Specification
    {
        /// <summary>
        /// Every actuator is accepted.
        /// </summary>
        public override bool IsValidActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification actuator) {
            return true;
        }

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() {
            return null;
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Specification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                // The data argument is not read; a new specification is returned on every call.
                return new Specification();
            }
        }
    }
}
