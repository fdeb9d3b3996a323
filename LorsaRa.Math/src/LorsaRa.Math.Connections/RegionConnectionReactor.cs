using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;

namespace LorsaRa.Math.Connections
{
    /// <summary>
    /// Marks connections whose two ports must have fitting cross-sections (regions, stored on
    /// each port under <see cref="RegionProperty"/>).
    /// </summary>
    public class RegionConnectionReactor : IConnectionReactor
    {
        /// <summary>The cross-section (an <see cref="IRegion"/>) of a port.</summary>
        public static readonly DynamicProperty RegionProperty = DynamicProperty.RegisterUnset<IRegion>("Region", typeof(IConnectionPort), false, true);

        /// <summary>
        /// True when the two regions fit: both missing, or of the same shape (rectangle or
        /// ellipse) with sizes equal within <paramref name="tolerance"/>. Unless
        /// <paramref name="testOrientation"/>, a shape turned by a quarter (width and height
        /// swapped) fits too. Other regions fit when their areas are equal within the tolerance.
        /// </summary>
        public static bool AreCompatible(IRegion region1, IRegion region2, bool testOrientation, double tolerance)
        {
            if (region1 == null || region2 == null)
            {
                return region1 == null && region2 == null;
            }
            var (kind1, size1) = Describe(region1);
            var (kind2, size2) = Describe(region2);
            if (kind1 != kind2)
            {
                return false;
            }
            if (kind1 == 0)
            {
                return System.Math.Abs(region1.Area - region2.Area) <= tolerance;
            }
            bool Equal(double a, double b) => System.Math.Abs(a - b) <= tolerance;
            if (Equal(size1.Width, size2.Width) && Equal(size1.Height, size2.Height))
            {
                return true;
            }
            return !testOrientation && Equal(size1.Width, size2.Height) && Equal(size1.Height, size2.Width);
        }

        /// <summary>1 for a rectangle, 2 for an ellipse, 0 for another region; with the size.</summary>
        private static (int kind, Size2 size) Describe(IRegion region) => region switch
        {
            Rectangle<Vector2> r => (1, r.Size),
            Rectangle<Vector3> r => (1, r.Size),
            Ellipse<Vector2> e => (2, e.Size),
            Ellipse<Vector3> e => (2, e.Size),
            _ => (0, Size2.Zero),
        };
    }

    /// <summary>
    /// Region access on connection ports.
    /// </summary>
    public static class Helper
    {
        /// <summary>The region of <paramref name="port"/>; null when it has none.</summary>
        public static IRegion Region(this IConnectionPort port) =>
            port != null && port.DP.TryGetValue(RegionConnectionReactor.RegionProperty, out var region) ? region as IRegion : null;
    }
}
