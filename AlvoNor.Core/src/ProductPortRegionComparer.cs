/*
 * Ranks and filters products by the geometric region of their ports. ProductPortRegionComparer
 * orders products first by whether they have ports, then by whether they have an air flow port,
 * then by whether that port has a region. Products with these come first. Among regions, ellipses
 * come before other shapes, and then smaller areas come first. ProductPortRegionCondition accepts
 * a product when any of its ports has a region compatible with a given region, within a tolerance
 * derived from that region.
 */
using System.Collections.Generic;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Connections;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Math.Connections;
using AlvoNor.Products;
namespace AlvoNor.Core
{
    public class ProductPortRegionComparer : IComparer<Product>
    {
        /// <summary>
        /// Instance.
        /// </summary>
        public static ProductPortRegionComparer Instance = new ProductPortRegionComparer();

        private MaxVolumeFlowProperty _property = new MaxVolumeFlowProperty();

        private ProductPortRegionComparer()
        {
        }

        #region IComparer<Product> Members

        /// <inheritdoc />
        public int Compare(Product x, Product y)
        {
            // Null port lists and null air flow ports are ordered last through ReferenceComparer.
            // Only when both sides are present does the comparison go deeper.
            var ports1 = x.Ports();
            var ports2 = y.Ports();

            if (ReferenceComparer(ports1, ports2, out int result))
            {
                return result;
            }

            var port1 = ports1.FirstOrDefault(p => p.IsAirFlowPort());
            var port2 = ports2.FirstOrDefault(p => p.IsAirFlowPort());

            if (ReferenceComparer(port1, port2, out result))
            {
                return result;
            }

            var region1 = port1.Region();
            var region2 = port2.Region();

            // A port with a region sorts before one without, and two ports without regions compare
            // equal.
            if (!region1.IsNull() && region2.IsNull())
            {
                return -1;
            }

            if (region1.IsNull() && !region2.IsNull())
            {
                return +1;
            }

            if (region1.IsNull() && region2.IsNull())
            {
                return 0;
            }

            // The arguments are in reverse order, so ellipses sort first. For example, an ellipse
            // on x and a polygon on y gives false.CompareTo(true), which is -1.
            var isEllipse = region1 is Ellipse;
            result = (region2 is Ellipse).CompareTo(isEllipse);

            if (result != 0)
            {
                return result;
            }

            // Regions of the same kind are ordered by ascending area.
            return region1.Area.CompareTo(region2.Area);
        }

        #endregion IComparer<Product> Members

        /// <summary>
        /// Orders null references after non-null ones.
        /// </summary>
        public bool ReferenceComparer(object x, object y, out int result)
        {
            // Returns true only when at least one side is null, and result then holds the final
            // order. False means both are non-null and the caller must compare further.
            result = 0;

            if (x == null && y == null)
            {
                result = 0;
                return true;
            }

            if (x == null)
            {
                result = +1;
                return true;
            }

            if (y == null)
            {
                result = -1;
                return true;
            }

            result = default;

            return false;
        }
    }

    /// <summary>
    /// PortRegionCondition
    /// </summary>
    public class ProductPortRegionCondition : Condition<Product>
    {
        public ProductPortRegionCondition(IRegion portRegion)
        {
            portRegion.ValidateNonNullArgument(nameof(portRegion));

            // Tolerance is always derived from the region here and cannot be passed in.
            var tolerance = Helper.GetPortConditionTolerance(portRegion);
            this.Region = portRegion;
            this.Tolerance = tolerance;

            RegisterSubChange(true, Region, nameof(Region));
        }

        /// <summary>
        /// Region
        /// </summary>
        public IRegion Region { get; }

        /// <summary>
        /// Tolerance to compare.
        /// </summary>
        public double Tolerance { get; }

        /// <inheritdoc />
        public override bool IsSatisfied(Product item)
        {
            var ports = item.Ports();

            if (ports is null)
            {
                return false;
            }

            bool isCustom = false;

            // Products whose specification forbids rotation are checked with the custom flag set.
            // The compatibility test is therefore told the port cannot be turned to match.
            if (item.Specification is ISpecificationWithRotationRestriction specification)
            {
                isCustom = !specification.CanRotate;
            }

            foreach (var port in ports)
            {
                // Reads each port's region from RegionConnectionReactor.RegionProperty. The
                // condition holds as soon as one port is compatible; a product with no ports, or
                // only incompatible ones, fails.
                if (RegionConnectionReactor.AreCompatible(Region, port.DP.GetValue(RegionConnectionReactor.RegionProperty, false) as IRegion, isCustom, Tolerance))
                {
                    return true;
                }
            }

            return false;
        }

        #region ISerializable Members

        /// <inheritdoc />
        public override void Serialize(LorsaRa.Common.XML.ISerializationData data)
        {
            base.Serialize(data);
            data.Add(Region, nameof(Region));
            data.AddValueType(Tolerance, nameof(Tolerance));
        }

        #endregion ISerializable Members

        #region IHaveEmptyState Members

        /// <inheritdoc />
        public override bool IsAlwaysSatisfied() => false;

        #endregion IHaveEmptyState Members

        /// <summary>
        /// Rebuilds the condition from the stored Region only. The serialized Tolerance is not
        /// read, and the constructor computes it again from the region.
        /// </summary>
        public class Activator : Condition<Product>.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new ProductPortRegionCondition((IRegion)data.GetPropertyValue("Region"));
            }
        }
    }
}
