/*
 * Fan specification for this unit family that hides the product-regulator setting, limits
 * regulators to three fan regulator specifications and creates no 3D appearance factory. The
 * inherited name is kept unchanged. Its activator creates a new instance during deserialization.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Connections;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.Specifications;
using static LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Fan
{
    using System.Linq;
    using LorsaRa.Common.PropertyDefinitions;
    using LorsaRa.Math;
    using LorsaRa.Physics;
    using LorsaRa.Physics.Flows;
    using LorsaRa.Products.Regulators;
    using Properties;
    using G9.DIGIREG.Fan;
    using G9.MINIREG.Fan;
    using G9.Universal.Fan;

    public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
    {
        /// <summary>
        /// The inherited settings are passed through the collections helper together with
        /// ProductRegulatorProperty, filtering that one property out of the list offered for
        /// editing.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties => LorsaRa.Common.Collections.Helper.Except(base.SettingsProperties, ProductRegulatorProperty);

        /// <summary>
        /// Only the DIGIREG, MINIREG and Universal fan specifications pass; any other type returns
        /// false, and so does null, because an "is" test on null is false.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification) => specification is AlvoNor.Products.G9.DIGIREG.Fan.Specification
                                                                                   || specification is AlvoNor.Products.G9.MINIREG.Fan.Specification
                                                                                   || specification is AlvoNor.Products.G9.Universal.Fan.Specification;

        /// <summary>
        /// Null means this fan has no 3D model.
        /// </summary>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;

        public class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
    }
}
