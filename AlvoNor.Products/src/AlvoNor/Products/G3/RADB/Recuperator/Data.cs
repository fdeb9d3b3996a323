/*
 * Recuperator data reporting the rotational type, with every dimension at -1 and
 * CreateShapeDescription returning null.
 */
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Components;
using Type = LorsaRa.Products.HVAC.Components.Recuperator.Type;

namespace AlvoNor.Products.G3.RADB.Recuperator
{
    /// <summary>
    /// The base type here is the same recuperator data that the IRW cross-plate variant builds on,
    /// but this one reports Type.Rotational.
    /// </summary>
    public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
    {
        #region Public Properties

        /// <inheritdoc />
        public override double Depth => -1;

        /// <inheritdoc />
        public override double Height => -1;

        /// <inheritdoc />
        public override double Width => -1;

        /// <inheritdoc />
        public override Type Type => Type.Rotational;
        #endregion

        #region Public Methods

        public ShapeDescription CreateShapeDescription() => null;

        #endregion
    }
}
