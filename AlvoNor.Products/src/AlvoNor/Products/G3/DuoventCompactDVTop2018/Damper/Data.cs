/*
 * Damper data for this unit family that reports -1 for width, height and depth instead of a
 * measured size. The nested activator creates a new, empty instance whenever a damper of this type
 * is deserialized.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.HVAC.Components.Damper;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Damper
{
    public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
    {
        public override double Width => -1D;
        public override double Height => -1D;
        public override double Depth => -1D;

        public class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
        {
            /// <summary>
            /// The incoming deserialization data is ignored at this point.
            /// </summary>
            public override object CreateObject(IDeserializationData data) => new Data();
        }
    }
}
