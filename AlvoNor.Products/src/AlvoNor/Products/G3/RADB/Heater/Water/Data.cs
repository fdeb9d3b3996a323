/*
 * Water heater data without fixed dimensions: all three sizes report -1, and
 * CreateShapeDescription returns null.
 */
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.RADB.Heater.Water
{
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Water.Data
    {
        /// <inheritdoc />
        public override double Width => -1;

        /// <inheritdoc />
        public override double Height => -1;

        /// <inheritdoc />
        public override double Depth => -1;

        public ShapeDescription CreateShapeDescription() => null;
    }
}
