using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LorsaRa.Common.Connections;
using LorsaRa.Math.Connections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;

namespace AlvoNor.Core.WPF.Project;

public partial class PortsRegionViewer
{
    /// <summary>
    /// True when every port has a region compatible with the first one's (sizes equal within the
    /// shared tolerance, a quarter turn allowed); an empty or missing collection counts as true.
    /// </summary>
    private static bool DoAllPortsHaveSameRegion(IEnumerable<IConnectionPort>? ports)
    {
        var regions = ports?.Select(p => p.Region()).ToList();
        return regions == null || regions.All(r => RegionConnectionReactor.AreCompatible(regions[0], r, false, _tolerances.Distance));
    }

    public partial class PortRegionConverter
    {
        /// <summary>
        /// The size of a port's region in millimetres: "width x height" for a rectangle,
        /// "Ø diameter" for a circle (an ellipse shows both diameters); null for a port without a
        /// region, or a value that is not a port.
        /// </summary>
        public object? Convert(object? value, System.Type? targetType, object? parameter, CultureInfo? culture)
        {
            var region = (value as IConnectionPort).Region();
            string Mm(double meters) => (meters * 1000).ToString("0", culture ?? CultureInfo.CurrentCulture);
            switch (region)
            {
                case Rectangle<Vector2> r:
                    return Mm(r.Size.Width) + " x " + Mm(r.Size.Height);
                case Rectangle<Vector3> r:
                    return Mm(r.Size.Width) + " x " + Mm(r.Size.Height);
                case Ellipse<Vector2> e:
                    return "Ø " + (e.Size.Width == e.Size.Height ? Mm(e.Size.Width) : Mm(e.Size.Width) + " x " + Mm(e.Size.Height));
                case Ellipse<Vector3> e:
                    return "Ø " + (e.Size.Width == e.Size.Height ? Mm(e.Size.Width) : Mm(e.Size.Width) + " x " + Mm(e.Size.Height));
                default:
                    return region?.ToString();
            }
        }
    }
}
