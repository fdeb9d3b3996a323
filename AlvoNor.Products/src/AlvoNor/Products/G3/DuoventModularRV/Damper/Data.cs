/*
 * Damper data for this unit whose width, height and depth are fixed at -1, so none of them depends
 * on shape or settings. The unit's CreateDamper builds one and fills in its Air pressure data,
 * while the nested activator yields an empty instance.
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

namespace AlvoNor.Products.G3.DuoventModularRV.Damper
{
    public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
    {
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

        public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                // The data argument is never read, so each call returns a fresh instance with no
                // state.
                return new Data();
            }
        }
    }
}
