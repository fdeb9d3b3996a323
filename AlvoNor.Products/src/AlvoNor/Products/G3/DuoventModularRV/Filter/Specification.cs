/*
 * Filter specification that only replaces the base one with a version that has no 3D model, plus
 * an Activator that creates this type on deserialization.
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
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Modelling.Scene.Materials;

namespace AlvoNor.Products.G3.DuoventModularRV.Filter
{
    public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification
    {
        #region 3D Model

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // Returning null means this filter gets no 3D appearance factory.
            return null;
        }

        #endregion

        public class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
