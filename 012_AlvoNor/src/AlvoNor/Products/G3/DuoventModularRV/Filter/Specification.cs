using AlvoNor.Products;
using LorsaRa.Application.Transactions;
using LorsaRa.Common.Connections;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Math.Kinematics;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Modelling.UML;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Characteristics.Temperature;
using LorsaRa.Physics.Flows.Characteristics.Velocity;
using LorsaRa.Physics.Flows.Exchangers.Heat;
using LorsaRa.Physics.Flows.Methods.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.Specifications.Principles.VectorBased;
using AlvoNor.Products.Properties;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using LorsaRa.Products.Specifications.Sizing;
using LorsaRa.Common.Contexts;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Material;
using LorsaRa.Products.HVAC.Design.Pipe.Material;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Products.Security;

namespace AlvoNor.Products.G3.DuoventModularRV.Filter
{
    /// <summary>
    /// Filter that keeps the base behaviour but supplies no 3D model.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification
    {
        #region 3D Model

        /// <summary>
        /// A null factory means the filter has no 3D appearance of its own.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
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
