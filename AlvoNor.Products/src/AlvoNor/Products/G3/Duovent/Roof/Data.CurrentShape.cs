/*
 * Supplies the dimensions of a Duovent roof by picking one of two fixed shapes according to the
 * construction of the unit the roof belongs to. CreateShapeDescription builds the Shapes pair.
 * CurrentShape follows the roof specification to its owning product, then to that product's
 * container and the container's Duovent specification. Width, Height and Depth read the chosen
 * shape, or fall back to -1 when none can be resolved.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Data;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.Duovent.Roof
{
    /// <summary>
    /// Data for roof shape description.
    /// </summary>
    public partial class Data : LorsaRa.Products.HVAC.Components.Roof.Data
    {
        #region Fields

        private Specification _specification;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Data" /> class.
        /// </summary>
        public Data(Specification specification)
        {
            // Rejects a null specification up front so that CurrentShape can dereference it
            // without a check.
            specification.ValidateNonNullArgument(nameof(specification));

            _specification = specification;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets the current shape description.
        /// </summary>
        public new Shapes ShapeDescription => base.ShapeDescription as Shapes;

        /// <summary>
        /// Gets the current shape description.
        /// </summary>
        public Shape CurrentShape
        {
            get
            {
                // Owner is the roof product and its Container is the unit it sits on; either may
                // be missing, and then no shape is resolved.
                var product = Specification.Owner;
                if (product == null || product.Container == null)
                    return null;

                if (!(product.Container.Specification is AlvoNor.Products.G3.Duovent.Specification productSpecification))
                    return null;

                // Horizontal selects HorizontalShape, and every other construction value,
                // including Vertical, falls through to VerticalShape.
                if (productSpecification.Construction == Construction.Horizontal)
                    return ShapeDescription.HorizontalShape;
                // Width reads P, Height reads H and Depth reads L of the chosen shape; with the
                // shapes from CreateShapeDescription a horizontal unit gives 1.66, 0.1 and 2.26,
                // and each gives -1 when no shape is found.
                return ShapeDescription.VerticalShape;
            }
        }


        /// <summary>
        /// Gets the width.
        /// </summary>
        public override double Width => CurrentShape?.P ?? -1;

        /// <summary>
        /// Gets the height.
        /// </summary>
        public override double Height => CurrentShape?.H ?? -1;

        /// <summary>
        /// Gets the depth.
        /// </summary>
        public override double Depth => CurrentShape?.L ?? -1;

        public Specification Specification
        {
            get => _specification;
            // The internal setter lets the assembly attach a specification again, for example
            // after DoClone has cleared it.
            internal set => _specification = value;
        }
        #endregion
        #region Methods

        /// <summary>
        /// Creates an instance of <see cref="ShapeDescription"/>.
        /// </summary>
        public ShapeDescription CreateShapeDescription()
        {
            var horizontalShapeImageAppearance = new ImageAppearance(
                new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri(@"3/Duovent/Images/HorizontalRoofShape.png", UriKind.Relative))
            );

            var verticalShapeImageAppearance = new ImageAppearance(
                new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri(@"3/Duovent/Images/VerticalRoofShape.png", UriKind.Relative))
            );

            // Both shapes share H = 0.1; the vertical one is narrower (1.49 against 1.66) and
            // deeper (2.43 against 2.26).
            var horizontalShape = new Shape(horizontalShapeImageAppearance) { P = 1.66, L = 2.26, H = 0.1 };
            var verticalShape = new Shape(verticalShapeImageAppearance) { P = 1.49, L = 2.43, H = 0.1 };
            return new Shapes(horizontalShape, verticalShape);
        }

        protected override object DoClone(object context)
        {
            // Clearing the field stops the clone from pointing at the original's specification; a
            // specification must be assigned through the internal setter before CurrentShape is
            // read on the clone, because it dereferences Specification.
            var clone = base.DoClone(context) as Data;
            clone._specification = null;
            return clone;
        }
        #endregion
    }
}
