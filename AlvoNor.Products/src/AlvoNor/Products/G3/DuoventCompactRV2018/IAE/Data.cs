/*
 * Supplies the antivibration coupling data for this unit. Depth is fixed, and height and width
 * come from the universal shape description. The air port regions are derived from two other shape
 * entries, and the activator lets deserialization create the type.
 */
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.IAE
{
    public class Data : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data
    {
        #region Properties
        /// <summary>
        /// The shape description of the antivibration coupling
        /// </summary>
        public new UniversalShapeDescription ShapeDescription
        {
            // The as cast gives null when the stored shape description is of another type, which
            // makes Height and Width throw and UpdatePortRegions return early.
            get { return base.ShapeDescription as UniversalShapeDescription; }
            set { base.ShapeDescription = value; }
        }

        public override double Depth => 0.14;

        /// <summary>
        /// Height and width read the "D" and "C" entries, while the port regions below use "A" and
        /// "B".
        /// </summary>
        public override double Height => ShapeDescription["D"];

        public override double Width => ShapeDescription["C"];
        #endregion

        #region Helper methods

        /// <summary>
        /// Recalculates the port regions.
        /// </summary>
        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var usd = ShapeDescription;
            // The existing regions stay untouched when there is no universal shape description or
            // either air port is missing.
            if (usd == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null)
                return;

            // Both ports share one rectangle that is 0.02 smaller than A by B in each direction.
            // For example, A = 0.5 and B = 0.3 give 0.48 by 0.28.
            var width = usd["A"] - 0.02;
            var height = (usd["B"]) - 0.02;
            var rect = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle(width, height);

            Air.InputPortData.Region = rect;
            Air.OutputPortData.Region = rect;
        }
        #endregion

        #region Activator

        /// <summary>
        /// Activator for the Data class.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data.Activator
        {
            /// <inheritdoc />
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
        #endregion
    }
}
