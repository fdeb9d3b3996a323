/*
 * Fan data for this unit that reports no dimensions of its own: Width, Height and Depth each
 * return the constant -1 and CreateShapeDescription returns null. The nested Activator creates
 * this type when data is loaded and leaves property filling to the base activator.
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
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Components;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Fan
{
    public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
    {
        /// <summary>
        /// All three size getters return -1 whatever the state of the object.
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

        /// <summary>
        /// Declared without override, so it adds a member rather than replacing one; it always
        /// returns null.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        /// <summary>
        /// Only CreateObject is replaced, so loading builds this subtype while the inherited
        /// activator fills its properties.
        /// </summary>
        public class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }

}
