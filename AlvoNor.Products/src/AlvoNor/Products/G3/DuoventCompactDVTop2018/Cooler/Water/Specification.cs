/*
 * Water-cooler specification for this unit family that appends a localized suffix to the inherited
 * name and creates no 3D appearance factory. Its activator derives from the contextual
 * specification activator rather than from the cooler's own activator, and returns a new instance.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.Connections;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.Specifications;
using System;
using static LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Cooler.Water
{
    using Properties;

    public class Specification : LorsaRa.Products.HVAC.Components.Cooler.Water.Specification
    {
        /// <summary>
        /// The base name comes first, then one space, then the resource text.
        /// </summary>
        public override string Name => $"{base.Name} {Resources.DuoventCompactDVTOP_SpecificationName2018}";

        /// <summary>
        /// Returning null means no 3D model factory is built for this cooler.
        /// </summary>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;

        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
    }
}
