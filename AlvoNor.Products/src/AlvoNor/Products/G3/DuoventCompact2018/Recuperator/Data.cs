/*
 * Recuperator data for this model that always reports a counter-flow type and -1 for every
 * dimension, with no stored state. A nested activator recreates it during XML deserialization
 * without reading anything from the input.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using System;
using Type = LorsaRa.Products.HVAC.Components.Recuperator.Type;

namespace AlvoNor.Products.G3.DuoventCompact2018.Recuperator
{
    public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
    {
        /// <summary>
        /// Depth, Height and Width all return the constant -1 regardless of state, since no field
        /// backs them.
        /// </summary>
        public override double Depth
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

        public override double Width
        {
            get
            {
                return -1;
            }
        }

        public override Type Type
        {
            get
            {
                return Type.CounterFlow;
            }
        }

        /// <summary>
        /// Returns null, so callers must cope with having no shape description for this
        /// recuperator.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        /// <summary>
        /// Hides the base class's nested Activator. CreateObject ignores the supplied data and
        /// returns a fresh instance.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
