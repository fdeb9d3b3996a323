/*
 * Water-heater specification for this unit family that appends a localized suffix to the inherited
 * name and creates no 3D appearance factory. Its activator creates a new instance during
 * deserialization.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Flows;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Heater.Water
{
    using Properties;

    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification
    {
        /// <summary>
        /// The result is the base name, one space, then the resource text.
        /// </summary>
        public override string Name => $"{base.Name} {Resources.DuoventCompactDVTOP_SpecificationName2018}";

        /// <summary>
        /// Null means no 3D model for this heater.
        /// </summary>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
    }
}
