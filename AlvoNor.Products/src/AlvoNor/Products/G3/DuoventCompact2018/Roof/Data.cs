/*
 * Roof data whose outer sizes are read from named entries of a universal shape description held by
 * the base class. The activator recreates an empty instance, so the shape must be assigned before
 * any dimension is read.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Roof;
using System;

namespace AlvoNor.Products.G3.DuoventCompact2018.Roof
{
    public class Data : LorsaRa.Products.HVAC.Components.Roof.Data
    {
        /// <summary>
        /// Narrows the base shape with `as`. If the stored object is not a
        /// UniversalShapeDescription, this yields null and the dimension getters below throw on the
        /// indexer.
        /// </summary>
        public new UniversalShapeDescription ShapeDescription
        {
            get
            {
                return base.ShapeDescription as UniversalShapeDescription;
            }

            set
            {
                base.ShapeDescription = value;
            }
        }

        public override double Width
        {
            get
            {
                return ShapeDescription["A"];
            }
        }

        public override double Height
        {
            get
            {
                // Height is the span between the two B entries; for example, B1 = 0.4 and B2 = 0.9
                // give 0.5.
                return ShapeDescription["B2"] - ShapeDescription["B1"];
            }
        }

        public override double Depth
        {
            get
            {
                return ShapeDescription["L1"];
            }
        }

        public Data()
        {

        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Roof.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
