/*
 * Water-heater specification that adds a product-line suffix to the base name and builds no 3D
 * model; unlike the electric heater, it keeps the base regulator check.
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
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Modelling.Scene.Materials;

namespace AlvoNor.Products.G3.DuoventModularRV.Heater.Water
{
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification
    {
        #region Specification

        /// <summary>
        /// The name is the base name, a space, and the resource text.
        /// </summary>
        public override string Name => $"{base.Name} {Resources.DuoventModularRV_SpecificationName}";

        #endregion

        #region 3D Model

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        #endregion

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
