/*
 * Supplies water-cooler data whose width, height and depth each return -1 and whose shape
 * description is null. A nested activator builds a plain instance of this class during
 * deserialization.
 */
using System;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.Specifications.Flows;

using PortData = LorsaRa.Products.Specifications.PortData;

namespace AlvoNor.Products.G3.DuoventModularRV.Cooler.Water
{
    public class Data : LorsaRa.Products.HVAC.Components.Cooler.Water.Data
    {
        /// <summary>
        /// Each of the three dimension overrides returns the fixed value -1 and reads no stored
        /// shape.
        /// </summary>
        public override double Width
        {
            get
            {
                return -1;
            }
        }

        public override double Height
        {
            get
            {
                return -1;
            }
        }

        public override double Depth
        {
            get
            {
                return -1;
            }
        }

        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        /// <summary>
        /// CreateObject returns this derived class, so deserialization through this activator
        /// yields it rather than the base type.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Cooler.Water.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
