/*
 * Describes a coupling whose sizes come from a lettered shape description. Width is read from "C",
 * height from "D", and depth is fixed at 0.14. UpdatePortRegions derives one rectangle for both
 * air ports from "A", "B" and "D". The nested Activator returns an empty instance when
 * deserializing.
 */
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Specifications;
using System;
using AlvoNor.Service.Common;

namespace AlvoNor.Products.G3.DuoventModularDV.IAE
{
    public class Data : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data
    {
        /// <summary>
        /// The `as` cast yields null when the base holds some other shape type, and
        /// UpdatePortRegions checks for that null.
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

        public override double Depth => 0.14;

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
            UniversalShapeDescription shapeDescription = this.ShapeDescription;

            // Leaves the existing regions untouched when the shape or either port's data is
            // missing.
            if (shapeDescription == null || this.Air == null || this.Air.InputPortData == null || this.Air.OutputPortData == null)
                return;

            // Example: D=0.5 and B=0.45 give 0.05, then A=0.6 gives 0.55 and C becomes
            // 0.45-0.05=0.40.
            double B = shapeDescription["D"] - shapeDescription["B"];
            double A = shapeDescription["A"] - B;
            double C = shapeDescription["B"] - B;

            // The same rectangle object is assigned to both ports.
            LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle(A, C);
            this.Air.InputPortData.Region = region;
            this.Air.OutputPortData.Region = region;
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
