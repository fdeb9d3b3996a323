using LorsaRa.Common.Collections;
using LorsaRa.Common.Collections.QueryModel;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Pressures;
using LorsaRa.Physics.States;
using LorsaRa.Products;
using LorsaRa.Products.Connections;
using LorsaRa.Products.Connections.Specify;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Electrical.Specify;
using LorsaRa.Products.Flows.Plc;
using LorsaRa.Products.HVAC.Components.Connections;
using LorsaRa.Products.HVAC.Components.Connections.Helpers;
using LorsaRa.Products.HVAC.Components.Connections.ModelPort;
using LorsaRa.Products.HVAC.Components.Connections.ModelPort.TubularPorts;
using LorsaRa.Products.HVAC.Components.Connections.Ports;
using LorsaRa.Products.HVAC.Components.Connections.Ports.Plc;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.Resources;
using LorsaRa.Products.Resources.Images;
using LorsaRa.Products.Resources.Images.Manufacturers;
using LorsaRa.Products.Resources.Manufacturers;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Connections;
using System;
using static LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Cooler.Water
{
    using Properties;

    /// <summary>
    /// The water cooler for this range. It differs from the base only in its name and in having no
    /// 3D model.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Cooler.Water.Specification
    {
        /// <summary>
        /// The range suffix is appended to the base name, separated by a space.
        /// </summary>
        public override string Name => $"{base.Name} {Resources.DuoventCompactDVTOP_SpecificationName2018}";

        /// <summary>
        /// Returning null means no 3D appearance factory is created.
        /// </summary>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;

        /// <summary>
        /// This activator derives from the generic contextual activator, yet still creates this
        /// range's cooler on deserialization.
        /// </summary>
        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
    }
}
