/*
 * Water-cooler data for this unit family that reports -1 for width, height and depth and returns
 * null from CreateShapeDescription. Its nested activator supplies new instances during
 * deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Cooler.Water
{
    using System;
    using LorsaRa.Math;
    using LorsaRa.Math.LinearAlgebra;
    using LorsaRa.Physics;
    using LorsaRa.Products.HVAC.Components.Heater.Water;
    using LorsaRa.Products.HVAC.Components.Cooler.Water;

    public class Data : LorsaRa.Products.HVAC.Components.Cooler.Water.Data
    {
        public override double Width => -1D;
        public override double Height => -1D;
        public override double Depth => -1D;
        public ShapeDescription CreateShapeDescription() { return null; }

        public class Activator : LorsaRa.Products.HVAC.Components.Cooler.Water.Data.Activator
        {
            /// <summary>
            /// The deserialization data is not read here; a new, empty Data is returned.
            /// </summary>
            public override object CreateObject(IDeserializationData data) => new Data();
        }
    }
}
