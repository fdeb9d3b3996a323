/*
 * Electric-heater specification for this unit family that adds a localized suffix to the inherited
 * name, limits regulators to three electric-heater regulator specifications and creates no 3D
 * appearance factory. Its activator creates a new instance during deserialization.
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
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.PropertyDefinitions;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Heater.Electric
{
    using Properties;
    using G9.DIGIREG.ElectricHeater;
    using G9.MINIREG.ElectricHeater;
    using G9.Universal.ElectricHeater;

    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification
    {
        /// <summary>
        /// The result is the base name, one space, then the resource text.
        /// </summary>
        public override string Name => $"{base.Name} {Resources.DuoventCompactDVTOP_SpecificationName2018}";

        /// <summary>
        /// Only the DIGIREG, MINIREG and Universal electric-heater specifications pass; any other
        /// type returns false, and so does null.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification) => specification is AlvoNor.Products.G9.DIGIREG.ElectricHeater.Specification
                                                                                   || specification is AlvoNor.Products.G9.MINIREG.ElectricHeater.Specification
                                                                                   || specification is AlvoNor.Products.G9.Universal.ElectricHeater.Specification;

        /// <summary>
        /// Null means no 3D model is built for this heater.
        /// </summary>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
    }
}
