/*
 * Electric-heater specification that adds a product-line suffix to the base name, accepts a
 * regulator only from three electric-heater specification types, and builds no 3D model.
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
using AlvoNor.Products.G3.DuoventModularRV.Fan;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using LorsaRa.Common.Contexts;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G3.DuoventModularRV.Heater.Electric
{
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification
    {
        #region Specification
        /// <summary>
        /// The name is the base name, a space, and the resource text.
        /// </summary>
        public override string Name => $"{base.Name} {Resources.DuoventModularRV_SpecificationName}";

        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // Any specification not of these three types is rejected as a regulator.
            return specification is AlvoNor.Products.G9.DIGIREG.ElectricHeater.Specification
            || specification is AlvoNor.Products.G9.MINIREG.ElectricHeater.Specification
            || specification is AlvoNor.Products.G9.Universal.ElectricHeater.Specification;
        }
        #endregion

        #region 3D Model

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // Returning null means this heater gets no 3D appearance factory.
            return null;
        }

        #endregion

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
