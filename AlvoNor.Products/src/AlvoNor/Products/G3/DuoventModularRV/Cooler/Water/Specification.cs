/*
 * Extends the water-cooler specification by adding a resource text to the inherited name and
 * returning null for its 3D appearance factory. Its activator creates a plain instance during
 * deserialization.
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

namespace AlvoNor.Products.G3.DuoventModularRV.Cooler.Water
{
    public class Specification : LorsaRa.Products.HVAC.Components.Cooler.Water.Specification
    {
        /// <summary>
        /// Example: a base name "Cooler" gives "Cooler", then one space, then the resource text.
        /// </summary>
        public override string Name => base.Name + " " + Properties.Resources.DuoventModularRV_SpecificationName;

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() {
            // A null factory is returned here instead of a model factory.
            return null;
        }

        /// <summary>
        /// The activator derives from ContextualSpecification.Activator and not from the water
        /// cooler's own activator.
        /// </summary>
        public new class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
