/*
 * Direct-evaporator specification for this unit family that adds a localized suffix to the
 * inherited name, accepts any regulator and creates no 3D appearance factory. Its activator
 * creates a new instance during deserialization.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.Connections;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.Specifications;
using System;
using static LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.DirectEvaporator
{
    using LorsaRa.Common.PropertyDefinitions;
    using LorsaRa.Physics;
    using LorsaRa.Products.Regulators;

    public class Specification : LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification
    {
        /// <summary>
        /// The result is the base name, one space, then the resource text.
        /// </summary>
        public override string Name => $"{base.Name} {Properties.Resources.DuoventCompactDVTOP_SpecificationName2018}";

        /// <summary>
        /// The specification is never inspected, so every regulator passed in is accepted.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification) => true;

        /// <summary>
        /// Null means no 3D model is built for this evaporator.
        /// </summary>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;

        public class Activator : LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
    }
}
