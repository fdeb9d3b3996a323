/*
 * Water heater data for this unit with no dimensions of its own: Width, Height and Depth each
 * return -1 and CreateShapeDescription returns null. The nested Activator creates this subtype
 * during loading, and the inherited activator fills its properties.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Products;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Heater.Water;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Water
{
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Water.Data
    {
        public override double Width
        {
            get
            {
                // Each size getter returns the same constant -1.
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

        /// <summary>
        /// Not an override; it adds a method that always returns null.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
