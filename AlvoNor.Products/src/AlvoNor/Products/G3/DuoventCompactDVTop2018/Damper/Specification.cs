/*
 * Damper specification for this unit family that accepts any actuator and creates no 3D appearance
 * factory. Unlike the sibling specifications, it keeps the inherited name unchanged. Its activator
 * creates a new instance during deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using System;
using static LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.Contexts;
using LorsaRa.Products.Connections;
using LorsaRa.Products.HVAC.Components;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Damper
{
    using LorsaRa.Common.PropertyDefinitions;
    using LorsaRa.Math;
    using LorsaRa.Physics;
    using LorsaRa.Physics.Flows;
    using LorsaRa.Products.Regulators;
    using Properties;

    public class Specification : LorsaRa.Products.HVAC.Components.Damper.Specification
    {
        /// <summary>
        /// The actuator's type is never inspected, so every actuator specification passed in,
        /// whatever its kind, is reported as valid for this damper.
        /// </summary>
        public override bool IsValidActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification actuator) => true;

        /// <summary>
        /// Null here means the damper has no 3D model of its own.
        /// </summary>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;

        public class Activator : LorsaRa.Products.HVAC.Components.Damper.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
    }
}
