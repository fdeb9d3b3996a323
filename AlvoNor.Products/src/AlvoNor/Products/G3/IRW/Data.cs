/*
 * Supplies cross-plate recuperator data whose outer size and port regions are derived from the
 * nested Shape dimensions. ShapeDescription narrows the base shape to Data.Shape. Width, Height
 * and Depth compute from its letters, and UpdatePortRegions gives all four air ports one
 * rectangle.
 */
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using Geom = LorsaRa.Math.LinearAlgebra.Geometry;

using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using Type = LorsaRa.Products.HVAC.Components.Recuperator.Type;

namespace AlvoNor.Products.G3.IRW
{
    public partial class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
    {
        #region Public Properties

        /// <inheritdoc />
        public override Type Type => Type.CrossPlate;

        /// <summary>
        /// Returns the shape description of the element (in mm).
        /// </summary>
        public Data.Shape ShapeDescription
        {
            // Yields null when the base holds a shape of another type; UpdatePortRegions checks
            // for that, but the size properties read it without a check.
            get => (base.ShapeDescription as Data.Shape);
            set => base.ShapeDescription = value;
        }

        public override double Width
        {
            get
            {
                // Example: A = 200, C = 300, H = 50 gives diff = 50 and Width = 400 + 50 + 50 =
                // 500.
                double diff = (ShapeDescription.C - ShapeDescription.A) / 2;
                return ShapeDescription.A * 2 + ShapeDescription.H + diff; }
            }        

        public override double Height => ShapeDescription.F;

        public override double Depth
        {
            get => ShapeDescription.I;
        }

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var md = ShapeDescription;
            if (md is null
                || AirInlet is null || AirExhaust is null
                || AirInlet.InputPortData is null
                || AirInlet.OutputPortData is null
                || AirExhaust.InputPortData is null
                || AirExhaust.OutputPortData is null)
            {
                // Leaves all regions unchanged when the shape or any of the four port data objects
                // is missing.
                return;
            }

            // A wide and D high, anchored at its left lower corner; the single instance is
            // assigned to all four ports.
            var rect = new Rectangle(md.A,md.D,Geom.OriginLocation.LeftLowerCorner);

            AirInlet.InputPortData.Region = rect;
            AirInlet.OutputPortData.Region = rect;

            AirExhaust.InputPortData.Region = rect;
            AirExhaust.OutputPortData.Region = rect;

        }
        #endregion


        #region Public Activator



        public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
        {
            /// <inheritdoc />
            public override object CreateObject(IDeserializationData data)
            {
                // Returns data with no shape set; the shape arrives through the base
                // deserialization.
                return new Data();
            }
        }

        #endregion
    }
}
