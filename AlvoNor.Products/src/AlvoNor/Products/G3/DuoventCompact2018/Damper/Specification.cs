using System;

using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.Electrical.Components.Actuator;

namespace AlvoNor.Products.G3.DuoventCompact2018.Damper
{
    /// <summary>
    /// Specification for component Damper
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Damper.Specification
    {
        /// <summary>
        /// Class of activator for specification
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Specification.Activator
        {
            /// <summary>
            /// Create object for auto-generated of specification
            /// </summary>
            /// <param name="data"></param>
            /// <returns></returns>
            public override object CreateObject(IDeserializationData data) => new Specification();
        }

        /// <summary>
        /// Any actuator is accepted for this variant.
        /// </summary>
        public override bool IsValidActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification actuator) => true;

        /// <summary>
        /// No 3D model is produced for this damper variant.
        /// </summary>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;
    }

}
