/*
 * Damper specification variant restored through its own Activator; it accepts any actuator and
 * supplies no 3D appearance factory.
 */
using System;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Damper
{
    [Serializable()]
    public class Specification : LorsaRa.Products.HVAC.Components.Damper.Specification
    {
        public class Activator : LorsaRa.Products.HVAC.Components.Damper.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }

        /// <summary>
        /// Returns true for any argument, null included, without inspecting it.
        /// </summary>
        public override bool IsValidActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification actuator)
        {
            return true;
        }
        /// <summary>
        /// Returns null, so no 3D model factory is supplied for this damper.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }
    }
}
