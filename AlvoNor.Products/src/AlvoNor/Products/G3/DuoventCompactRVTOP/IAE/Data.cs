/*
 * Antivibration coupling data sized from a shape description read by letter. Depth is fixed at
 * 0.140, Height is "D" and Width is "C". UpdatePortRegions gives the input and output ports the
 * same rectangle, "A" by "B" each reduced by 0.02, and Model3DFactory uses the same inner size for
 * its box.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common;
using AlvoNor.Products.RV;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products.HVAC.Components.AntivibrationCoupling;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Products;
using Rectangle = LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.IAE
{
    public class Data : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data
    {
        public new UniversalShapeDescription ShapeDescription { get => base.ShapeDescription as UniversalShapeDescription; set => base.ShapeDescription = value; }

        public override double Depth
        {
            get
            {
                // 0.140 matches the depth Model3DFactory builds: ports at z = ±0.07 and flanges
                // placed inside that span.
                return 0.140;
            }
        }

        public override double Height
        {
            get
            {
                return this.ShapeDescription["D"];
            }
        }

        public override double Width
        {
            get
            {
                return this.ShapeDescription["C"];
            }
        }

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var shapeDesctiption = this.ShapeDescription;
            if (shapeDesctiption is null || Air is null || Air.InputPortData is null || Air.OutputPortData is null)
                return;
            // For example, A = 0.5 and B = 0.3 give a 0.48 by 0.28 rectangle.
            var L = shapeDesctiption["A"] - .02;
            var H = shapeDesctiption["B"] - .02;
            var rect = new Rectangle(L, H);

            // One rectangle instance is assigned to both ports.
            Air.InputPortData.Region = rect;
            Air.OutputPortData.Region = rect;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
