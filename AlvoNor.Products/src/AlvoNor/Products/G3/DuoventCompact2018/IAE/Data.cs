/*
 * Holds the geometry data for a coupling component. The depth is a fixed constant. Height and
 * width come from the "D" and "C" entries of a universal shape description. UpdatePortRegions
 * gives both air ports the same centred rectangle, derived from "A" and "B". The nested Activator
 * creates a fresh instance during deserialization.
 */
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Specifications;
using LorsaRa.Products;
using System;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DuoventCompact2018.IAE
{
    public class Data : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data
    {
        #region Shape

        /// <summary>
        /// The `as` cast gives null when the base shape is of another type; Height and Width index
        /// it without checking.
        /// </summary>
        public new UniversalShapeDescription ShapeDescription
        {
            get { return base.ShapeDescription as UniversalShapeDescription; }
            set { base.ShapeDescription = value; }
        }

        #endregion

        /// <summary>
        /// Fixed at 0.14 whatever the shape description holds.
        /// </summary>
        public override double Depth => 140.0 / 1000;

        public override double Height => ShapeDescription["D"];

        public override double Width => ShapeDescription["C"];

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var shapeDescription = this.ShapeDescription;
            // Leaves the existing regions untouched when the shape or either port is missing.
            if (shapeDescription == null || this.Air == null || this.Air.InputPortData == null || this.Air.OutputPortData == null)
                return;

            // Each side is shrunk by 0.02, e.g. A = 0.50 and B = 0.30 give a 0.48 by 0.28
            // rectangle; the same instance is then assigned to both ports.
            var width = (shapeDescription["A"] - 0.02);
            var height = (shapeDescription["B"] - 0.02);


            var portRectangle = new Rectangle(width, height, OriginLocation.Center);
            this.Air.InputPortData.Region = portRectangle;
            this.Air.OutputPortData.Region = portRectangle;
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
