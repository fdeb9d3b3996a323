/*
 * Describes an antivibration coupling whose outer size comes from lettered entries of a universal
 * shape description, and whose two air ports share one rectangular opening. Depth is fixed, height
 * reads "D" and width reads "C". UpdatePortRegions derives the opening from "A", "B" and "D". The
 * nested Activator returns a blank instance when one is deserialized.
 */
using LorsaRa.Common.XML;

using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;

using LorsaRa.Products.HVAC.Components;

namespace AlvoNor.Products.G3.DuoventModularRV.IAE
{
    public class Data : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data
    {
        #region Properties

        public new UniversalShapeDescription ShapeDescription
        {
            get { return base.ShapeDescription as UniversalShapeDescription; }
            set { base.ShapeDescription = value; }
        }

        public override double Depth => 0.14;

        public override double Height => ShapeDescription["D"];

        public override double Width => ShapeDescription["C"];
        #endregion

        #region Methods

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            UniversalShapeDescription sd = ShapeDescription;

            // Leaves the existing port regions untouched when the shape or either air port is
            // missing.
            if (sd is null || Air is null || Air.InputPortData is null || Air.OutputPortData is null)
                return;

            // Example: A=0.6, B=0.4 and D=0.5 give an offset of 0.1, so the opening is 0.5 by 0.3
            // and centred. Both ports receive the same Rectangle object.
            double offset = sd["D"] - sd["B"];

            double width = sd["A"] - offset;
            double height = sd["B"] - offset;

            Rectangle airPortRegion = new Rectangle(width, height, originLocation: OriginLocation.Center);

            Air.InputPortData.Region = airPortRegion;
            Air.OutputPortData.Region = airPortRegion;
        }
        #endregion

        #region Nested Types

        public new class Activator : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data.Activator
        {
            #region Methods

            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
            #endregion
        }
        #endregion
    }
}
