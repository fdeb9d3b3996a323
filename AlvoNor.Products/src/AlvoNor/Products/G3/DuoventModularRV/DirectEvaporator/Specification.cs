/*
 * Direct evaporator specification that labels itself with the unit's suffix, accepts any regulator
 * and creates no 3D model. The unit's Cooler getter returns a part of this type only when no water
 * cooler is present. SetHeater inserts the heater directly after the first water cooler or direct
 * evaporator it finds.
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

namespace AlvoNor.Products.G3.DuoventModularRV.DirectEvaporator
{
    public class Specification : LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification
    {
        /// <summary>
        /// A space separates the base name from the resource text, so a base name of "Evaporator"
        /// becomes "Evaporator " followed by that text.
        /// </summary>
        public override string Name => base.Name + " " + Properties.Resources.DuoventModularRV_SpecificationName;

        /// <summary>
        /// Every regulator is accepted.
        /// </summary>
        public override bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification) {
            return true;
        }

        /// <summary>
        /// Null means no 3D model is created for this part.
        /// </summary>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() {
            return null;
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
