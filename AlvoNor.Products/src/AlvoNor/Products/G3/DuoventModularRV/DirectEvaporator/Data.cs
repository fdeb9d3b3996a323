/*
 * Direct evaporator data whose width, height and depth are fixed at -1 and whose
 * CreateShapeDescription returns null, so it carries no geometry of its own. The nested activator
 * returns a fresh instance without reading the data passed in.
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

namespace AlvoNor.Products.G3.DuoventModularRV.DirectEvaporator
{
    public class Data : LorsaRa.Products.HVAC.Components.DirectEvaporator.Data
    {
        /// <summary>
        /// A -1 size means this part reports no dimensions of its own.
        /// </summary>
        public override double Width
        {
            get
            {
                // The value is constant, whatever data has been set on this object.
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
        /// Always null: this part has no shape of its own.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.DirectEvaporator.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                // Each call builds an empty instance, and the deserialization data is ignored.
                return new Data();
            }
        }
    }
}
