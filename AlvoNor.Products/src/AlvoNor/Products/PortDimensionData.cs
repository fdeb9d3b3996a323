/*
 * Holds the geometry of a port as values that never change after construction: a region, an
 * orientation, whether the port is an input, and any pairs of anchor points. The constructor
 * rejects a null region or orientation and keeps the anchors as given.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products;

namespace AlvoNor.Products
{
    public class PortDimensionData
    {
        private IRegion _region;
        private PortOrientation<Vector3> _orientation;

        private bool _isInput;

        private IEnumerable<Tuple<Vector3, Vector3>> _anchors;

        public PortDimensionData(IRegion region, PortOrientation<Vector3> orientation, bool isInput = false, params Tuple<Vector3, Vector3>[] anchors)
        {
            ValidationHelper.ValidateNonNullArgument(region, "region");
            ValidationHelper.ValidateNonNullArgument(orientation, "orientation");

            _orientation = orientation;
            _region = region;
            _isInput = isInput;
            // When no anchors are passed, params supplies an empty array, so Anchors is empty
            // rather than null unless a caller passes null explicitly.
            _anchors = anchors;
        }

        public bool IsInput
        {
            get => _isInput;
        }

        public PortOrientation<Vector3> Orientation
        {
            get => _orientation;
        }

        public IRegion Region
        {
            get => _region;
        }

        public IEnumerable<Tuple<Vector3, Vector3>> Anchors
        {
            get => _anchors;
        }
    }
}
