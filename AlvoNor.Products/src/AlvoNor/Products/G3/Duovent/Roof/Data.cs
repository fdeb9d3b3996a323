/*
 * Defines the roof shape types used by the roof Data. Shape holds three editable dimensions, P, L
 * and H, each stored through SetValue with a change test. Shapes groups one horizontal and one
 * vertical Shape and carries no images of its own. Data builds a Shapes in CreateShapeDescription
 * and picks one of its members in CurrentShape.
 */
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.Duovent.Roof
{
    public partial class Data
    {
        public class Shape : ShapeDescription
        {
            private double _p;
            private double _l;
            private double _h;
            private static readonly IEnumerable<IProperty> _availableProperties;

            static Shape()
            {
                // The Select is deferred, so CreateProperty<Shape> runs again for each name every
                // time AvailableProperties is enumerated; the names must match the properties P, L
                // and H.
                _availableProperties = new[] { "P", "L", "H" }.Select(name => CreateProperty<Shape>(name));
            }

            public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances) { }

            public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

            public double P
            {
                get
                {
                    return _p;
                }
                set
                {
                    // The second argument tells SetValue whether the new value differs from the
                    // stored one; L and H follow the same pattern.
                    SetValue(nameof(P), value != _p, value, ref _p, true);
                }
            }
            public double L
            {
                get
                {
                    return _l;
                }
                set
                {
                    SetValue(nameof(L), value != _l, value, ref _l, true);
                }
            }
            public double H
            {
                get
                {
                    return _h;
                }
                set
                {
                    SetValue(nameof(H), value != _h, value, ref _h, true);
                }
            }
        }

        public class Shapes : ShapeDescription
        {
            private Shape _verticalShape;
            private Shape _horizontalShape;

            /// <summary>
            /// Passes a null appearance list because a Shapes has no image itself; the images
            /// belong to its two Shape members.
            /// </summary>
            public Shapes(Shape horizontalShape, Shape verticalShape) : base((IEnumerable<ImageAppearance>)null)
            {
                // Both shapes are required, so HorizontalShape and VerticalShape are non-null once
                // construction finishes.
                horizontalShape.ValidateNonNullArgument(nameof(horizontalShape));
                verticalShape.ValidateNonNullArgument(nameof(verticalShape));

                HorizontalShape = horizontalShape;
                VerticalShape = verticalShape;
            }

            public Shape HorizontalShape
            {
                get
                {
                    return _horizontalShape;
                }
                set
                {
                    // The change is tested by reference, so assigning the same Shape instance
                    // again does nothing, while a different instance with equal dimensions counts
                    // as a change.
                    SetValue(nameof(HorizontalShape), !ReferenceEquals(value, _horizontalShape), value, ref _horizontalShape, true);
                }
            }

            public Shape VerticalShape
            {
                get
                {
                    return _verticalShape;
                }
                set
                {
                    SetValue(nameof(VerticalShape), !ReferenceEquals(value, _verticalShape), value, ref _verticalShape, true);
                }
            }

            public override IEnumerable<IProperty> AvailableProperties
            {
                // Offers no editable properties at this level; the dimensions are edited on each
                // Shape.
                get { yield break; }
            }
        }
    }
}
