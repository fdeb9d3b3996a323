/*
 * Electric-heater data for this unit family that reports -1 for width, height and depth and
 * returns null from CreateShapeDescription. The nested activator supplies a new, empty instance
 * when an electric heater of this type is deserialized.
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

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Heater.Electric
{
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Electric.Data
    {
        public override double Width => -1D;
        public override double Height => -1D;
        public override double Depth => -1D;

        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Data.Activator
        {
            /// <summary>
            /// The deserialization data is not read here.
            /// </summary>
            public override object CreateObject(IDeserializationData data) => new Data();
        }
    }
}
