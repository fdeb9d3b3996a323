/*
 * Builds two-point dimension data for common 3D shapes. Each public method lays its measures out
 * around the origin from a half size or radius, gives each measure outgoing directions for placing
 * its line, then moves everything with Dimension2Data.Transform, which returns at once when the
 * transformation is null. Rectangle and circle return a single Dimension2Data holding all their
 * measures. Cuboid and cylinder return one Dimension2Data per measure, built through Single, all
 * carrying the same tag.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Modelling.Dimensions.D3
{
    /// <summary>
    /// Dimensions of the usual 3D shapes, centred at the origin and then moved by a
    /// transformation.
    /// </summary>
    public static class Helper
    {
        /// <summary>The length from <paramref name="start"/> to <paramref name="end"/>.</summary>
        public static Dimension2Data<Vector3> LineDimensionsData(Vector3 start, Vector3 end, Func<double, string> valueDelegate)
        {
            var data = new Dimension2Data<Vector3>(valueDelegate);
            // No outgoing directions are passed, so the list is empty; the points are kept as
            // given, with no transformation and no tag.
            data.Positions.Add(new Dimension2Position<Vector3>(start, end));
            return data;
        }

        /// <summary>
        /// Width and height of a rectangle in the plane of the first two axes.
        /// </summary>
        public static Dimension2Data<Vector3> RectangleDimensionsData(Size2 halfSize, Func<double, string> valueDelegate,
            ITransformation<Vector3, double> transformation = null, object tag = null)
        {
            // Measures span twice the half size, e.g. a half size of 2 by 1 gives a width from -2
            // to 2 (length 4) and a height from -1 to 1 (length 2).
            double w = halfSize.Width, h = halfSize.Height;
            var data = new Dimension2Data<Vector3>(valueDelegate) { Tag = tag };
            // The width lies on the bottom edge at y = -h and is tried below it (-E2) first, then
            // above it.
            data.Positions.Add(new Dimension2Position<Vector3>(new Vector3(-w, -h, 0), new Vector3(w, -h, 0), Vector3.E2Negated, Vector3.E2));
            // The height lies on the left edge at x = -w and is tried to the left of it (-E1)
            // first.
            data.Positions.Add(new Dimension2Position<Vector3>(new Vector3(-w, -h, 0), new Vector3(-w, h, 0), Vector3.E1Negated, Vector3.E1));
            // Runs after both positions are added so they move together.
            data.Transform(transformation);
            return data;
        }

        /// <summary>
        /// Diameter of a circle in the plane of the first two axes.
        /// </summary>
        public static Dimension2Data<Vector3> CircleDimensionsData(double radius, Func<double, string> valueDelegate,
            ITransformation<Vector3, double> transformation = null, object tag = null)
        {
            var data = new Dimension2Data<Vector3>(valueDelegate) { Tag = tag };
            // The diameter passes through the centre along the first axis, so radius 3 gives a
            // length of 6.
            data.Positions.Add(new Dimension2Position<Vector3>(new Vector3(-radius, 0, 0), new Vector3(radius, 0, 0), Vector3.E2Negated, Vector3.E2));
            data.Transform(transformation);
            return data;
        }

        /// <summary>
        /// Width, height and depth (along the first, second and third axis) of a box, as asked.
        /// </summary>
        public static IEnumerable<Dimension2Data<Vector3>> CuboidDimensionsData(Size3 halfSize, Func<double, string> valueDelegate,
            ITransformation<Vector3, double> transformation = null, object tag = null, bool width = true, bool height = true, bool depth = true)
        {
            double x = halfSize.Width, y = halfSize.Height, z = halfSize.Depth;
            // Holds at most one entry per flag; with all flags false the result is empty.
            var result = new List<Dimension2Data<Vector3>>(3);
            if (width)
            {
                // Width and height both start at the corner (-x, -y, z), on the face at +z.
                result.Add(Single(new Dimension2Position<Vector3>(new Vector3(-x, -y, z), new Vector3(x, -y, z), Vector3.E2Negated, Vector3.E3), valueDelegate, tag));
            }
            if (height)
            {
                result.Add(Single(new Dimension2Position<Vector3>(new Vector3(-x, -y, z), new Vector3(-x, y, z), Vector3.E1Negated, Vector3.E3), valueDelegate, tag));
            }
            if (depth)
            {
                // Depth runs from z = -z to z on the edge at x = x, y = -y.
                result.Add(Single(new Dimension2Position<Vector3>(new Vector3(x, -y, -z), new Vector3(x, -y, z), Vector3.E1, Vector3.E2Negated), valueDelegate, tag));
            }
            foreach (var data in result)
            {
                data.Transform(transformation);
            }
            return result;
        }

        /// <summary>
        /// Length and diameter of a cylinder whose bounding box has the half size
        /// <paramref name="halfSize"/>; its axis is the one across which the box is square.
        /// </summary>
        public static IEnumerable<Dimension2Data<Vector3>> CylinderDimensionsData(Size3 halfSize, Func<double, string> valueDelegate,
            Func<double, string> diameterValueDelegate, ITransformation<Vector3, double> transformation = null, object tag = null)
        {
            double x = halfSize.Width, y = halfSize.Height, z = halfSize.Depth;
            Dimension2Position<Vector3> length, diameter;
            // The third axis is the length when the first two half sizes match and the third
            // differs, e.g. 1, 1, 5 gives a length of 10 at x = 1 and a diameter of 2 at y = -1.
            if (Same(x, y) && !Same(x, z))
            {
                length = new Dimension2Position<Vector3>(new Vector3(x, 0, -z), new Vector3(x, 0, z), Vector3.E1);
                diameter = new Dimension2Position<Vector3>(new Vector3(-x, -y, 0), new Vector3(x, -y, 0), Vector3.E2Negated);
            }
            else if (Same(y, z) && !Same(x, y))
            {
                length = new Dimension2Position<Vector3>(new Vector3(-x, y, 0), new Vector3(x, y, 0), Vector3.E2);
                diameter = new Dimension2Position<Vector3>(new Vector3(0, -y, z), new Vector3(0, y, z), Vector3.E3);
            }
            else
            {
                length = new Dimension2Position<Vector3>(new Vector3(x, -y, 0), new Vector3(x, y, 0), Vector3.E1);
                diameter = new Dimension2Position<Vector3>(new Vector3(-x, -y, z), new Vector3(x, -y, z), Vector3.E2Negated);
            }
            // A null diameterValueDelegate falls back to valueDelegate, so both measures are then
            // written the same way.
            var result = new List<Dimension2Data<Vector3>>
            {
                Single(length, valueDelegate, tag),
                Single(diameter, diameterValueDelegate ?? valueDelegate, tag),
            };
            foreach (var data in result)
            {
                data.Transform(transformation);
            }
            return result;
        }

        private static Dimension2Data<Vector3> Single(Dimension2Position<Vector3> position, Func<double, string> valueDelegate, object tag)
        {
            var data = new Dimension2Data<Vector3>(valueDelegate) { Tag = tag };
            data.Positions.Add(position);
            return data;
        }

        private static bool Same(double a, double b)
        {
            // The tolerance is 1e-9 absolute up to magnitude 1 and relative beyond it, e.g. 1000
            // and 1000.0000005 differ by 5e-7, within 1e-6, so they count as the same.
            return System.Math.Abs(a - b) <= 1e-9 * System.Math.Max(1, System.Math.Max(System.Math.Abs(a), System.Math.Abs(b)));
        }
    }
}
