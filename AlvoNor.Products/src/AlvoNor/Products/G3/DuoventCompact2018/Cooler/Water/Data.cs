using System;

using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Collections;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.HVAC;
using LorsaRa.Math.LinearAlgebra.Geometry;

namespace AlvoNor.Products.G3.DuoventCompact2018.Cooler.Water
{
    /// <summary>
    /// Data class for component Cooler
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Cooler.Water.Data
    {
        /// <summary>
        /// Width, Height and Depth all return -1 for this unit variant.
        /// </summary>
        public override double Width => -1;

        public override double Height => -1;

        public override double Depth => -1;
        /// <summary>
        /// Class of activator for data
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Cooler.Water.Data.Activator
        {
            /// <summary>
            /// Create object for auto-generated of data
            /// </summary>
            /// <param name="data"></param>
            /// <returns></returns>
            public override object CreateObject(IDeserializationData data) => new Data();
        }

        /// <summary>
        /// This variant has no shape description.
        /// </summary>
        public LorsaRa.Products.ShapeDescription CreateShapeDescription() => null;
    }

}
