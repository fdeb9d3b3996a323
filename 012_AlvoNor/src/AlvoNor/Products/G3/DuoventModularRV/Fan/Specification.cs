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
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Material;
using LorsaRa.Products.HVAC.Design.Pipe.Material;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Products.LVP.Controls.Moduls.OperatingTimes.M720;
using LorsaRa.Products.LVP.Processors;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Physics.Flows.Characteristics.Flow;
using LorsaRa.Common.Collections;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Security;

namespace AlvoNor.Products.G3.DuoventModularRV.Fan
{
    /// <summary>
    /// Fan limited to the DIGIREG, MINIREG and Universal fan controllers, with no 3D model.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
    {
        /// <summary>
        /// The product-regulator property is removed from the settings list, so it is not offered
        /// among the fan settings.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> SettingsProperties => LorsaRa.Common.Collections.Helper
        .Except(base.SettingsProperties, ProductRegulatorProperty);

        /// <summary>
        /// Null or any other controller type fails all three tests and is refused.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            return specification is AlvoNor.Products.G9.DIGIREG.Fan.Specification
            || specification is AlvoNor.Products.G9.MINIREG.Fan.Specification
            || specification is AlvoNor.Products.G9.Universal.Fan.Specification;
        }

        #region 3D Model

        /// <summary>
        /// No 3D appearance factory is created for the fan.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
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
