using System;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.Specifications.Flows;


namespace AlvoNor.Products.G3.DuoventCompact2018.Cooler.Water
{
    /// <summary>
    /// Specification for component Cooler
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Cooler.Water.Specification
    {
        /// <summary>
        /// The name is the base name followed by the compact-unit suffix resource.
        /// </summary>
        public override string Name => base.Name + " " + AlvoNor.Products.Properties.Resources.DuoventCompactDV_SpecificationName2018;

        /// <summary>
        /// Class of activator for specification
        /// </summary>
        public new class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            /// <summary>
            /// Create object for auto-generated of specification
            /// </summary>
            /// <param name="data"></param>
            /// <returns></returns>
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
        /// <summary>
        /// No 3D model is produced for this cooler variant.
        /// </summary>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;
    }

}
