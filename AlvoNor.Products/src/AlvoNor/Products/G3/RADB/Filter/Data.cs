/*
 * Filter data without fixed dimensions: Depth, Height and Width all report -1, and
 * CreateShapeDescription returns null, so no shape is produced.
 */
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.RADB.Filter
{
    public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
    {
        #region Public Properties

        /// <inheritdoc />
        public override double Depth => -1;

        /// <inheritdoc />
        public override double Height => -1;

        /// <inheritdoc />
        public override double Width => -1;
        #endregion

        #region Public Methods

        public ShapeDescription CreateShapeDescription() => null;

        #endregion
    }
}
