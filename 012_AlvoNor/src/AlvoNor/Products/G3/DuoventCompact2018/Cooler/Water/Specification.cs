using System;
using ERI.Data;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Common;
using LorsaRa.Data.XML;
using LorsaRa.Common.XML;
using LorsaRa.Common.DataProcessing;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Counterflow;
using LorsaRa.Probes;
using LorsaRa.Physics.Probes;
using LorsaRa.Common.Unit;
using LorsaRa.Product.Data.Resources;
using LorsaRa.Product.Probes;
using LorsaRa.Counterflow.Phases;
using LorsaRa.Counterflow.Probes;
using LorsaRa.Products.Electrical.Components.Fan.PressureFan1;
using LorsaRa.Products.HVAC;
using LorsaRa.Counterflow.Phases.Definitions;
using LorsaRa.Counterflow.Properties;
using LorsaRa.Products.Physical;
using LorsaRa.Products.Specifications.Flows;
using LorsaRa.Math.Plotting.Geometry.D3.MarkupLanguage;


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
