/*
 * Water cooler specification variant that keeps the base cooler behaviour, appends the
 * product-line resource text to the base name and supplies no 3D appearance factory.
 */
using System;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Cooler;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.Properties;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Cooler.Water
{
    [Serializable()]
    public class Specification : LorsaRa.Products.HVAC.Components.Cooler.Water.Specification
    {
        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }

        public override string Name
        {
            // Joined with one space, so a base name "Cooler" and resource text "X" give "Cooler
            // X".
            get { return base.Name + " " + Resources.DuoventCompactRVTOP_SpecificationName; }
        }

        /// <summary>
        /// Returns null, so this variant provides no 3D model factory of its own.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }
    }
}
