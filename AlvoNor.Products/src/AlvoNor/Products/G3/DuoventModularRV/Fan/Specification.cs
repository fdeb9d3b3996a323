/*
 * Fan specification that leaves the product regulator out of its settings properties, accepts a
 * regulator only from three fan specification types, and builds no 3D model.
 */
using AlvoNor.Products;
using LorsaRa.Common.Connections;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using AlvoNor.Products.Properties;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using LorsaRa.Common.Contexts;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Common.Collections;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G3.DuoventModularRV.Fan
{
    public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
    {
        /// <summary>
        /// Returns the base settings properties minus ProductRegulatorProperty.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> SettingsProperties => LorsaRa.Common.Collections.Helper
        .Except(base.SettingsProperties, ProductRegulatorProperty);

        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // Any specification other than these three is rejected, including ones derived from
            // the base fan specification.
            return specification is AlvoNor.Products.G9.DIGIREG.Fan.Specification
            || specification is AlvoNor.Products.G9.MINIREG.Fan.Specification
            || specification is AlvoNor.Products.G9.Universal.Fan.Specification;
        }

        #region 3D Model

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // Returning null means this fan gets no 3D appearance factory.
            return null;
        }

        #endregion

        public class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
