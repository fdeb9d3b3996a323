/*
 * Builds the 3D scene and the dimension labels for a compact unit casing from its specification
 * and shape tables. CreateNode reads sizes through GetDimensions and places the four air flanges
 * with GetFlangePositions. It then adds service-space prisms, water connectors, drains, feet, an
 * optional regulator box and decorations, and writes each air port's final position and direction
 * into the port data. AddDimensionsData repeats GetDimensions and the same drain and water
 * position helpers with the same size splits, so labels land on the drawn parts. The 1200 and 1800
 * size splits, the 4200 flange-width limit and the declared order of TypeOfFlangeConfiguration are
 * shared rules that must stay consistent across these methods.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Dimensions.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G9.MINIREG;
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Collections;
using AlvoNor.Products.G3.DuoventCompactDVTop2018;
using static LorsaRa.Modelling.Scene.Nodes.Helper;
using Ellipse = LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;
using Polygon = LorsaRa.Math.LinearAlgebra.Geometry.D3.Polygon;
using PolygonMesh = LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh;

namespace AlvoNor.Products.G3.DuoventCompact2018
{
    #region Model3DFactory
    /// <summary>
    /// 3D model factory Duovent Compact unit.
    /// </summary>
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        #region Fields
        /// <summary>
        /// Diameter of water exhaust node.
        /// </summary>
        private const double _waterExhaustDiameter = 0.019;

        /// <summary>
        /// Height of water exhaust node.
        /// </summary>
        private const double _waterExhaustHeight = 0.042;

        #endregion
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public Model3DFactory(Specification specification) :
            base(specification, true)
        {
        }
        #endregion
        #region Base class dimensions methods
        /// <summary>
        /// Fill the given dimension list.
        /// </summary>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            // Base dimensions are added first. The collected list is assigned once at the end with
            // SetDimensionData.
            base.AddDimensionsData(sceneNode);

            // Specification is read through an as-cast, so a specification of any other type gives
            // null, and the Data access that follows throws a NullReferenceException. CreateNode
            // reads it the same way, so both methods work on one shape description and one set of
            // port data objects.
            Specification specification = Specification as Specification;
            Data data = specification.Data;

            // Port regions are refreshed before port dimensions are built from them.
            data.UpdatePortRegions();
            // The casing corners are shared by every port dimension built below, so air ports and
            // drains are measured against the same box. They are read after the base dimensions
            // are added and before any port dimension is made.
            var corners = Helper.MainBoxCorners(sceneNode);
            // Every label built in this method goes into this one list, in the order it is added:
            // pillar lines, water labels, air ports, drains, bounding-box dimensions and the
            // service-space label. The list is handed over in a single SetDimensionData call at
            // the end.
            var dimensionsData = new List<IDimensionData<Vector3>>();
            
            // The capacity of 4 matches the four air ports tried below. Ports that yield null are
            // left out, so the list can end shorter, and AddPortsDimensionsData later receives
            // only the ports that gave a dimension.
            List<PortDimensionData> airPorts = new List<PortDimensionData>(4);

            // The capacity of 2 is only a starting size. Every drain helper returns three
            // positions and one dimension is added for each, so this list grows to three entries
            // in both construction branches.
            List<PortDimensionData> exhaustPorts = new List<PortDimensionData>(2);

            // The second argument is true for input ports and false for output ports. A null
            // result means the port gives no dimension, so it is skipped.
            PortDimensionData dimension = Helper.CreatePortDimensionData(data.AirInletInputPortData, true, corners);
            if (dimension != null)
                airPorts.Add(dimension);
            // Ports are tried in the order inlet input, inlet output, exhaust input, exhaust
            // output. The list keeps that order for the ports that give a dimension.
            dimension = Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, corners);
            if (dimension != null)
                airPorts.Add(dimension);
            dimension = Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, corners);
            if (dimension != null)
                airPorts.Add(dimension);
            dimension = Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, corners);
            if (dimension != null)
                airPorts.Add(dimension);

            double width, height, depth, flangeDiameter, flangeDepth, flangeOffset, flangeWidthSmall, flangeWidth, inletInputFlangeWidth, inletInputFlangeHeight, inletOutputFlangeWidth, inletOutputFlangeHeight, exhaustInputFlangeWidth, exhaustInputFlangeHeight, exhaustOutputFlangeWidth, exhaustOutputFlangeHeight, distanceFromEdge;
            // GetDimensions gets the same specification and shape description as in CreateNode.
            // Width, height and depth here therefore match the casing mesh, and the drain and
            // water positions computed from them line up with the drawn parts.
            GetDimensions(specification, data.ShapeDescription, out width, out height, out depth, out flangeDiameter, out flangeDepth, out flangeOffset, out flangeWidthSmall, out flangeWidth, out inletInputFlangeWidth, out inletInputFlangeHeight, out inletOutputFlangeWidth, out inletOutputFlangeHeight, out exhaustInputFlangeWidth, out exhaustInputFlangeHeight, out exhaustOutputFlangeWidth, out exhaustOutputFlangeHeight, out distanceFromEdge);

            // Both branches place each drain port 0.042, the full drain height, below the bottom
            // face by passing -_waterExhaustHeight as the offset. CreateNode passes -0.021 to the
            // same helpers, so the dimension point sits a further 0.021 below the point where each
            // drawn drain cylinder is placed.
            if (specification.Construction == Construction.Horizontal)
            {
                // One port-data object is reused for every water outlet. Each iteration sets a new
                // orientation before CreatePortDimensionData is called, so the dimension must be
                // built inside the loop.
                LorsaRa.Products.Specifications.Flows.PortData specialExhaustPortData = new LorsaRa.Products.Specifications.Flows.PortData();
                // Only the region and the orientation of this port data feed the dimension. The
                // region is a 0.019 circle without a border, the same diameter as the drain
                // cylinders in CreateNode. The orientation is replaced for every drain in the
                // loop.
                specialExhaustPortData.Region = new Ellipse(_waterExhaustDiameter, GeometryWithBorderModes.NoBorder);

                Vector3[] waterOutletPositions;
                // Size 1200 is the split between small and big layouts. The same limit is used in
                // CreateNode, so dimensions and geometry match.
                if (specification.UnitSize <= 1200)
                    waterOutletPositions = GetWaterExhaustPositionsHorizontalSmall(width, height, depth, -_waterExhaustHeight, data.ShapeDescription, specification.ConstructionDesign);
                else
                    waterOutletPositions = GetWaterExhaustPositionsHorizontalBig(width, height, depth, -_waterExhaustHeight, data.ShapeDescription, specification.ConstructionDesign);

                // Each helper returns three drain positions, so three exhaust dimensions are added
                // here, each pointing down from its own drain point.
                foreach (var waterOutlet in waterOutletPositions)
                {
                    // Water exhausts always point down (E2 negated).
                    Helper.SetPortOrientation(specialExhaustPortData, new PortOrientation<Vector3>(waterOutlet, Vector3.E2Negated));
                    exhaustPorts.Add(Helper.CreatePortDimensionData(specialExhaustPortData, false, corners));
                }
            }
            else
            {
                // Vertical units repeat the horizontal steps with the vertical drain helpers. The
                // same 1200 size split picks small or big positions, matching the choice made for
                // the drawn drains in CreateNode.
                LorsaRa.Products.Specifications.Flows.PortData specialExhaustPortData = new LorsaRa.Products.Specifications.Flows.PortData();
                specialExhaustPortData.Region = new Ellipse(_waterExhaustDiameter, GeometryWithBorderModes.NoBorder);

                Vector3[] waterOutletPositions;
                if (specification.UnitSize <= 1200)
                    waterOutletPositions = GetWaterExhaustPositionsVerticalSmall(width, height, depth, -_waterExhaustHeight, data.ShapeDescription, specification.ConstructionDesign);
                else
                    waterOutletPositions = GetWaterExhaustPositionsVerticalBig(width, height, depth, -_waterExhaustHeight, data.ShapeDescription, specification.ConstructionDesign);

                // As in the horizontal branch, each position produces one downward-facing exhaust
                // dimension from the shared port data.
                foreach (var waterOutlet in waterOutletPositions)
                {
                    Helper.SetPortOrientation(specialExhaustPortData, new PortOrientation<Vector3>(waterOutlet, Vector3.E2Negated));
                    exhaustPorts.Add(Helper.CreatePortDimensionData(specialExhaustPortData, false, corners));
                }
            }

            // Only big ceiling units have the pillars added in CreateNode, and these four lines
            // dimension them. The condition must stay the same as the pillar condition there.
            if (specification.UnitSize >= 1800 && specification.Construction == Construction.Horizontal && specification.ConstructionDesign == ConstructionDesign.CeilingDesign)
            {
                // The lines sit at ±(J / 2 + 0.01), which is 1 cm outside the pillar ends on the
                // bottom face. The first two measure K from the casing end to the first pillar.
                // The last two measure M between the pillars.
                foreach (var p in new PointTuple<Vector3>[]
                {
                    new PointTuple<Vector3>(
                        new Vector3(data.ShapeDescription.HorizontalShapeUnderTheRoof["J"] / 2 + 0.01,
                            -height / 2,
                            -depth / 2 + data.ShapeDescription.HorizontalShapeUnderTheRoof["K"]),
                        new Vector3(data.ShapeDescription.HorizontalShapeUnderTheRoof["J"] / 2 + 0.01,
                            -height / 2,
                            -depth / 2)),
                    new PointTuple<Vector3>(
                        new Vector3(-data.ShapeDescription.HorizontalShapeUnderTheRoof["J"] / 2 - 0.01,
                            -height / 2,
                            -depth / 2 + data.ShapeDescription.HorizontalShapeUnderTheRoof["K"]),
                        new Vector3(-data.ShapeDescription.HorizontalShapeUnderTheRoof["J"] / 2 - 0.01,
                            -height / 2,
                            -depth / 2)),
                    new PointTuple<Vector3>(
                        new Vector3(-data.ShapeDescription.HorizontalShapeUnderTheRoof["J"] / 2 - 0.01,
                            -height / 2,
                            -depth / 2 + data.ShapeDescription.HorizontalShapeUnderTheRoof["K"]),
                        new Vector3(-data.ShapeDescription.HorizontalShapeUnderTheRoof["J"] / 2 - 0.01,
                            -height / 2,
                            -depth / 2 + data.ShapeDescription.HorizontalShapeUnderTheRoof["K"] +
                            data.ShapeDescription.HorizontalShapeUnderTheRoof["M"])),
                    new PointTuple<Vector3>(
                        new Vector3(data.ShapeDescription.HorizontalShapeUnderTheRoof["J"] / 2 + 0.01,
                            -height / 2,
                            -depth / 2 + data.ShapeDescription.HorizontalShapeUnderTheRoof["K"]),
                        new Vector3(data.ShapeDescription.HorizontalShapeUnderTheRoof["J"] / 2 + 0.01,
                            -height / 2,
                            -depth / 2 + data.ShapeDescription.HorizontalShapeUnderTheRoof["K"] +
                            data.ShapeDescription.HorizontalShapeUnderTheRoof["M"])),
                })
                {
                    // LineDimensionsData builds a two-point line dimension from each pair, with
                    // its value worked out by Helper.ValueDelegate. Example: depth 3.0 and K 0.6
                    // give the first line from z -0.9 back to z -1.5, the casing end, on the +X
                    // side of the pillar.
                    Dimension2Data<Vector3> dimension2Data =
                        LorsaRa.Modelling.Dimensions.D3.Helper.LineDimensionsData(p.Point1, p.Point2, Helper.ValueDelegate);

                    // The pillar lines carry the drain group tag, so they share a group with the
                    // drain dimensions instead of having one of their own.
                    dimension2Data.Tag = Helper.WaterExhaustPortsGroup;
                    foreach (Dimension2Position<Vector3> position in dimension2Data.Positions)
                    {
                        // Leader directions pointing mostly upward (dot product with E2 above 0.9)
                        // are removed, so the text is not drawn into the casing above the bottom
                        // face.
                        position.OutgoingDirections.Remove(v => v.DotProduct(Vector3.E2) > 0.9);
                    }

                    dimensionsData.Add(dimension2Data);
                }
            }

            #region Generate water connections

            // Water connection labels are added before the generic port dimensions.
            GenerateWaterConnectionDimensions(dimensionsData, specification, data, width, height, depth);

            #endregion

            // Air ports go in under the air group and drains under the drain group. Both calls use
            // ValueDelegate for the first and third delegates and EllipseValueDelegate for the
            // second. They run after the water labels, so those labels come earlier in the list.
            Helper.AddPortsDimensionsData(dimensionsData, airPorts, Helper.ValueDelegate,
                Helper.EllipseValueDelegate, Helper.ValueDelegate, Helper.AirPortsGroup);
            Helper.AddPortsDimensionsData(dimensionsData, exhaustPorts, Helper.ValueDelegate,
                Helper.EllipseValueDelegate, Helper.ValueDelegate, Helper.WaterExhaustPortsGroup
            );

            // Manipulation space dimension, to walk around unit.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData);

            // The bounding box is read after GenerateAllBoundingBoxDimensionData. It includes the
            // service-space nodes, so the label lands inside the service space.
            var boundingBox = sceneNode.BoundingBox;
            // Only X2 is changed below. The label keeps the horizontal and depth position of the
            // bounding box, and only its height is chosen per construction and design.
            var manipulationSpaceDimensionsPosition = boundingBox.Position;

            if (specification.Construction == Construction.Horizontal)
            {
                // The label sits 0.4 from the bottom of the box for ceiling units and 0.4 below
                // the top for other horizontal units. Vertical units use 0.3 below the top.
                if (specification.ConstructionDesign == ConstructionDesign.CeilingDesign)
                {
                    // Example: a bounding box from X2 -0.6 to 1.2 puts the ceiling label at X2
                    // -0.2, 0.4 above the lowest point of the box.
                    manipulationSpaceDimensionsPosition.X2 = boundingBox.MinCorner.X2 + 0.4;
                }
                else
                {
                    // With the same box from -0.6 to 1.2, other horizontal units get X2 0.8, which
                    // is 0.4 below the highest point.
                    manipulationSpaceDimensionsPosition.X2 = boundingBox.MaxCorner.X2 - 0.4;
                }
            }
            else
            {
                // With the same box from -0.6 to 1.2, vertical units get X2 0.9, which is 0.3
                // below the highest point.
                manipulationSpaceDimensionsPosition.X2 = boundingBox.MaxCorner.X2 - 0.3;
            }

            // A single-position Dimension1Data serves as a text label. It has an anchor and a
            // value but no second point to measure against.
            var manipulationSpaceDimension = new Dimension1Data<Vector3>();

            manipulationSpaceDimension.Positions.Add(
                new Dimension1Position<Vector3>(manipulationSpaceDimensionsPosition));

            // The label comes from the resource text and has only one position, so no measured
            // value is shown.
            manipulationSpaceDimension.Value = Properties.Resources.ManipulationSpace;
            // The service-space tag groups this label with the service-space nodes that CreateNode
            // tags with the same group.
            manipulationSpaceDimension.Tag = Helper.ManipulationSpaceGroup;
            dimensionsData.Add(manipulationSpaceDimension);

            // The list is handed over once, after GenerateAllBoundingBoxDimensionData has also
            // received it. Everything added to it before this point is set on the scene node
            // together.
            LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData(sceneNode, dimensionsData);
        }

        /// <summary>
        /// Generates the water connection dimensions.
        /// </summary>
        /// <param name="dimensionsData">The dimensions data.</param>
        /// <param name="specification">The specification.</param>
        /// <param name="data">The data.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="depth">The depth.</param>
        private static void GenerateWaterConnectionDimensions(List<IDimensionData<Vector3>> dimensionsData, Specification specification, Data data, double width, double height, double depth)
        {
            // The positions come from the same method that CreateNode uses for the connector
            // cylinders, so each label anchor is derived from the connector it names.
            Vector3[] waterHeaterPositions, waterCoolerPositions;
            // Both arrays can come back null. A null array means no matching heater or cooler, and
            // its label is skipped.
            GenerateWaterConnectionsPositions(specification, data.ShapeDescription, width, height, depth, out waterHeaterPositions, out waterCoolerPositions);

            // The initial null is always replaced, because both branches below assign a direction
            // array before any label is made.
            Vector3[] directions = null;
            // entryDirection is the axis along which the connectors stand out of the casing: E1
            // for horizontal units and E2 for vertical units. This matches the cylinder axis that
            // GenerateWaterConnections uses.
            Vector3 entryDirection;

            if (specification.Construction == Construction.Horizontal)
            {
                // These are the allowed label leader directions. Horizontal units have connections
                // on a side face, so leaders fan out in Y/Z and toward +X. Vertical units have
                // them on the top face.
                directions = new Vector3[]
                {
                    new Vector3(0, 1, 1),
                    new Vector3(0, 1, -1),
                    new Vector3(0, -1, 1),
                    new Vector3(0, -1, -1),
                    new Vector3(1, 0, 1),
                    new Vector3(1, 0, -1)
                };

                // The label anchor is shifted half the connector length (shape F) along the
                // direction the connector leaves the casing, which is its outer end.
                entryDirection = Vector3.E1;
            }
            else
            {
                // Every vertical leader direction has a positive Y part, so leaders go upward from
                // the top-face connectors and never back down through the casing.
                directions = new Vector3[]
                {
                    new Vector3(0, 1, 1),
                    new Vector3(0, 1, -1),
                    new Vector3(1, 1, 0),
                    new Vector3(-1, 1, 0),
                };

                // E2 shifts the vertical label anchor upward, to the upper end of a connector
                // standing on the top face.
                entryDirection = Vector3.E2;
            }

            // Example: a horizontal unit 1.0 wide with F 0.1 has heater connectors at x 0.55. The
            // label anchor is then at x 0.55 + 0.1 * 0.5 = 0.6, the outer end of the connector.
            if (waterHeaterPositions != null)
            {
                // Horizontal and vertical shapes keep the connector length under the same key F.
                double waterHeatherPortDistance = specification.Construction == Construction.Horizontal ? specification.Data.ShapeDescription.HorizontalShape["F"] : specification.Data.ShapeDescription.VerticalShape["F"];
                // The description comes from the heater component itself. When the position arrays
                // were swapped because the cooler comes first, this heater text is placed at the
                // positions computed with the cooler offset.
                string waterHeatherPortDescription = Helper.WaterPortDescription(specification.Data.Heater);

                // An empty description means the connector gives no text, and no label is added.
                if (!string.IsNullOrEmpty(waterHeatherPortDescription))
                {
                    // Only the first position is used, so the array order decides which connector
                    // carries the label. In horizontal arrays the first entry is the +Y connector.
                    // In vertical arrays it is the +X one for heater positions and the -X one for
                    // cooler positions.
                    foreach (var waterInlet in waterHeaterPositions)
                    {
                        var lineDimension = new Dimension1Data<Vector3>();
                        lineDimension.Tag = Helper.WaterPortsGroup;
                        lineDimension.Value = "2x" + waterHeatherPortDescription;
                        lineDimension.Positions.Add(new Dimension1Position<Vector3>(waterInlet + entryDirection * waterHeatherPortDistance * 0.5, directions));
                        dimensionsData.Add(lineDimension);
                        // Only the first connector of the pair is labelled, and the label says
                        // "2x". The loop body always ends in break.
                        break;
                    }

                }
            }

            // The cooler label follows the same steps with the cooler description and the cooler
            // positions, and it also labels only the first connector of its pair.
            if (waterCoolerPositions != null)
            {
                // F is read again here instead of reusing the heater value. For a given unit both
                // reads give the same number.
                double waterCoolerPortDistance = specification.Construction == Construction.Horizontal ? specification.Data.ShapeDescription.HorizontalShape["F"] : specification.Data.ShapeDescription.VerticalShape["F"];
                string waterCoolerPortDescription = Helper.WaterPortDescription(specification.Data.Cooler);

                if (!string.IsNullOrEmpty(waterCoolerPortDescription))
                {
                    foreach (var waterOutlet in waterCoolerPositions)
                    {
                        var lineDimension = new Dimension1Data<Vector3>();
                        lineDimension.Tag = Helper.WaterPortsGroup;
                        lineDimension.Value = "2x" + waterCoolerPortDescription;
                        lineDimension.Positions.Add(new Dimension1Position<Vector3>(waterOutlet + entryDirection * waterCoolerPortDistance * 0.5, directions));
                        dimensionsData.Add(lineDimension);
                        break;
                    }

                }
            }
        }
        #endregion
        #region Node creations

        /// <summary>
        /// Creates 3D node.
        /// </summary>
        protected override ISceneNode<Vector3> CreateNode()
        {
            // The specification is cast as in AddDimensionsData. A specification of another type
            // gives null, and the Data access that follows throws.
            Specification specification = Specification as Specification;
            Data data = specification.Data;
            // shape is the one shape description that every size lookup in this method reads,
            // through its horizontal, under-the-roof, vertical and service-space tables.
            Data.Shape shape = data.ShapeDescription;

            // Every part built here becomes a child of this group, which is returned. Later steps
            // that move parts act on individual children, never on the group.
            GroupNode node = new GroupNode();
            double width, height, depth, flangeDiameter, flangeDepth, flangeOffset, flangeWidthSmall, flangeWidth, inletInputFlangeWidth, inletInputFlangeHeight, inletOutputFlangeWidth, inletOutputFlangeHeight, exhaustInputFlangeWidth, exhaustInputFlangeHeight, exhaustOutputFlangeWidth, exhaustOutputFlangeHeight, distanceFromEdge;
            // The same GetDimensions call is made in AddDimensionsData, so the casing and its
            // dimensions share one set of values. For units up to 1200 the rectangular sizes stay
            // 0, and for bigger units flangeDiameter stays 0.
            GetDimensions(specification, shape, out width, out height, out depth, out flangeDiameter, out flangeDepth, out flangeOffset, out flangeWidthSmall, out flangeWidth, out inletInputFlangeWidth, out inletInputFlangeHeight, out inletOutputFlangeWidth, out inletOutputFlangeHeight, out exhaustInputFlangeWidth, out exhaustInputFlangeHeight, out exhaustOutputFlangeWidth, out exhaustOutputFlangeHeight, out distanceFromEdge);

            Vector3 inletInputPosition, inletInputDirection, inletOutputPosition, inletOutputDirection, exhaustInputPosition, exhaustInputDirection, exhaustOutputPosition, exhaustOutputDirection, inletInputUp, inletOutputUp, exhaustInputUp, exhaustOutputUp;
            // The returned positions are already pushed out from the casing face by flangeDepth,
            // and the up vectors are derived from the final directions. The translations applied
            // to the flange nodes below take that push into account.
            GetFlangePositions(specification, width, height, depth, flangeDepth, flangeOffset, flangeWidthSmall, flangeWidth, distanceFromEdge, out inletInputPosition, out inletInputDirection, out inletOutputPosition, out inletOutputDirection, out exhaustInputPosition, out exhaustInputDirection, out exhaustOutputPosition, out exhaustOutputDirection, out inletInputUp, out inletOutputUp, out exhaustInputUp, out exhaustOutputUp);

            // Only rectangular flanges are resized. Round flanges (diameter > 0) ignore width and
            // height. The call must come after GetFlangePositions because it needs the output
            // directions.
            if (flangeDiameter <= 0)
            {
                // Example: a horizontal unit of size 1800 whose inlet output faces E1 gets a width
                // of 0.35 here, while an output facing E3 keeps the width E from the shape table.
                // Inputs are not passed through this check.
                CheckFlangeDimensions(inletOutputDirection, specification.Construction, specification.UnitSize, ref inletOutputFlangeWidth, ref inletOutputFlangeHeight);
                CheckFlangeDimensions(exhaustOutputDirection, specification.Construction, specification.UnitSize, ref exhaustOutputFlangeWidth, ref exhaustOutputFlangeHeight);
            }

            // The casing is centred on the origin, and every later position is relative to this
            // centre. The 0.01 bevels the edges.
            PolygonMesh mesh = LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.CreateCuboidWithSlantEdges(width / 2, height / 2, depth / 2, 0.01);

            // The casing mesh goes in first and is never transformed, so it stays centred on the
            // origin.
            GeometryNode<PolygonMesh> cuboid = Node3D(mesh);
            // The casing sets the bounding-box group used for the overall dimensions.
            Helper.SetBoundingBoxDimesionsGroup(cuboid, Helper.BoundingBoxGroup);
            node.Children.Add(cuboid);

            // FilterAccess decides which service-space distances are read: the plain S or R keys
            // when the filter is on the left side, and the keys ending in 2 otherwise. The same
            // value also sizes the extra filter space in the regulator code further down.
            FilterAccess filterAccess = specification.Value<FilterAccess>(Helper.FilterAccessProperty);
            // The service-space prism is extruded over L, centred on depth.
            double manipulationSpaceBoxDepth = shape.ManipulationSpace["L"] / 2;

            // Example: L 1.2 gives manipulationSpaceBoxDepth 0.6, so each prism runs from z -0.6
            // to z 0.6, 1.2 deep, whatever the casing depth.
            if (specification.Construction == Construction.Vertical)
            {
                // Filter access on the left uses S, otherwise S2. This sets how far the service
                // space reaches past the negative-X side.
                double filterAccessManipulationSpace = filterAccess == FilterAccess.FilterOnTheLeftSide ? shape.ManipulationSpace["S"] : shape.ManipulationSpace["S2"];
                // The outline is drawn in the XY plane and extruded along depth. It starts 0.15
                // below the shape height and rises to half of B + 0.8 - 0.15, covering the casing
                // and the area beside it.
                GeometryNode<ExtrudedGeometryVector> manipulationSpaceNode = Node3D(new ExtrudedGeometryVector(
                        new Polygon(new List<Vector3>()
                        {
                            new Vector3(-width / 2 - filterAccessManipulationSpace, -shape.VerticalShape["B"] / 2 - 0.15,
                                -manipulationSpaceBoxDepth),
                            new Vector3(-width / 2, -shape.VerticalShape["B"] / 2 - 0.15, -manipulationSpaceBoxDepth),
                            new Vector3(-width / 2, shape.VerticalShape["B"] / 2, -manipulationSpaceBoxDepth),
                            new Vector3(width / 2, shape.VerticalShape["B"] / 2, -manipulationSpaceBoxDepth),
                            new Vector3(width / 2, shape.ManipulationSpace["B"] / 2 + 0.8 - 0.15,
                                -manipulationSpaceBoxDepth),
                            new Vector3(-width / 2 - filterAccessManipulationSpace,
                                shape.ManipulationSpace["B"] / 2 + 0.8 - 0.15, -manipulationSpaceBoxDepth)
                        }.ToArray()), manipulationSpaceBoxDepth * 2, false),
                        Helper.CreateManipulationSpaceMaterial());

                // Each service-space node is tagged with the service-space group and put on its
                // own service-space layer. This keeps it apart from the casing group used for the
                // overall dimensions.
                Helper.SetBoundingBoxDimesionsGroup(manipulationSpaceNode, Helper.ManipulationSpaceGroup);
                manipulationSpaceNode.Layer = Helper.CreateManipulationSpaceLayer();
                node.Children.Add(manipulationSpaceNode);
            }
            else
            {
                // Horizontal service space uses R or R2 for its vertical reach and P for the
                // horizontal inset.
                double verticalDistance = filterAccess == FilterAccess.FilterOnTheLeftSide ? shape.ManipulationSpace["R"] : shape.ManipulationSpace["R2"];
                // The non-ceiling outline reads the vertical reach from this copy, and the ceiling
                // outline reads verticalDistance directly, so both use R or R2.
                double verticalDistanceForManipulationSpace = verticalDistance;
                // P is the inset on the negative-X side in both horizontal outlines. Example for a
                // non-ceiling unit: width 1.0, height 0.6, P 0.3 and R 0.2 give a lower edge at y
                // -0.45 from x -0.2 to 0.5, with the left strip stopping at y -0.25.
                double horizontalDistance = shape.ManipulationSpace["P"];
                double manipulationSpaceBoxWidth = shape.ManipulationSpace["L"];
                // Example for a ceiling unit: width 1.0, height 0.6, P 0.3 and R 0.2 give the
                // outline (-0.5, -0.3), (-0.5, 0.1), (-0.2, 0.1), (-0.2, 0.3), (0.5, 0.3), (0.5,
                // -0.3). The notch is therefore 0.3 wide and 0.2 deep.
                if (specification.ConstructionDesign == ConstructionDesign.CeilingDesign)
                {
                    // Ceiling units leave a notch P wide and R deep at the upper negative-X
                    // corner. The rest of the outline matches the casing in the XY plane.
                    GeometryNode<ExtrudedGeometryVector> manipulationSpaceNode = Node3D(new ExtrudedGeometryVector(
                            new Polygon(new List<Vector3>()
                            {
                                new Vector3(-width / 2, -height / 2, -manipulationSpaceBoxDepth),
                                new Vector3(-width / 2, height / 2 - verticalDistance, -manipulationSpaceBoxDepth),
                                new Vector3(-width / 2 + horizontalDistance, height / 2 - verticalDistance, -manipulationSpaceBoxDepth),
                                new Vector3(-width / 2 + horizontalDistance, height / 2, -manipulationSpaceBoxDepth),
                                new Vector3(width / 2, height / 2, -manipulationSpaceBoxDepth),
                                new Vector3(width / 2, -height / 2, -manipulationSpaceBoxDepth),
                            }.ToArray()), manipulationSpaceBoxDepth * 2, false),
                        Helper.CreateManipulationSpaceMaterial());
                    // The ceiling and non-ceiling nodes get the same group tag, layer and
                    // material. Only the outline differs.
                    Helper.SetBoundingBoxDimesionsGroup(manipulationSpaceNode, Helper.ManipulationSpaceGroup);
                    manipulationSpaceNode.Layer = Helper.CreateManipulationSpaceLayer();
                    node.Children.Add(manipulationSpaceNode);
                }
                else
                {
                    // Other horizontal units extend 0.15 below the casing. A block P wide and R
                    // high is added above that level at the negative-X side.
                    GeometryNode<ExtrudedGeometryVector> manipulationSpaceNode = Node3D(new ExtrudedGeometryVector(
                            new Polygon(new List<Vector3>()
                            {
                                new Vector3(-width / 2, height / 2, -manipulationSpaceBoxDepth),
                                new Vector3(width / 2, height / 2, -manipulationSpaceBoxDepth),
                                new Vector3(width / 2, -height / 2 - 0.15, -manipulationSpaceBoxDepth),
                                new Vector3(-width / 2 + horizontalDistance, -height / 2 - 0.15,
                                    -manipulationSpaceBoxDepth),
                                new Vector3(-width / 2 + horizontalDistance,
                                    -height / 2 - 0.15 + verticalDistanceForManipulationSpace, -manipulationSpaceBoxDepth),
                                new Vector3(-width / 2, -height / 2 - 0.15 + verticalDistanceForManipulationSpace,
                                    -manipulationSpaceBoxDepth),
                            }.ToArray()), manipulationSpaceBoxDepth * 2, false),
                        Helper.CreateManipulationSpaceMaterial());
                    Helper.SetBoundingBoxDimesionsGroup(manipulationSpaceNode, Helper.ManipulationSpaceGroup);
                    manipulationSpaceNode.Layer = Helper.CreateManipulationSpaceLayer();
                    node.Children.Add(manipulationSpaceNode);
                }
            }


            // The four flange nodes start null. Each of the three branches that follow assigns all
            // four, so the transforms below always have a node to work on.
            ISceneNode<Vector3> inletInputNode = null;
            ISceneNode<Vector3> inletOutputNode = null;
            ISceneNode<Vector3> exhaustInputNode = null;
            ISceneNode<Vector3> exhaustOutputNode = null;

            // Evo units take precedence over the round and rectangular choices. They always get
            // round inputs with rectangular outputs.
            if (specification.IsEvo)
            {

                // One Cylinder instance is shared by both input nodes. Each node is moved by its
                // own Transform call below.
                Cylinder flangeCylinder = new Cylinder(flangeDiameter, flangeDepth, true);
                inletInputNode = new GeometryNode<Cylinder>(flangeCylinder);
                exhaustInputNode = new GeometryNode<Cylinder>(flangeCylinder);

                // Evo units always use 0.35 x 0.29 output flanges, overwriting the sizes from
                // GetDimensions and CheckFlangeDimensions.
                exhaustOutputFlangeWidth = inletOutputFlangeWidth = 0.35;
                exhaustOutputFlangeHeight = inletOutputFlangeHeight = 0.29;

                // The Evo output frames are only 0.01 deep, thinner than the 0.063 round flanges,
                // and they use the sizes fixed just above.
                inletOutputNode = Node3D(CreateFlange(0.01, inletOutputFlangeWidth, inletOutputFlangeHeight));
                exhaustOutputNode = Node3D(CreateFlange(0.01, exhaustOutputFlangeWidth, exhaustOutputFlangeHeight));

                // Evo outputs are thin rectangular frames. The full flange depth is taken back
                // here, so the frame stays on the casing face instead of at the extended port
                // position that GetFlangePositions returned.
                inletOutputPosition += inletOutputDirection * -flangeDepth;
                // Example: with flangeDepth 0.063, an Evo output on the face z 0.5 facing E3 comes
                // back from GetFlangePositions at z 0.563 and is returned to z 0.5 here.
                exhaustOutputPosition += exhaustOutputDirection * -flangeDepth;
            }
            else if (flangeDiameter > 0)
            {
                // One cylinder is shared by all four port nodes.
                Cylinder exhaustCylinder = new Cylinder(flangeDiameter, flangeDepth, true);
                // The first Cylinder argument is the diameter and the second the length, so each
                // round flange is flangeDiameter across and flangeDepth long.
                inletInputNode = new GeometryNode<Cylinder>(exhaustCylinder);
                exhaustInputNode = new GeometryNode<Cylinder>(exhaustCylinder);
                exhaustOutputNode = new GeometryNode<Cylinder>(exhaustCylinder);
                inletOutputNode = new GeometryNode<Cylinder>(exhaustCylinder);
            }
            else
            {
                // Each rectangular flange takes its own size, because CheckFlangeDimensions may
                // have changed the outputs.
                inletInputNode = Node3D(CreateFlange(flangeDepth, inletInputFlangeWidth, inletInputFlangeHeight));
                // CheckFlangeDimensions may have set the output widths or heights to 0.35 or 0.4.
                // Outputs can therefore differ from the inputs, which keep the shape table sizes.
                inletOutputNode = Node3D(CreateFlange(flangeDepth, inletOutputFlangeWidth, inletOutputFlangeHeight));
                exhaustInputNode = Node3D(CreateFlange(flangeDepth, exhaustInputFlangeWidth, exhaustInputFlangeHeight));
                exhaustOutputNode = Node3D(CreateFlange(flangeDepth, exhaustOutputFlangeWidth, exhaustOutputFlangeHeight));
            }

            // Flange geometry is built facing E2: CreateFlange turns E3 onto E2, and the Cylinder
            // axis is used the same way. Rotating E2 to E3 and then E3 to the port direction
            // handles every axis, including E2-negated, without a degenerate single rotation. A
            // direction already equal to E2 skips both steps. Rotations must come before the
            // translation so they turn about the origin.
            if (!LorsaRa.Math.LinearAlgebra.Helper.VectorEqual(inletInputDirection, Vector3.E2, 1e-6))
            {
                // Example: a flange facing E3Negated is turned from E2 to E3 first and then from
                // E3 to E3Negated. A flange facing E1 is turned from E2 to E3 and then from E3 to
                // E1.
                inletInputNode.Transform(MatrixD3.Rotation(Vector3.E2, Vector3.E3, Vector3.Zero));
                inletInputNode.Transform(MatrixD3.Rotation(Vector3.E3, inletInputDirection, Vector3.Zero));
            }
            // The flange centre sits half its depth inside the port position. GetFlangePositions
            // already pulled input positions back by the full flangeDepth.
            inletInputNode.Transform(MatrixD3.Translation(inletInputPosition + inletInputDirection * (flangeDepth / 2)));

            // Inputs and non-Evo outputs end up centred just outside the face. Example: an inlet
            // input on the face z 0.5 facing E3Negated, with flangeDepth 0.063, arrives at z 0.563
            // and is translated to z 0.5315. A non-Evo output facing E3 at z 0.563 is also moved
            // to z 0.5315.
            if (!LorsaRa.Math.LinearAlgebra.Helper.VectorEqual(inletOutputDirection, Vector3.E2, 1e-6))
            {
                inletOutputNode.Transform(MatrixD3.Rotation(Vector3.E2, Vector3.E3, Vector3.Zero));
                inletOutputNode.Transform(MatrixD3.Rotation(Vector3.E3, inletOutputDirection, Vector3.Zero));
            }
            // Example: an Evo inlet output on the face z 0.5 facing E3, already pulled back to z
            // 0.5, is translated to z 0.505.
            if (specification.IsEvo)
            {
                // The Evo output frame is moved 0.005 off the face along its direction. Non-Evo
                // outputs are instead centred half a flange depth inside the port position.
                inletOutputNode.Transform(MatrixD3.Translation(inletOutputPosition + inletOutputDirection * 0.005));
            }
            else
            {
                inletOutputNode.Transform(MatrixD3.Translation(inletOutputPosition - inletOutputDirection * (flangeDepth / 2)));
            }

            // The exhaust input is rotated and translated exactly like the inlet input, half a
            // flange depth along its direction.
            if (!LorsaRa.Math.LinearAlgebra.Helper.VectorEqual(exhaustInputDirection, Vector3.E2, 1e-6))
            {
                exhaustInputNode.Transform(MatrixD3.Rotation(Vector3.E2, Vector3.E3, Vector3.Zero));
                exhaustInputNode.Transform(MatrixD3.Rotation(Vector3.E3, exhaustInputDirection, Vector3.Zero));
            }
            exhaustInputNode.Transform(MatrixD3.Translation(exhaustInputPosition + exhaustInputDirection * (flangeDepth / 2)));

            // The exhaust output gets the same two-step rotation as the other flanges when it does
            // not face E2.
            if (!LorsaRa.Math.LinearAlgebra.Helper.VectorEqual(exhaustOutputDirection, Vector3.E2, 1e-6))
            {
                exhaustOutputNode.Transform(MatrixD3.Rotation(Vector3.E2, Vector3.E3, Vector3.Zero));
                exhaustOutputNode.Transform(MatrixD3.Rotation(Vector3.E3, exhaustOutputDirection, Vector3.Zero));
            }
            // Example: an Evo exhaust output on the face z 0.5 facing E3 is translated to z 0.495,
            // while an Evo inlet output in the same spot goes to z 0.505.
            if (specification.IsEvo)
            {
                // This offset is opposite in sign to the Evo inlet output above.
                exhaustOutputNode.Transform(MatrixD3.Translation(exhaustOutputPosition - exhaustOutputDirection * 0.005));
            }
            else
            {
                exhaustOutputNode.Transform(MatrixD3.Translation(exhaustOutputPosition - exhaustOutputDirection * (flangeDepth / 2)));
            }

            // The flange nodes are added once they are placed. The ceiling rotation further down
            // still transforms these same node objects, so it acts on them after they are in the
            // group.
            node.Children.Add(inletInputNode);
            node.Children.Add(inletOutputNode);
            node.Children.Add(exhaustInputNode);
            node.Children.Add(exhaustOutputNode);

            // Water connectors are added before the ceiling rotation below and are never rotated.
            GenerateWaterConnections(specification, shape, node, width, height, depth);

            // Feet nodes are generated only if the Roof is not attached, or if we have the horizontal roof. Only special roof has feets nodes
            if (specification.Roof == null || (specification.Roof.Specification as AlvoNor.Products.G3.DuoventCompact2018.Roof.Specification).RoofType == Roof.RoofType.A)
            {
                // Horizontal ceiling units use flat feet with screws from this class. Other
                // horizontal units and vertical units use the static AddFeetNodes helper, except
                // big non-ceiling horizontal units, which use AddFeetNodesForBigUnit.
                if (specification.Construction == Construction.Horizontal)
                {
                    if (specification.ConstructionDesign == ConstructionDesign.CeilingDesign)
                    {
                        // Ceiling units get four flat feet. Units from size 1800 up also get two
                        // cross pillars of length J at depth K and K + M from the negative end,
                        // each with feet at both casing edges.
                        node.Children.Add(CreateHorizontalFeetNodes(specification, depth, width, height));
                        if (specification.UnitSize >= 1800)
                        {
                            // Example: depth 3.0, K 0.8 and M 1.2 put the first pillar at z -0.7
                            // and the second at z 0.5.
                            double topFeetOffset = -depth / 2 + shape.HorizontalShapeUnderTheRoof["K"];
                            double bottomFeetOffset = topFeetOffset + shape.HorizontalShapeUnderTheRoof["M"];
                            // Each pillar is J long across X, 0.04 high and 0.08 deep.
                            var pillar = new Cuboid(shape.HorizontalShapeUnderTheRoof["J"], 0.04, 0.08);
                            var pillarNode = Node3D(pillar);
                            // The pillars touch the bottom face at -height / 2. The dimensions in
                            // AddDimensionsData depend on this.
                            pillarNode.Transform(MatrixD3.Translation(0, -height / 2, topFeetOffset));
                            // One Cuboid backs both pillar nodes. Each node gets its own
                            // translation, so the pillars share their size and differ only in
                            // depth.
                            node.Children.Add(pillarNode);
                            pillarNode = Node3D(pillar);
                            pillarNode.Transform(MatrixD3.Translation(0, -height / 2, bottomFeetOffset));
                            node.Children.Add(pillarNode);
                            // Each pillar gets a 0.18 foot at both casing edges, at the same depth
                            // as the pillar, through the same foot generator used for the corner
                            // feet.
                            node.Children.Add(GenerateHorizontalFeet(new Vector3[]
                            {
                      new Vector3(width/2,-height/2,topFeetOffset),
                      new Vector3(-width/2,-height/2,topFeetOffset),
                      new Vector3(width/2,-height/2,bottomFeetOffset),
                      new Vector3(-width/2,-height/2,bottomFeetOffset),
                            } , 0.18));
                        }
                    }
                    else
                    {
                        if (specification.UnitSize < 1800)
                        {
                            // Feet are inset 0.036 in depth and 0.018 in width from the casing.
                            // NaN as the middle offset leaves out the middle foot for small units.
                            DuoventCompactDVTop2018.Model3DFactory.AddFeetNodes(depth - 0.036, width - 0.018, height, Double.NaN, node);
                        }
                        else
                        {
                            // Big standard horizontal units put a middle foot at depth 0.
                            AddFeetNodesForBigUnit(depth - 0.036, width - 0.018, height, 0, node);
                        }
                    }
                }
                else
                {
                    //Same with vertical construction
                    if (specification.UnitSize < 1800)
                    {
                        // Vertical units use AddFeetNodes for every size. NaN leaves out the
                        // middle foot below 1800, and from 1800 up the middle foot goes at depth
                        // 0. Unlike big non-ceiling horizontal units, they do not use
                        // AddFeetNodesForBigUnit.
                        DuoventCompactDVTop2018.Model3DFactory.AddFeetNodes(depth - 0.036, width - 0.018, height, Double.NaN, node);
                    }
                    else
                    {
                        DuoventCompactDVTop2018.Model3DFactory.AddFeetNodes(depth - 0.036, width - 0.018, height, 0, node);
                    }
                }
            }

            // Drains are centred 0.021 below the bottom face. That is half of the 0.042 cylinder,
            // so it hangs just beneath the casing.
            if (specification.Construction == Construction.Vertical)
            {
                // The drain cylinder is 0.019 across and 0.042 long, the same sizes that the drain
                // dimensions use in AddDimensionsData.
                Cylinder exhaustConnectorCylinder = new Cylinder(_waterExhaustDiameter, _waterExhaustHeight, true);
                Vector3[] waterOutletPositions;
                // The 1200 split matches the one in AddDimensionsData, so the drain labels point
                // at these drains.
                if (specification.UnitSize <= 1200)
                    waterOutletPositions = GetWaterExhaustPositionsVerticalSmall(width, height, depth, - 0.021, shape, specification.ConstructionDesign);
                else
                    waterOutletPositions = GetWaterExhaustPositionsVerticalBig(width, height, depth, - 0.021, shape, specification.ConstructionDesign);

                // Every node wraps the same drain cylinder and differs only by its translation.
                // The helpers return three positions, so three drains are drawn.
                foreach (var waterOutlet in waterOutletPositions)
                {
                    // The node gets no material, so the default is used.
                    IGeometryNode<Vector3> exhaustNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node(exhaustConnectorCylinder, null);
                    exhaustNode.Transform(MatrixD3.Translation(waterOutlet));
                    node.Children.Add(exhaustNode);
                }
            }
            else if (specification.Construction == Construction.Horizontal)
            {
                // Horizontal drains follow the vertical steps, using the horizontal helpers and
                // the same -0.021 offset.
                Cylinder exhaustConnectorCylinder = new Cylinder(_waterExhaustDiameter, _waterExhaustHeight, true);
                Vector3[] waterOutletPositions;                
                if (specification.UnitSize <= 1200)
                    waterOutletPositions = GetWaterExhaustPositionsHorizontalSmall(width, height, depth, - 0.021, shape, specification.ConstructionDesign);
                else
                    waterOutletPositions = GetWaterExhaustPositionsHorizontalBig(width, height, depth, - 0.021, shape, specification.ConstructionDesign);

                foreach (var waterOutlet in waterOutletPositions)
                {
                    IGeometryNode<Vector3> exhaustNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node(exhaustConnectorCylinder, null);
                    exhaustNode.Transform(MatrixD3.Translation(waterOutlet));
                    node.Children.Add(exhaustNode);
                }
            }

            // ContainsRegulator gives the regulator placement through its out value. Only
            // placement A passes the test that follows.
            RegulatorPlacement placement;
            if (Helper.ContainsRegulator(specification, out placement))
            {
                // Make regulator manipulation space only for inputs defined with second argument (Left or Right) as A (left), and regulator is not in external/outdoor design
                if (placement == RegulatorPlacement.A && !(specification.Regulator?.Specification is AlvoNor.Products.G9.MINIREG.Specification && specification.Value<bool>(Helper.ExteriorDesignProperty)))
                {
                    // Note K, M is insulation material
                    Cuboid regulatorCuboid = null;
                    // regulatorMatrix collects one translation per branch. A cuboid left null
                    // means no node is added.
                    MatrixD3 regulatorMatrix = MatrixD3.Identity;
                    // Vertical exterior units set no cuboid, because the inner test only handles
                    // non-exterior units, so no regulator node is added for them.
                    if (specification.Construction == Construction.Vertical)
                    {
                        if (!specification.Value<bool>(Helper.ExteriorDesignProperty))
                        {
                            // Sizes up to 500 put the box on a side face, 0.7 in from the negative
                            // end, sitting on the bottom edge.
                            if (specification.UnitSize <= 500)
                            {
                                // The pool box is 0.21 wide, 0.64 high and 0.6 deep. The other box
                                // is 0.12 wide, 0.66 high and 0.28 deep.
                                if (specification.Value<UnitDesign>(Helper.UnitDesignProperty) == UnitDesign.PoolDesign)
                                {
                                    regulatorCuboid = new Cuboid(0.21, 0.64, 0.6);
                                }
                                else
                                {
                                    regulatorCuboid = new Cuboid(0.12, 0.66, 0.28);
                                }

                                // Example: width 0.6 with the pool box gives x -0.3 - 0.105 =
                                // -0.405, so the box touches the negative-X face. Its depth centre
                                // is -depth / 2 + 0.4, so it spans from 0.1 to 0.7 in from the
                                // negative end.
                                if (placement == RegulatorPlacement.A)
                                {
                                    regulatorMatrix.Translate(new Vector3(-width / 2 - regulatorCuboid.HalfSize.Width, -height / 2 + regulatorCuboid.HalfSize.Height, -depth / 2 - regulatorCuboid.HalfSize.Depth + 0.7));
                                }
                                else
                                {
                                    regulatorMatrix.Translate(new Vector3(width / 2 + regulatorCuboid.HalfSize.Width, -height / 2 + regulatorCuboid.HalfSize.Height, -depth / 2 - regulatorCuboid.HalfSize.Depth + 0.7));

                                    // For the opposite placement, the filter service space is
                                    // added on the positive-X side. It is S or S2 wide, B high and
                                    // L deep, and centred on the casing.
                                    Cuboid filterManipulationSpaceCuboid = new Cuboid(new Size3(filterAccess == FilterAccess.FilterOnTheLeftSide ? shape.ManipulationSpace["S"] : shape.ManipulationSpace["S2"], //width
                                                                                                shape.ManipulationSpace["B"], //height
                                                                                                shape.ManipulationSpace["L"] //depth
                                                                                                ));
                                    // The filter service space is a separate node with its own tag
                                    // and layer, so it belongs to the service-space group that the
                                    // service-space label is grouped with.
                                    GeometryNode<Cuboid> filterManipulationSpaceNode = Node3D(filterManipulationSpaceCuboid, Helper.CreateManipulationSpaceMaterial());
                                    Helper.SetBoundingBoxDimesionsGroup(filterManipulationSpaceNode, Helper.ManipulationSpaceGroup);
                                    // Example: S 0.6 and width 0.6 put the centre at x 0.3 + 0.3 =
                                    // 0.6, so the box starts at the positive-X face.
                                    filterManipulationSpaceNode.Transform(MatrixD3.Translation(width / 2 + filterManipulationSpaceCuboid.HalfSize.Width, 0, 0));
                                    filterManipulationSpaceNode.Layer = Helper.CreateManipulationSpaceLayer();
                                    node.Children.Add(filterManipulationSpaceNode);

                                }
                            }
                            else
                            {
                                // Larger vertical units put the box on top. The yOffsetFromBottom
                                // default of 1.36 is its depth offset from the chosen end. Sizes
                                // 500 to 1200 set that offset, and from 3000 up an X shift is set
                                // instead, growing by 0.05 per size step.
                                double xOffset = 0.0;
                                double yOffsetFromBottom = 1.36;
                                // Example: size 800 uses a depth offset of 0.75 and no X shift,
                                // while size 4200 keeps 1.36 and shifts the box 0.1 along X. Sizes
                                // not listed keep both defaults.
                                if (specification.UnitSize == 500)
                                    yOffsetFromBottom = 0.7;
                                else if (specification.UnitSize == 800)
                                    yOffsetFromBottom = 0.75;
                                else if (specification.UnitSize == 1200)
                                    yOffsetFromBottom = 0.85;
                                else if (specification.UnitSize == 3000)
                                    xOffset = 0.05;
                                else if (specification.UnitSize == 4200)
                                    xOffset = 0.1;
                                else if (specification.UnitSize == 5100)
                                    xOffset = 0.15;
                                else if (specification.UnitSize == 6000)
                                    xOffset = 0.2;
                                else if (specification.UnitSize == 6900)
                                    xOffset = 0.25;
                                else if (specification.UnitSize == 7800)
                                    xOffset = 0.3;

                                // Example: the standard 0.28 x 0.12 x 0.66 box on a unit of depth
                                // 2.0 and size 800, with a plain configuration, gets z -1.0 + 0.33
                                // + 0.75 = 0.08 and y height / 2 + 0.06, so it rests on the top
                                // face.
                                if (specification.Value<UnitDesign>(Helper.UnitDesignProperty) == UnitDesign.PoolDesign)
                                {
                                    regulatorCuboid = new Cuboid(0.6, 0.21, 0.64);
                                    // Pool design always uses the centred, wider box.
                                    xOffset = 0.0;
                                }
                                else
                                {
                                    regulatorCuboid = new Cuboid(0.28, 0.12, 0.66);
                                }

                                // Members declared after P, the "2" variants, measure from the
                                // positive depth end. The others measure from the negative end.
                                if (specification.FlangeConfiguration > TypeOfFlangeConfiguration.P)
                                    regulatorMatrix.Translate(new Vector3(xOffset, height / 2 + regulatorCuboid.HalfSize.Height, depth / 2 - regulatorCuboid.HalfSize.Depth - yOffsetFromBottom));
                                else
                                    regulatorMatrix.Translate(new Vector3(xOffset, height / 2 + regulatorCuboid.HalfSize.Height, -depth / 2 + regulatorCuboid.HalfSize.Depth + yOffsetFromBottom));
                            }
                        }
                    }
                    else //HORIZONTAL
                    {
                        // Exterior and pool horizontal units mount the box 0.05 off a side face.
                        // Pool design aligns it with the top, and other units sit it 0.1 above the
                        // bottom, or centre it from size 5100 up.
                        if (specification.Value<bool>(Helper.ExteriorDesignProperty) || specification.Value<UnitDesign>(Helper.UnitDesignProperty) == UnitDesign.PoolDesign)
                        {
                            // The depth offset is 0.7, 0.75 or 0.85 for sizes 500, 800 and 1200,
                            // and 1.0 for every other size.
                            double yOffsetFromBottom = 0.0;
                            if (specification.UnitSize == 500)
                                yOffsetFromBottom = 0.7;
                            else if (specification.UnitSize == 800)
                                yOffsetFromBottom = 0.75;
                            else if (specification.UnitSize == 1200)
                                yOffsetFromBottom = 0.85;
                            else
                                yOffsetFromBottom = 1.0;

                            // This box is 0.21 wide, 0.6 high and 0.64 deep for both exterior and
                            // pool units.
                            regulatorCuboid = new Cuboid(0.21, 0.6, 0.64);
                            double yOffset;
                            if (specification.Value<UnitDesign>(Helper.UnitDesignProperty) == UnitDesign.PoolDesign)
                            {
                                // Pool design puts the top of the box level with the top of the
                                // casing. Example: height 1.0 gives y 0.5 - 0.3 = 0.2.
                                yOffset = height / 2 - regulatorCuboid.HalfSize.Height;
                            }
                            else
                            {
                                // Example: height 1.0 gives y -0.5 + 0.3 + 0.1 = -0.1, so the
                                // bottom of the box is 0.1 above the casing bottom.
                                yOffset = -height / 2 + regulatorCuboid.HalfSize.Height + 0.1;
                                if (specification.UnitSize >= 5100)
                                    yOffset = 0;
                            }

                            // Here placement A puts the box on the positive-X side, while the
                            // vertical side-face case puts A on the negative-X side.
                            if (placement == RegulatorPlacement.A)
                            {
                                // Example: width 1.0 gives x 0.5 + 0.105 + 0.05 = 0.655, so the
                                // box stands 0.05 off the face.
                                regulatorMatrix.Translate(new Vector3(width / 2 + regulatorCuboid.HalfSize.Width + 0.05, yOffset, -depth / 2 + regulatorCuboid.HalfSize.Depth + yOffsetFromBottom));
                            }
                            else
                            {
                                regulatorMatrix.Translate(new Vector3(-width / 2 - regulatorCuboid.HalfSize.Width - 0.05, yOffset, -depth / 2 + regulatorCuboid.HalfSize.Depth + yOffsetFromBottom));
                            }
                        }
                        else
                        {
                            // Standard horizontal units put a 0.66-deep box on a side face. Up to
                            // size 3000 it lies flat, and above that it stands upright 0.1 above
                            // the bottom. Size 500 adds a 0.1215 side gap.
                            double xOffset = 0.0;
                            // zOffset is a gap across the width, and it is added to the width
                            // coordinate below.
                            double zOffset = specification.UnitSize == 500 ? 0.1215 : 0.0;
                            double yOffsetFromBorder = 0.0;
                            if (specification.UnitSize == 500)
                                yOffsetFromBorder = 0.7;
                            else if (specification.UnitSize == 800)
                                yOffsetFromBorder = 0.75;
                            else if (specification.UnitSize == 1200)
                                yOffsetFromBorder = 0.85;
                            else
                                yOffsetFromBorder = 1.0;

                            double zOffset1 = 0;
                            double yOffset = 0;
                            double xOffset1 = 0;
                            // Up to size 3000 the box is 0.12 wide, 0.28 high and 0.66 deep, and
                            // yOffset stays 0. Above 3000 its height and depth trade places to
                            // 0.66 and 0.28.
                            if (specification.UnitSize <= 3000)
                            {
                                regulatorCuboid = new Cuboid(0.12, 0.28, 0.66);
                                // The standard design measures from the negative depth end, and
                                // other designs from the positive end.
                                if (specification.ConstructionDesign == ConstructionDesign.StandardDesign)
                                    xOffset1 = -depth / 2 + regulatorCuboid.HalfSize.Depth + yOffsetFromBorder;
                                else
                                    xOffset1 = depth / 2 - regulatorCuboid.HalfSize.Depth - yOffsetFromBorder;
                                // Example: size 500 and width 1.0 give 0.5 + 0.06 + 0.1215 =
                                // 0.6815 for placement A, and the negative of that otherwise.
                                if (placement == RegulatorPlacement.A)
                                {
                                    zOffset1 = width / 2 + regulatorCuboid.HalfSize.Width + zOffset;
                                }
                                else
                                {
                                    zOffset1 = -width / 2 - regulatorCuboid.HalfSize.Width - zOffset;
                                }
                            }
                            else
                            {
                                regulatorCuboid = new Cuboid(0.12, 0.66, 0.28);
                                // Example: height 1.0 gives -0.5 + 0.33 + 0.1 = -0.07, so the
                                // bottom of the upright box sits 0.1 above the casing bottom.
                                yOffset = -height / 2 + regulatorCuboid.HalfSize.Height + 0.1;
                                if (specification.ConstructionDesign == ConstructionDesign.StandardDesign)
                                    xOffset1 = -depth / 2 + regulatorCuboid.HalfSize.Depth + yOffsetFromBorder;
                                else
                                    xOffset1 = depth / 2 - regulatorCuboid.HalfSize.Depth - yOffsetFromBorder;
                                if (placement == RegulatorPlacement.A)
                                {
                                    zOffset1 = width / 2 + regulatorCuboid.HalfSize.Width + zOffset;
                                }
                                else
                                {
                                    zOffset1 = -width / 2 - regulatorCuboid.HalfSize.Width - zOffset;
                                }
                            }

                            // From 5100 up the box is centred in height. Up to 3000 yOffset is
                            // already 0.
                            if (specification.UnitSize >= 5100)
                            {
                                yOffset = 0;
                            }

                            // The results are copied back into xOffset and zOffset before they are
                            // placed in the vector.
                            xOffset = xOffset1;
                            zOffset = zOffset1;

                            // xOffset1 is a depth value and zOffset1 a width value. They are
                            // swapped into the X and Z slots here.
                            regulatorMatrix.Translate(new Vector3(zOffset, yOffset, xOffset));
                        }
                    }

                    // A null cuboid, as left by vertical exterior units, means no regulator node
                    // is added.
                    if (regulatorCuboid != null)
                    {
                        GeometryNode<Cuboid> regulatorNode = Node3D(regulatorCuboid);
                        // The regulator node is put in the MaRBoxGroup bounding-box group, not in
                        // the service-space group.
                        Helper.SetBoundingBoxDimesionsGroup(regulatorNode, Helper.MaRBoxGroup);
                        // All placement steps above were collected in regulatorMatrix, and the
                        // node receives them in one transform.
                        regulatorNode.Transform(regulatorMatrix);
                        node.Children.Add(regulatorNode);
                    }
                }
            }

            // Ceiling units turn the four flange nodes and their port positions and directions a
            // half turn about the vertical axis. This has to happen after the flange nodes are
            // placed and before the orientations are written into the port data below. Up vectors
            // are not rotated, because a half turn about E2 leaves E2 unchanged. Casing, water
            // connections, feet and regulator are not rotated here.
            if (specification.Construction == Construction.Horizontal && specification.ConstructionDesign == ConstructionDesign.CeilingDesign)
            {
                // Example: a port at (0.3, 0, 0.9) facing E3 becomes (-0.3, 0, -0.9) facing
                // E3Negated.
                var rotationMatrix = MatrixD3.Rotation(Vector3.E2, Math.PI);
                rotationMatrix.TransformPoint(ref inletInputPosition);
                rotationMatrix.TransformPoint(ref inletOutputPosition);
                rotationMatrix.TransformPoint(ref exhaustInputPosition);
                rotationMatrix.TransformPoint(ref exhaustOutputPosition);
                rotationMatrix.TransformVector(ref inletInputDirection);
                rotationMatrix.TransformVector(ref inletOutputDirection);
                rotationMatrix.TransformVector(ref exhaustInputDirection);
                rotationMatrix.TransformVector(ref exhaustOutputDirection);
                // The nodes already carry their flange rotation and translation. This rotation is
                // applied on top and turns them about the origin to the rotated port positions
                // computed above.
                inletInputNode.Transform(rotationMatrix);
                inletOutputNode.Transform(rotationMatrix);
                exhaustInputNode.Transform(rotationMatrix);
                exhaustOutputNode.Transform(rotationMatrix);
            }

            if (specification.Construction == Construction.Horizontal)
            {
                // Decorations are picked by construction only, so the ceiling design does not
                // change them.
                GenerateDecorsForHorizontalUnits(shape, width, height, depth, node, specification.FlangeConfiguration);
            }
            else
            {
                GenerateDecorsForVerticalUnits(shape, width, height, depth, node, specification.FlangeConfiguration);
            }

            #region Add orientation info into port data.
            // Orientations has Position and In and Up direction information. 

            // Recirculation
            data.RoofMountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0.0, height / 2, 0.0), Vector3.E2);
            // INLET INPUT
            data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(inletOutputPosition, inletOutputDirection, inletOutputUp, true);
            // All four air port orientations use the positions and directions after any ceiling
            // rotation, so the stored data matches the drawn flanges.
            data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(exhaustInputPosition, exhaustInputDirection, exhaustInputUp, true);
            data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(inletInputPosition, inletInputDirection, inletInputUp, true);
            data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(exhaustOutputPosition, exhaustOutputDirection, exhaustOutputUp, true);
            #endregion
            // This must run after the port orientations are stored. The last argument turns on the
            // extra branch handling when the unit has circulation or air mixing.
            Helper.GenerateInletOutletBranchLinePoints(data.AirInletInputPortData, data.AirInletOutputPortData, data.AirExhaustInputPortData, data.AirExhaustOutputPortData, node, Helper.HasCirculation(specification) || Helper.HasAirMixing(specification));

            return node;

        }

        /// <summary>
        /// The cylinders are placed at the positions from GenerateWaterConnectionsPositions, the
        /// same positions the water labels use, so labels and connectors line up.
        /// </summary>
        private static void GenerateWaterConnections(Specification specification, Data.Shape shape, GroupNode node, double width, double height, double depth)
        {
            Vector3[] waterHeaterPositions, waterCoolerPositions;

            // A null array means no connector of that kind. Both arrays can be null when the unit
            // has neither coil.
            GenerateWaterConnectionsPositions(specification, shape, width, height, depth, out waterHeaterPositions, out waterCoolerPositions);

            // The cylinder length equals shape F. Its diameter is always 0.0256.
            double diameter = specification.Construction == Construction.Horizontal ? shape.HorizontalShape["F"] : shape.VerticalShape["F"];

            // One Cylinder serves every connector node. It is rotated once for horizontal units
            // before any node uses it, and each node then gets only a translation.
            Cylinder waterConnectorCylinder = new Cylinder(0.0256, diameter, true);

            if (specification.Construction == Construction.Horizontal)
            {
                // The cylinder axis starts along E2, which suits the top face of vertical units.
                // Horizontal units turn it onto E1 so it comes out of the side face.
                waterConnectorCylinder.Transform(MatrixD3.RotationFromE2(Vector3.E1));
            }

            // The heater uses the air-outlet material and the cooler the air-inlet material, so
            // warm and cold circuits look different.
            SurfaceMaterial<Vector3> waterHeaterMaterial = Helper.CreateModelAirOutletMaterial(1.5, true);

            SurfaceMaterial<Vector3> waterCoolerMaterial = Helper.CreateModelAirInletMaterial(1.5, true);

            // After a swap in GenerateWaterConnectionsPositions, the heater material goes to
            // positions that were computed with the cooler offset, and the other way round.
            if (waterHeaterPositions != null)
                foreach (var waterInlet in waterHeaterPositions)
                {
                    GeometryNode<Cylinder> waterConnectorNode = Node3D(waterConnectorCylinder, waterHeaterMaterial);
                    waterConnectorNode.Transform(MatrixD3.Translation(waterInlet));
                    node.Children.Add(waterConnectorNode);
                }

            if (waterCoolerPositions != null)
                foreach (var waterOutlet in waterCoolerPositions)
                {
                    GeometryNode<Cylinder> waterConnectorNode = Node3D(waterConnectorCylinder, waterCoolerMaterial);
                    waterConnectorNode.Transform(MatrixD3.Translation(waterOutlet));
                    node.Children.Add(waterConnectorNode);
                }
        }

        /// <summary>
        /// Gets the service water connections positions.
        /// </summary>
        /// <param name="specification">The specification.</param>
        /// <param name="shape">The shape.</param>
        /// <param name="width">Width of the given cuboid.</param>
        /// <param name="height">Height of the given cuboid.</param>
        /// <param name="depth">Depth of the given cuboid.</param>
        /// <param name="waterHeaterPositions">The water inlet positions.</param>
        /// <param name="waterCoolerPositions">The water outlet positions.</param>
        private static void GenerateWaterConnectionsPositions(
            Specification specification,
            Data.Shape shape,
            double width, double height, double depth,
            out Vector3[] waterHeaterPositions, out Vector3[] waterCoolerPositions)
        {
            // Only a water heater gets connectors. Any cooler counts.
            bool hasHeater = specification.Data.Heater != null && specification.Data.Heater.Specification is AlvoNor.Products.G3.DuoventCompact2018.Heater.Water.Specification;
            // A heater of another type makes hasHeater false, while any non-null cooler makes
            // hasCooler true.
            bool hasCooler = specification.Data.Cooler != null;
            // Both outputs start null and stay null when neither coil qualifies. Callers skip null
            // arrays.
            waterHeaterPositions = waterCoolerPositions = null;
            // The depth offset of each coil is depth / 4.5. Its sign is set by PlacementRatio and,
            // for ceiling units, also by placement.
            double distanceFactor = 4.5;
            if (hasHeater || hasCooler)
            {
                double diameter = specification.Construction == Construction.Horizontal ? shape.HorizontalShape["F"] : shape.VerticalShape["F"];

                Cylinder waterConnectorCylinder = new Cylinder(0.0256, diameter, true);

                if (specification.Construction == Construction.Horizontal)
                {
                    double placement = 1.0;
                    // (width + F) / 2 puts the connector centre half its length outside the side
                    // face, so it starts on the face. Example: width 1.0 and F 0.1 give 0.55, so
                    // the connector spans 0.5 to 0.6.
                    double positionDiameter = (width + diameter) / 2;
                    if (specification.ConstructionDesign == ConstructionDesign.CeilingDesign)
                    {
                        // Ceiling units mirror the depth position, because their flange layout is
                        // turned a half turn.
                        placement = -1.0;
                    }

                    double flangeConfigurationPlacement;

                    // PlacementRatio gives -1 for configurations declared before D2 and +1 for D2
                    // and later.
                    flangeConfigurationPlacement = PlacementRatio(specification.FlangeConfiguration);

                    if (hasHeater)
                    {
                        // The two connectors of each coil sit at ±height / 5. Their depth is depth
                        // / 4.5 toward the end picked by PlacementRatio. Example: depth 1.8 gives
                        // 0.4 from the centre.
                        waterHeaterPositions = new Vector3[]
                        {
                            new Vector3 (positionDiameter, height / 5.0, depth / distanceFactor * flangeConfigurationPlacement * placement),
                            new Vector3 (positionDiameter, -height / 5.0, depth / distanceFactor * flangeConfigurationPlacement * placement)
                        };
                    }
                    // The cooler pair sits one connector length F nearer the negative depth end
                    // than the heater pair. Example: depth 1.8, F 0.1, placement 1 and ratio 1 put
                    // the heater at z 0.4 and the cooler at z 0.3. With ratio -1 they are at -0.4
                    // and -0.5.
                    if (hasCooler)
                    {
                        waterCoolerPositions = new Vector3[]
                        {
                            new Vector3 (positionDiameter, height / 5.0, depth * placement/ distanceFactor * flangeConfigurationPlacement - diameter),
                            new Vector3 (positionDiameter, -height / 5.0, depth * placement/ distanceFactor * flangeConfigurationPlacement - diameter)
                        };
                    }
                }
                else
                {
                    // Vertical units do not use placement here, so only PlacementRatio sets the
                    // sign of the depth offset.
                    double flangeConfigurationPlacement;
                    flangeConfigurationPlacement = PlacementRatio(specification.FlangeConfiguration);

                    if (hasHeater)
                    {
                        // Vertical connectors stand on the top face at y (height + F) / 2 and sit
                        // at x ±width / 5. Example: width 1.0, height 0.8 and F 0.1 give x ±0.2
                        // and y 0.45.
                        waterHeaterPositions = new Vector3[]
                        {
                            new Vector3 (width / 5.0, (height + diameter) / 2, flangeConfigurationPlacement * depth / distanceFactor),
                            new Vector3 (-width / 5.0, (height + diameter) / 2, flangeConfigurationPlacement* depth / distanceFactor),
                    };
                    }
                    if (hasCooler)
                    {
                        // The cooler pair lists -X before +X and sits F nearer the negative depth
                        // end than the heater pair.
                        waterCoolerPositions = new Vector3[]
                        {
                        new Vector3 (-width / 5.0, (height + diameter) / 2, flangeConfigurationPlacement * depth / distanceFactor - diameter),
                        new Vector3 (width / 5.0, (height + diameter) / 2, flangeConfigurationPlacement* depth / distanceFactor - diameter),
                        };
                    }
                }
            }

            // When the cooler comes before the heater, the two position sets trade places, so the
            // materials and labels follow the coil order. Nothing is swapped when only one coil is
            // present.
            if (waterHeaterPositions != null && waterCoolerPositions != null)
                if (Helper.IsCoolerBeforeHeater(specification.Data))
                {
                    LorsaRa.Common.Helper.Swap(ref waterHeaterPositions, ref waterCoolerPositions);
                }

        }

        /// <summary>
        /// This returns three drain points along the depth at X1, X1 + X2 and X1 + X2 + X3 from the
        /// negative end, on the width centre. The offset argument sets the height below the bottom
        /// face.
        /// </summary>
        private Vector3[] GetWaterExhaustPositionsVerticalSmall(double width, double height, double depth, double verticalOffset, Data.Shape shape, ConstructionDesign constructionDesign)
        {
            // Example: height 1.0, depth 2.0, offset -0.042, X1 0.3, X2 0.5 and X3 0.4 give drains
            // at y -0.542 and z -0.7, -0.2 and 0.2.
            Vector3[] result = new Vector3[3];

            result[0] = new Vector3(0, -height * 0.5 + verticalOffset, -depth / 2 + shape.VerticalShape["X1"]);
            result[1] = new Vector3(0, -height * 0.5 + verticalOffset, -depth / 2 + shape.VerticalShape["X1"] + shape.VerticalShape["X2"]);
            result[2] = new Vector3(0, -height * 0.5 + verticalOffset, -depth / 2 + shape.VerticalShape["X1"] + shape.VerticalShape["X2"] + shape.VerticalShape["X3"]);


            return result;
        }

        private Vector3[] GetWaterExhaustPositionsVerticalBig(double width, double height, double depth, double verticalOffset, Data.Shape shape, ConstructionDesign constructionDesign)
        {
            // The depth steps match the small variant. Only the X position differs.
            Vector3[] result = new Vector3[3];

            // Big vertical units move the drains 0.157 in from the negative-X edge.
            double flangeOffset = -width / 2 + 0.157;

            // Example: width 0.8 gives x -0.4 + 0.157 = -0.243 for all three drains.
            result[0] = new Vector3(flangeOffset, -height * 0.5 + verticalOffset, -depth / 2 + shape.VerticalShape["X1"]);
            result[1] = new Vector3(flangeOffset, -height * 0.5 + verticalOffset, -depth / 2 + shape.VerticalShape["X1"] + shape.VerticalShape["X2"]);
            result[2] = new Vector3(flangeOffset, -height * 0.5 + verticalOffset, -depth / 2 + shape.VerticalShape["X1"] + shape.VerticalShape["X2"] + shape.VerticalShape["X3"]);

            return result;
        }

        private Vector3[] GetWaterExhaustPositionsHorizontalSmall(double width, double height, double depth, double verticalOffset, Data.Shape shape, ConstructionDesign constructionDesign)
        {
            Vector3[] waterOutletPositions = new Vector3[3];

            // Ceiling units read the under-the-roof shape. Its X1 also sets the inset from both
            // side edges.
            UniversalShapeDescription shapeDescription = constructionDesign == ConstructionDesign.CeilingDesign ? shape.HorizontalShapeUnderTheRoof : shape.HorizontalShape;

            // Shapes without X21 use the earlier layout, which always reads the standard
            // horizontal shape.
            if (!shapeDescription.Contains("X21"))
                return GetWaterExhaustPositionsHorizontalSmallOld(width, height, depth, verticalOffset, shape, constructionDesign);

            // Example: width 1.0 and X1 0.2 give -0.3 and 0.3. Ceiling units swap them to 0.3 and
            // -0.3.
            double flangeOffset = -width / 2 + shapeDescription["X1"];
            double flangeOffset2 = width / 2 - shapeDescription["X1"];
            if (constructionDesign == ConstructionDesign.CeilingDesign)
            {
                // The ceiling design mirrors the unit, so the two side insets trade places.
                LorsaRa.Common.Helper.Swap(ref flangeOffset, ref flangeOffset2);
            }

            if (constructionDesign == ConstructionDesign.CeilingDesign)
            {
                // In ceiling units, the second and third drains use X21 and X31 instead of X2 and
                // X3.
                waterOutletPositions[0] = new Vector3(flangeOffset, -height * 0.5 + verticalOffset, -depth / 2 + shapeDescription["X2"]);
                // Example for a ceiling unit: depth 2.0, X2 0.4, X21 0.6 and X31 0.5 give z -0.6
                // on the first side, and z -0.4 and 0.1 on the second.
                waterOutletPositions[1] = new Vector3(flangeOffset2, -height * 0.5 + verticalOffset, -depth / 2 + shapeDescription["X21"]);
                waterOutletPositions[2] = new Vector3(flangeOffset2, -height * 0.5 + verticalOffset, -depth / 2 + shapeDescription["X21"] + shapeDescription["X31"]);

            }
            else
            {
                // The first two drains share depth X2 on opposite sides, and the third is X3
                // further along on the second side. Example: depth 2.0, X2 0.4 and X3 0.5 give z
                // -0.6, -0.6 and -0.1.
                waterOutletPositions[0] = new Vector3(flangeOffset, -height * 0.5 + verticalOffset, -depth / 2 + shapeDescription["X2"]);
                waterOutletPositions[1] = new Vector3(flangeOffset2, -height * 0.5 + verticalOffset, -depth / 2 + shapeDescription["X2"]);
                waterOutletPositions[2] = new Vector3(flangeOffset2, -height * 0.5 + verticalOffset, -depth / 2 + shapeDescription["X2"] + shapeDescription["X3"]);
            }

            return waterOutletPositions;
        }

        private Vector3[] GetWaterExhaustPositionsHorizontalBig(double width, double height, double depth, double verticalOffset, Data.Shape shape, ConstructionDesign constructionDesign)
        {
            Vector3[] waterOutletPositions = new Vector3[3];

            // Big horizontal units place drains 0.157 in from each side edge.
            double flangeOffset = width / 2 - 0.157;
            double flangeOffset2 = -width / 2 + 0.157;

            if (constructionDesign == ConstructionDesign.CeilingDesign)
            {
                LorsaRa.Common.Helper.Swap(ref flangeOffset, ref flangeOffset2);

                // Example: depth 3.0, X1 0.4 and X2 0.6 put the first ceiling drain at z -1.1 and
                // the second at z 0.9, both on the swapped first side.
                waterOutletPositions[0] = new Vector3(flangeOffset, -height * 0.5 + verticalOffset, -depth / 2 + shape.HorizontalShapeUnderTheRoof["X1"]);
                // In ceiling units the second drain is measured from the positive depth end. The
                // standard layout measures it from the negative end (X1 + X2).
                waterOutletPositions[1] = new Vector3(flangeOffset, -height * 0.5 + verticalOffset, depth / 2 - shape.HorizontalShapeUnderTheRoof["X2"]);
                waterOutletPositions[2] = new Vector3(flangeOffset2, -height * 0.5 + verticalOffset, -depth / 2 + shape.HorizontalShapeUnderTheRoof["X3"]);
            }
            else
            {
                // Example: depth 3.0, X1 0.4, X2 0.6 and X3 0.5 give z -1.1 and -0.5 on the +X
                // side, and z -1.0 on the -X side.
                waterOutletPositions[0] = new Vector3(flangeOffset, -height * 0.5 + verticalOffset, -depth / 2 + shape.HorizontalShape["X1"]);
                waterOutletPositions[1] = new Vector3(flangeOffset, -height * 0.5 + verticalOffset, -depth / 2 + shape.HorizontalShape["X1"] + shape.HorizontalShape["X2"]);
                waterOutletPositions[2] = new Vector3(flangeOffset2, -height * 0.5 + verticalOffset, -depth / 2 + shape.HorizontalShape["X3"]);
            }

            return waterOutletPositions;
        }

        private Vector3[] GetWaterExhaustPositionsHorizontalSmallOld(double width, double height, double depth, double verticalOffset, Data.Shape shape, ConstructionDesign constructionDesign)
        {
            Vector3[] waterOutletPositions = new Vector3[3];

            // This follows the layout of the non-ceiling branch in the small horizontal helper but
            // always reads HorizontalShape, even for ceiling units. The ceiling case differs only
            // by the side swap.
            double flangeOffset = -width / 2 + shape.HorizontalShape["X1"];
            double flangeOffset2 = width / 2 - shape.HorizontalShape["X1"];

            if (constructionDesign == ConstructionDesign.CeilingDesign)
            {
                LorsaRa.Common.Helper.Swap(ref flangeOffset, ref flangeOffset2);
            }

            // Example: width 1.0, depth 2.0, X1 0.2, X2 0.4 and X3 0.5 on a non-ceiling unit give
            // drains at (-0.3, z -0.6), (0.3, z -0.6) and (0.3, z -0.1).
            waterOutletPositions[0] = new Vector3(flangeOffset, -height * 0.5 + verticalOffset, -depth / 2 + shape.HorizontalShape["X2"]);
            waterOutletPositions[1] = new Vector3(flangeOffset2, -height * 0.5 + verticalOffset, -depth / 2 + shape.HorizontalShape["X2"]);
            waterOutletPositions[2] = new Vector3(flangeOffset2, -height * 0.5 + verticalOffset, -depth / 2 + shape.HorizontalShape["X2"] + shape.HorizontalShape["X3"]);

            return waterOutletPositions;
        }

        /// <summary>
        /// Sets the casing size and the flange sizes for CreateNode and AddDimensionsData from the
        /// shape table picked by construction, design and size. Every out value is assigned on
        /// every path: width, height, depth, flangeDepth and flangeOffset in each branch, the rest
        /// preset to 0, and flangeWidth at the end. Round-flange units up to 1200 get flangeDepth
        /// 0.063 and a diameter, and bigger units get flangeDepth 0.001 and per-port widths and
        /// heights.
        /// </summary>
        public static void GetDimensions(Specification specification, Data.Shape shape, out double width, out double height, out double depth, out double flangeDiameter, out double flangeDepth, out double flangeOffset, out double flangeWidthSmall, out double flangeWidth, out double inletInputFlangeWidth, out double inletInputFlangeHeight, out double inletOutputFlangeWidth, out double inletOutputFlangeHeight, out double exhaustInputFlangeWidth, out double exhaustInputFlangeHeight, out double exhaustOutputFlangeWidth, out double exhaustOutputFlangeHeight, out double distanceFromEdge)
        {
            // Only round-flange sizes (up to 1200) set flangeDiameter, and only bigger sizes set
            // per-port widths and heights. Values that a branch does not set stay 0, and callers
            // use flangeDiameter > 0 to tell the two kinds apart.
            flangeDiameter = 0.0;
            flangeWidthSmall = 0.0;
            inletInputFlangeWidth = 0.0;
            inletInputFlangeHeight = 0.0;
            inletOutputFlangeWidth = 0.0;
            inletOutputFlangeHeight = 0.0;
            exhaustInputFlangeWidth = 0.0;
            exhaustInputFlangeHeight = 0.0;
            exhaustOutputFlangeWidth = 0.0;
            exhaustOutputFlangeHeight = 0.0;
            distanceFromEdge = 0.0;
            // Horizontal units read the standard table for the standard design and the
            // under-the-roof table for every other design. Vertical units always read the vertical
            // table.
            if (specification.Construction == Construction.Horizontal)
            {
                if (specification.UnitSize <= 1200)
                {
                    if (specification.ConstructionDesign == ConstructionDesign.StandardDesign)
                    {
                        // In horizontal units, width is shape B and height is A. Vertical units
                        // use the opposite keys.
                        width = shape.HorizontalShape["B"];
                        height = shape.HorizontalShape["A"];
                        depth = shape.HorizontalShape["L"];
                        // D is the round flange diameter for sizes up to 1200. Bigger horizontal
                        // units read D as the flange height instead.
                        flangeDiameter = shape.HorizontalShape["D"];
                        // Round flanges are 0.063 deep. Rectangular ones are 0.001, which makes
                        // them almost flat frames.
                        flangeDepth = 0.063;
                        flangeOffset = shape.HorizontalShape["X"];
                        distanceFromEdge = shape.HorizontalShape["Y"];
                    }
                    else
                    {
                        width = shape.HorizontalShapeUnderTheRoof["B"];
                        height = shape.HorizontalShapeUnderTheRoof["A"];
                        depth = shape.HorizontalShapeUnderTheRoof["L"];
                        flangeDiameter = shape.HorizontalShapeUnderTheRoof["D"];
                        flangeDepth = 0.063;
                        flangeOffset = shape.HorizontalShapeUnderTheRoof["X"];
                        distanceFromEdge = shape.HorizontalShapeUnderTheRoof["Y"];
                    }
                }
                else
                {
                    if (specification.ConstructionDesign == ConstructionDesign.StandardDesign)
                    {
                        width = shape.HorizontalShape["B"];
                        height = shape.HorizontalShape["A"];
                        depth = shape.HorizontalShape["L"];
                        // All four ports share the width E and the height D. Per-port sizes only
                        // differ after CheckFlangeDimensions or the Evo override in CreateNode.
                        inletInputFlangeWidth = inletOutputFlangeWidth = exhaustInputFlangeWidth = exhaustOutputFlangeWidth = shape.HorizontalShape["E"];
                        inletInputFlangeHeight = inletOutputFlangeHeight = exhaustInputFlangeHeight = exhaustOutputFlangeHeight = shape.HorizontalShape["D"];
                        flangeDepth = 0.001;
                        // The end-face offset is X plus half of E, which reaches the flange
                        // centre. Example: X 0.1 and E 0.5 give 0.35.
                        flangeOffset = shape.HorizontalShape["X"] + shape.HorizontalShapeUnderTheRoof["E"] / 2;
                        distanceFromEdge = shape.HorizontalShape["Y"];
                        // Side flanges are 0.35 wide below size 4200 and 0.4 from 4200 up.
                        // CheckFlangeDimensions uses the same limit.
                        if (specification.UnitSize < 4200)
                        {
                            flangeWidthSmall = 0.35;
                        }
                        else
                        {
                            flangeWidthSmall = 0.40;
                        }
                    }
                    else
                    {
                        width = shape.HorizontalShapeUnderTheRoof["B"];
                        height = shape.HorizontalShapeUnderTheRoof["A"];
                        depth = shape.HorizontalShapeUnderTheRoof["L"];
                        inletInputFlangeWidth = inletOutputFlangeWidth = exhaustInputFlangeWidth = exhaustOutputFlangeWidth = shape.HorizontalShapeUnderTheRoof["E"];
                        inletInputFlangeHeight = inletOutputFlangeHeight = exhaustInputFlangeHeight = exhaustOutputFlangeHeight = shape.HorizontalShapeUnderTheRoof["D"];
                        flangeDepth = 0.001;
                        flangeOffset = shape.HorizontalShape["X"] + shape.HorizontalShapeUnderTheRoof["E"] / 2;
                        distanceFromEdge = shape.HorizontalShapeUnderTheRoof["Y"];
                        if (specification.UnitSize < 4200)
                        {
                            flangeWidthSmall = 0.35;
                        }
                        else
                        {
                            flangeWidthSmall = 0.40;
                        }
                    }
                }
            }
            else
            {
                if (specification.UnitSize <= 1200)
                {
                    // Vertical units use X both as the end-face offset and as the distance from
                    // the edge for side flanges.
                    width = shape.VerticalShape["A"];
                    height = shape.VerticalShape["B"];
                    depth = shape.VerticalShape["L"];
                    // Vertical units up to 1200 read D as the round flange diameter, like small
                    // horizontal units.
                    flangeDiameter = shape.VerticalShape["D"];
                    flangeDepth = 0.063;
                    flangeOffset = shape.VerticalShape["X"];
                    distanceFromEdge = shape.VerticalShape["X"];
                }
                else
                {
                    width = shape.VerticalShape["A"];
                    height = shape.VerticalShape["B"];
                    depth = shape.VerticalShape["L"];
                    // In vertical units, E is the flange height and D is the width, the opposite
                    // of horizontal units.
                    inletInputFlangeHeight = inletOutputFlangeHeight = exhaustInputFlangeHeight = exhaustOutputFlangeHeight = shape.VerticalShape["E"];
                    inletInputFlangeWidth = inletOutputFlangeWidth = exhaustInputFlangeWidth = exhaustOutputFlangeWidth = shape.VerticalShape["D"];
                    flangeDepth = 0.001;
                    // The offset is measured to the flange centre, so half the flange size is
                    // added to the edge distance X.
                    flangeOffset = shape.VerticalShape["X"] + shape.VerticalShape["E"] / 2;
                    // The edge distance stays the plain X, while flangeOffset adds half of E.
                    distanceFromEdge = shape.VerticalShape["X"];
                    if (specification.UnitSize < 4200)
                    {
                        flangeWidthSmall = 0.35;
                    }
                    else
                    {
                        flangeWidthSmall = 0.40;
                    }
                }
            }
            flangeWidth = flangeWidthSmall;
            // The width used for side flanges starts as flangeWidthSmall and is replaced by the
            // first per-port width that differs from it, then the method returns. For units up to
            // size 1200 every per-port width stays 0 and flangeWidthSmall is 0, so flangeWidth
            // ends as 0. For bigger units all four per-port widths hold the same shape value, so
            // only this first check can fire. Example: flangeWidthSmall 0.35 and shape width 0.5
            // give flangeWidth 0.5. If the shape width equals 0.35, flangeWidth stays 0.35.
            if (inletInputFlangeWidth != flangeWidth) { flangeWidth = inletInputFlangeWidth; return; }
            if (inletOutputFlangeWidth != flangeWidth) { flangeWidth = inletOutputFlangeWidth; return; }
            if (exhaustInputFlangeWidth != flangeWidth) { flangeWidth = exhaustInputFlangeWidth; return; }
            if (exhaustOutputFlangeWidth != flangeWidth) { flangeWidth = exhaustOutputFlangeWidth; return; }
        }
        /// <summary>
        /// Turns the flange configuration into a position and a direction for each of the four air
        /// ports on the casing centred at the origin. Input directions point into the casing and
        /// output directions point out of it. Horizontal units spread ports across X, and vertical
        /// units across Y. Non-standard horizontal designs are then mirrored, up vectors are
        /// derived, and every position is pushed flangeDepth out from its face.
        /// </summary>
        public static void GetFlangePositions(Specification specification, double width, double height, double depth, double flangeDepth, double flangeOffset, double flangeWidthSmall, double flangeWidth, double distanceFromEdge, out Vector3 inletInputPosition, out Vector3 inletInputDirection, out Vector3 inletOutputPosition, out Vector3 inletOutputDirection, out Vector3 exhaustInputPosition, out Vector3 exhaustInputDirection, out Vector3 exhaustOutputPosition, out Vector3 exhaustOutputDirection, out Vector3 inletInputUp, out Vector3 inletOutputUp, out Vector3 exhaustInputUp, out Vector3 exhaustOutputUp)
        {
            // A half turn about E3 negates X1 and X2 and leaves depth unchanged. Non-standard
            // horizontal designs use it to move every port to the mirrored side.
            MatrixD3 transformationMatrix = MatrixD3.Rotation(Vector3.E3, Math.PI);

            // Up vectors start at zero and get their real values from GetUpVector after the
            // switch.
            inletInputUp = Vector3.Zero;
            inletOutputUp = Vector3.Zero;
            exhaustInputUp = Vector3.Zero;
            exhaustOutputUp = Vector3.Zero;

            if (specification.Construction == Construction.Horizontal)
            {
                // Every port starts at Vector3.One. A flange configuration with no case below
                // keeps that position and direction.
                inletInputPosition = inletInputDirection = inletOutputPosition = inletOutputDirection = Vector3.One;
                exhaustInputPosition = exhaustInputDirection = exhaustOutputPosition = exhaustOutputDirection = Vector3.One;

                // In every plain case, the inlet input and exhaust output keep to the positive
                // depth end, and the inlet output and exhaust input keep to the negative end. Each
                // letter only decides which of the four ports move from an end face to a side
                // face.
                switch (specification.FlangeConfiguration)
                {
                    // Example for A: width 1.0, depth 2.0 and flangeOffset 0.2 give the inlet
                    // input at (-0.3, 0, 1.0) facing E3Negated and the inlet output at (0.3, 0,
                    // -1.0) facing E3Negated.
                    case TypeOfFlangeConfiguration.A:
                        // Ports on an end face sit flangeOffset in from a side edge. Ports on a
                        // side face get their depth from GetFlangeOffsetForSmallFlange. Inputs and
                        // outputs always lie on opposite halves of the width.
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    // B keeps the A layout but moves the exhaust output from the positive end face
                    // to the positive-X side face, facing E1.
                    case TypeOfFlangeConfiguration.B:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        // Output ports on a side face use flangeWidthSmall. Input ports on a side
                        // face use flangeWidth.
                        exhaustOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    // C moves both the inlet input and the exhaust output to side faces. The inlet
                    // input goes on the negative-X side, and its depth is sized by flangeWidth.
                    case TypeOfFlangeConfiguration.C:
                        inletInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    // D moves only the inlet input to the negative-X side face, and the other
                    // three stay on end faces.
                    case TypeOfFlangeConfiguration.D:
                        inletInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    // E moves only the inlet output to the positive-X side, at a negated offset
                    // that puts it toward the negative end.
                    case TypeOfFlangeConfiguration.E:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        inletOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    // F puts both outputs on the positive-X side, the inlet output toward the
                    // negative end and the exhaust output toward the positive end.
                    case TypeOfFlangeConfiguration.F:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        inletOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    // G leaves only the exhaust input on an end face, and the other three ports
                    // sit on side faces.
                    case TypeOfFlangeConfiguration.G:
                        inletInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    // H puts both inlet ports on side faces and both exhaust ports on end faces.
                    case TypeOfFlangeConfiguration.H:
                        inletInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    case TypeOfFlangeConfiguration.I:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    // J puts both exhaust ports on side faces and both inlet ports on end faces.
                    case TypeOfFlangeConfiguration.J:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    // K leaves only the inlet output on an end face.
                    case TypeOfFlangeConfiguration.K:
                        inletInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    // L puts both inputs on the negative-X side face and both outputs on end
                    // faces.
                    case TypeOfFlangeConfiguration.L:
                        inletInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    // M puts the inlet output and the exhaust input on side faces, and the other
                    // two on the positive end face.
                    case TypeOfFlangeConfiguration.M:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        inletOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    // N leaves only the inlet input on an end face.
                    case TypeOfFlangeConfiguration.N:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        inletOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    // O puts all four ports on side faces. Example: depth 2.0, flangeWidth 0.5,
                    // flangeWidthSmall 0.35 and distance 0.1 put the inputs at z 0.65 and -0.65
                    // and the outputs at z -0.725 and 0.725.
                    case TypeOfFlangeConfiguration.O:
                        inletInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    // P leaves only the exhaust output on an end face.
                    case TypeOfFlangeConfiguration.P:
                        inletInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    // Configurations with a "2" suffix mirror the plain ones along the depth: end
                    // faces swap and side-face depth offsets change sign.
                    case TypeOfFlangeConfiguration.D2:
                        inletInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    // C2 mirrors C. The inlet input and exhaust output side offsets are negated,
                    // and the two end-face ports move to the other end faces with their directions
                    // reversed.
                    case TypeOfFlangeConfiguration.C2:
                        inletInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    case TypeOfFlangeConfiguration.B2:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    // A2 is A with every depth sign flipped and every E3 direction negated. The X
                    // positions are unchanged.
                    case TypeOfFlangeConfiguration.A2:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    case TypeOfFlangeConfiguration.H2:
                        inletInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    case TypeOfFlangeConfiguration.G2:
                        inletInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    case TypeOfFlangeConfiguration.F2:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        inletOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    case TypeOfFlangeConfiguration.E2:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        inletOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2 + flangeOffset, 0, depth / 2);
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    case TypeOfFlangeConfiguration.L2:
                        // Both L2 inputs use flangeWidthSmall here, while the vertical L2 case
                        // uses flangeWidth.
                        inletInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    case TypeOfFlangeConfiguration.K2:
                        inletInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    case TypeOfFlangeConfiguration.J2:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    case TypeOfFlangeConfiguration.I2:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        inletOutputPosition = new Vector3(width / 2 - flangeOffset, 0, depth / 2);
                        exhaustInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    case TypeOfFlangeConfiguration.P2:
                        inletInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    // O2 is O with every side-face depth offset negated. Example: with the O
                    // numbers, the inputs sit at z -0.65 and 0.65 and the outputs at z 0.725 and
                    // -0.725.
                    case TypeOfFlangeConfiguration.O2:
                        inletInputPosition = new Vector3(-width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E1;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    case TypeOfFlangeConfiguration.N2:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        inletOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2, 0, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E1;
                        break;
                    case TypeOfFlangeConfiguration.M2:
                        inletInputPosition = new Vector3(-width / 2 + flangeOffset, 0, -depth / 2);
                        inletOutputPosition = new Vector3(width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(-width / 2, 0, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(width / 2 - flangeOffset, 0, -depth / 2);
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E1;
                        exhaustInputDirection = Vector3.E1;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                }
                // Positions are transformed as points and directions as vectors, so direction
                // vectors get only the rotation.
                if (specification.ConstructionDesign != ConstructionDesign.StandardDesign)
                {
                    // Example: a half turn about E3 takes (0.3, 0, -1.0) to (-0.3, 0, -1.0) and E1
                    // to -E1. Side ports change faces, and end-face ports keep their end.
                    transformationMatrix.TransformPoint(ref exhaustInputPosition);
                    transformationMatrix.TransformPoint(ref exhaustOutputPosition);
                    transformationMatrix.TransformPoint(ref inletInputPosition);
                    transformationMatrix.TransformPoint(ref inletOutputPosition);
                    transformationMatrix.TransformVector(ref exhaustInputDirection); // No need to match position, only direction vector
                    transformationMatrix.TransformVector(ref exhaustOutputDirection);
                    transformationMatrix.TransformVector(ref inletInputDirection);
                    transformationMatrix.TransformVector(ref inletOutputDirection);
                    transformationMatrix.TransformVector(ref exhaustInputUp); // No need to match position, only direction vector
                    transformationMatrix.TransformVector(ref exhaustOutputUp);
                    transformationMatrix.TransformVector(ref inletInputUp);
                    transformationMatrix.TransformVector(ref inletOutputUp);
                }
            }
            else
            {
                inletInputPosition = inletInputDirection = inletOutputPosition = inletOutputDirection = Vector3.One;
                exhaustInputPosition = exhaustInputDirection = exhaustOutputPosition = exhaustOutputDirection = Vector3.One;
                // Vertical units are not mirrored for any design. This switch sets their final
                // positions and directions before the shared steps below.
                switch (specification.FlangeConfiguration)
                {
                    // Example for vertical A: height 1.2, depth 2.0 and flangeOffset 0.25 give the
                    // inlet input at (0, -0.35, 1.0) and the inlet output at (0, 0.35, -1.0).
                    case TypeOfFlangeConfiguration.A:
                        // Vertical units stack the ports along height instead of width. Side-face
                        // ports face E2 on the top or bottom.
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    // B moves the exhaust output to the top face, facing E2, at a depth set by
                    // flangeWidthSmall.
                    case TypeOfFlangeConfiguration.B:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.C:
                        inletInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.D:
                        inletInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    case TypeOfFlangeConfiguration.E:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    case TypeOfFlangeConfiguration.F:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.G:
                        inletInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    // Vertical H matches horizontal H, with the inlet ports on the bottom and top
                    // faces instead of the negative-X and positive-X faces.
                    case TypeOfFlangeConfiguration.H:
                        inletInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E3;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    case TypeOfFlangeConfiguration.I:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    case TypeOfFlangeConfiguration.J:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.K:
                        inletInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.L:
                        inletInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E3Negated;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    case TypeOfFlangeConfiguration.M:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    case TypeOfFlangeConfiguration.N:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3Negated;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    // Vertical O puts all four ports on the bottom and top faces, with inputs
                    // below and outputs above, all facing E2.
                    case TypeOfFlangeConfiguration.O:
                        inletInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.P:
                        inletInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E3;
                        break;
                    case TypeOfFlangeConfiguration.D2:
                        inletInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    case TypeOfFlangeConfiguration.C2:
                        inletInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.B2:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    // Vertical A2 is vertical A with every depth sign flipped and every E3
                    // direction negated.
                    case TypeOfFlangeConfiguration.A2:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    case TypeOfFlangeConfiguration.H2:
                        inletInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    case TypeOfFlangeConfiguration.G2:
                        inletInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.F2:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.E2:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2 + flangeOffset, depth / 2);
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E3Negated;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    case TypeOfFlangeConfiguration.L2:
                        inletInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    case TypeOfFlangeConfiguration.K2:
                        inletInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.J2:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.I2:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2 - flangeOffset, depth / 2);
                        exhaustInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E3;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    case TypeOfFlangeConfiguration.P2:
                        inletInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;
                    case TypeOfFlangeConfiguration.O2:
                        inletInputPosition = new Vector3(0, -height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        inletOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E2;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.N2:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2, -GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E2;
                        break;
                    case TypeOfFlangeConfiguration.M2:
                        inletInputPosition = new Vector3(0, -height / 2 + flangeOffset, -depth / 2);
                        inletOutputPosition = new Vector3(0, height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidthSmall, distanceFromEdge));
                        exhaustInputPosition = new Vector3(0, -height / 2, GetFlangeOffsetForSmallFlange(depth, flangeWidth, distanceFromEdge));
                        exhaustOutputPosition = new Vector3(0, height / 2 - flangeOffset, -depth / 2);
                        inletInputDirection = Vector3.E3;
                        inletOutputDirection = Vector3.E2;
                        exhaustInputDirection = Vector3.E2;
                        exhaustOutputDirection = Vector3.E3Negated;
                        break;

                }
            }
            // Up vectors are worked out here from the final directions, so they already include
            // the rotation for non-standard designs.
            inletInputUp = GetUpVector(inletInputDirection, specification.Construction);
            // Example: with an unmatched configuration every direction stays Vector3.One, and its
            // up vector is Vector3.Zero because no axis test passes.
            inletOutputUp = GetUpVector(inletOutputDirection, specification.Construction);
            exhaustInputUp = GetUpVector(exhaustInputDirection, specification.Construction);
            exhaustOutputUp = GetUpVector(exhaustOutputDirection, specification.Construction);
            // This runs after both branches, so it also applies to positions that were rotated for
            // non-standard designs. Input positions move back by flangeDepth against their
            // direction, and output positions move forward along it. Example: with a 0.063 flange
            // depth, an output facing E3 at z = 0.5 ends at z = 0.563.
            inletInputPosition -= inletInputDirection * flangeDepth;
            // With an unmatched configuration, the Vector3.One direction also moves each position
            // by flangeDepth along every axis.
            inletOutputPosition += inletOutputDirection * flangeDepth;
            exhaustInputPosition -= exhaustInputDirection * flangeDepth;
            exhaustOutputPosition += exhaustOutputDirection * flangeDepth;
        }

        /// <summary>
        /// The ref values change only when the flange faces along E1 in horizontal units or along
        /// E2 in vertical units. Those are the side faces where the width, or the height for
        /// vertical units, is set to 0.35 below size 4200 and 0.4 from 4200 up. Flanges on the end
        /// faces keep the values from GetDimensions. The 4200 limit has to match the one used for
        /// flangeWidthSmall in GetDimensions.
        /// </summary>
        public static void CheckFlangeDimensions(Vector3 direction, Construction construction, int unitSize, ref double flangeWidth, ref double flangeHeight)
        {
            // If flange is perpendicular to width, check which of width or height is set, as in some cases height or width is changed to 350/400 and need to be set
            // correctly as the other, which is set to default value 325/363
            if (construction == Construction.Horizontal)
            {
                // The test uses ±1 within 1e-12, so it only matches axis-aligned directions. The
                // port directions passed in are always unit axis vectors.
                var dotProduct = direction.DotProduct(Vector3.E1);
                // Example: a direction of E1 negated gives a dot product of -1, so it also counts
                // as a side-face flange.
                if (LorsaRa.Common.DoubleHelper.Equal(dotProduct, 1, 1e-12) || LorsaRa.Common.DoubleHelper.Equal(dotProduct, -1, 1e-12))
                {
                    if (unitSize < 4200)
                    {
                        flangeWidth = 0.35;
                    }
                    else
                    {
                        flangeWidth = 0.4;
                    }
                }
            }
            else
            {
                // Vertical units change the height, not the width, because their side flanges lie
                // on the top and bottom faces.
                var dotProduct = direction.DotProduct(Vector3.E2);
                if (LorsaRa.Common.DoubleHelper.Equal(dotProduct, 1, 1e-12) || LorsaRa.Common.DoubleHelper.Equal(dotProduct, -1, 1e-12))
                {
                    if (unitSize < 4200)
                    {
                        flangeHeight = 0.35;
                    }
                    else
                    {
                        flangeHeight = 0.4;
                    }
                }
            }
        }

        #region Generate decorations
        /// <summary>
        /// The label and rectangle helpers receive the same width, height and depth as the casing
        /// mesh, so the decorations follow the casing size.
        /// </summary>
        private void GenerateDecorsForHorizontalUnits(Data.Shape shape, double width, double height, double depth, GroupNode node, TypeOfFlangeConfiguration flangeOrientation)
        {
            double rectThickness = 1;
            // The black curve material is used only for the outline rectangles. The text label
            // helper gets no material here.
            var material = Helper.CreateCurveMaterial(LorsaRa.Common.Colors.Colors.Black);
            // The label and outline rectangles are drawn on the top and bottom of horizontal
            // units, and on the left and right of vertical units.
            Helper.GenerateRedTextLabelHorizontal("DUOVENT", "COMPACT DV", width, height, depth, node, rectThickness, 0.1, 150.0, 0.25);
            Helper.GenerateRectanglesTopBottom(width, height, depth, node, material, 3, 0.1);
        }

        /// <summary>
        /// The vertical label helper takes one more argument than the horizontal one, passed as
        /// 0.0, and otherwise gets the same values.
        /// </summary>
        private void GenerateDecorsForVerticalUnits(Data.Shape shape, double width, double height, double depth, GroupNode node, TypeOfFlangeConfiguration flangeOrientation)
        {
            double rectThickness = 1;
            var material = Helper.CreateCurveMaterial(LorsaRa.Common.Colors.Colors.Black);
            Helper.GenerateRedTextLabelVertical("DUOVENT", "COMPACT DV", width, height, depth, node, rectThickness, 0.1, 150.0, 0.25, 0.0);

            Helper.GenerateRectanglesLeftRight(width, height, depth, node, material, 3, 0.1);
        }
        #endregion

        /// <summary>
        /// Gives the depth coordinate of the centre of a flange on a side face. The flange edge
        /// then keeps distanceFromEdge from the casing end. Example: depth 1.5, flange width 0.35
        /// and distance 0.1 give (1.5 - 0.35) / 2 - 0.1 = 0.475. Callers negate the result to place
        /// the flange toward the other end.
        /// </summary>
        private static double GetFlangeOffsetForSmallFlange(double depth, double flangeWidthSmall, double distanceFromEdge)
        {
            // A negative result puts the flange centre past the middle toward the other end.
            // Example: depth 0.5, width 0.35 and distance 0.1 give (0.5 - 0.35) / 2 - 0.1 =
            // -0.025.
            return (depth - flangeWidthSmall) / 2 - distanceFromEdge;
        }

        /// <summary>
        /// A direction along E3 or E1 in horizontal units gives up = E2, and a direction along E2
        /// gives E1. In vertical units, E3 and E2 both give E1. A direction that is not
        /// axis-aligned within 1e-12 returns Vector3.Zero. That includes a horizontal-unit
        /// direction along E1 handled by the vertical branch.
        /// </summary>
        private static Vector3 GetUpVector(Vector3 inletInputDirection, Construction construction)
        {
            // The checks run in the order E3, E1, E2, and the first match wins. Every direction
            // produced by a listed configuration is an axis vector or its negative, so for those a
            // match is always found.
            if (construction == Construction.Horizontal)
            {
                double dot = inletInputDirection.DotProduct(Vector3.E3);
                if (LorsaRa.Common.DoubleHelper.Equal(dot, 1, 1e-12) || LorsaRa.Common.DoubleHelper.Equal(dot, -1, 1e-12))
                    return Vector3.E2;
                dot = inletInputDirection.DotProduct(Vector3.E1);
                if (LorsaRa.Common.DoubleHelper.Equal(dot, 1, 1e-12) || LorsaRa.Common.DoubleHelper.Equal(dot, -1, 1e-12))
                    return Vector3.E2;
                dot = inletInputDirection.DotProduct(Vector3.E2);
                if (LorsaRa.Common.DoubleHelper.Equal(dot, 1, 1e-12) || LorsaRa.Common.DoubleHelper.Equal(dot, -1, 1e-12))
                    return Vector3.E1;
            }
            else
            {
                double dot = inletInputDirection.DotProduct(Vector3.E3);
                if (LorsaRa.Common.DoubleHelper.Equal(dot, 1, 1e-12) || LorsaRa.Common.DoubleHelper.Equal(dot, -1, 1e-12))
                    return Vector3.E1;
                dot = inletInputDirection.DotProduct(Vector3.E2);
                if (LorsaRa.Common.DoubleHelper.Equal(dot, 1, 1e-12) || LorsaRa.Common.DoubleHelper.Equal(dot, -1, 1e-12))
                    return Vector3.E1;
            }
            return Vector3.Zero;
        }

        /// <summary>
        /// Returns +1 or -1, the sign of the water connector depth offset in
        /// GenerateWaterConnectionsPositions. It never returns 0.
        /// </summary>
        private static double PlacementRatio(TypeOfFlangeConfiguration configuration)
        {
            // This depends on the declared order of TypeOfFlangeConfiguration. D2 and every member
            // declared after it give +1, and all earlier members give -1. Reordering or inserting
            // enum members moves the water connections to the other end of the unit.
            if ((int)configuration >= (int)TypeOfFlangeConfiguration.D2)
                return 1;
            else
                return -1;
        }

        /// <summary>
        /// The Size3 passed to CreateOpenBoxNode holds half of each flange size, so the arguments
        /// of this method are full width, height and depth.
        /// </summary>
        private static PolygonMesh CreateFlange(double flangeDepth, double flangeWidth, double flangeHeight)
        {
            // The box is built with its depth along E3 and then turned onto E2, so each flange
            // starts facing E2 as the rotation code in CreateNode expects. The 0.02 is the frame
            // wall.
            var result = Helper.CreateOpenBoxNode(new Size3(flangeWidth / 2, flangeHeight / 2, flangeDepth / 2), 0.02);
            // Example: a flange 0.5 wide, 0.3 high and 0.001 deep ends with its 0.001 depth along
            // E2 and its width still along E1.
            result.Transform(MatrixD3.Rotation(Vector3.E3, Vector3.E2, Vector3.Zero));
            return result;
        }

        private static IEnumerable<ISceneNode<Vector3>> CreateHorizontalFeetNodes(Specification specification, double depth, double width, double height)
        {
            // The four feet sit at the bottom corners, each set half its 0.18 length in from the
            // ends.
            double feetDepth = 0.18;
            // Example: width 1.0, height 0.6 and depth 2.0 give feet at (±0.5, -0.3, -0.91) and
            // (±0.5, -0.3, 0.91).
            return GenerateHorizontalFeet(new Vector3[]
            {
                new Vector3(width/-2,height/-2,depth/-2+feetDepth/2),
                new Vector3(width/2,height/-2,depth/-2+feetDepth/2),
                new Vector3(width/2,height/-2,depth/2-feetDepth/2),
                new Vector3(width/-2,height/-2,depth/2-feetDepth/2)
            }, feetDepth);
        }
        /// <summary>
        /// This is a lazy iterator. Each enumeration makes new nodes, and node order is foot then
        /// its three screws.
        /// </summary>
        private static IEnumerable<ISceneNode<Vector3>> GenerateHorizontalFeet(Vector3[] positions, double feetDepth)
        {
            // The foot is 0.1 wide, 0.005 high and feetDepth long. The screws are 0.012 across and
            // 0.009 long. Every node the iterator yields shares one of these two geometries.
            var feet = new Cuboid(0.1, 0.005, feetDepth);
            var screw = new Cylinder(0.012, 0.009, true);
            foreach (var position in positions)
            {
                var feetNode = Node3D(feet);
                feetNode.Transform(MatrixD3.Translation(position));
                yield return feetNode;

                // Three screws follow each foot, so every position yields four nodes in a row.
                for (int i = 0; i < 3; i++)
                {
                    var screwNode = Node3D(screw);
                    var vectorPosition = position;
                    // Screws sit 0.025 outside the foot centre toward the nearer side. Along depth
                    // they step by 0.064 from 0.068 toward the inside. Example: a foot at z > 0
                    // gets screws at z - 0.068, z - 0.004 and z + 0.06. A position at exactly 0 on
                    // either axis counts as the negative side.
                    if (vectorPosition.X1 > 0)
                    {
                        vectorPosition.X1 += 0.025;
                    }
                    else
                    {
                        vectorPosition.X1 += -0.025;
                    }

                    if (vectorPosition.X3 > 0)
                        vectorPosition.X3 += -0.068 + i * 0.064;
                    else
                        vectorPosition.X3 += 0.068 - i * 0.064;
                    // Example: a foot at (0.5, -0.3, -0.91) gets screws at x 0.525 and z -0.842,
                    // -0.906 and -0.970.
                    screwNode.Transform(MatrixD3.Translation(vectorPosition));
                    yield return screwNode;
                }
            }
        }

        private static void AddFeetNodesForBigUnit(double depth, double width, double height, double middlePartOffset, GroupNode node)
        {
            double thickness = 0.02;
            double baseHeight = 0.15;
            double pillarSideLenght = 0.15;
            // One mesh is built from the width, a 0.02 thickness, a 0.15 base height and a 0.15
            // pillar side, and all three foot nodes share it.
            PolygonMesh mesh = DuoventCompactDVTop2018.Model3DFactory.CreateFeetGeometry(width, thickness, baseHeight,
                pillarSideLenght);

            GeometryNode<PolygonMesh> feetsGeometryNode = Node3D(mesh);
            // The first and middle feet sit on the +X side. The third is placed at the opposite
            // corner and turned a half turn about the vertical through that corner, so it points
            // back into the unit.
            feetsGeometryNode.Transform(MatrixD3.Translation(new Vector3(width / 2, -height / 2, -depth / 2)));
            // The first foot sits at the +X bottom edge at the negative depth end.
            Helper.AddFeetNode(node, feetsGeometryNode);

            feetsGeometryNode = Node3D(mesh);
            // The middle foot is also on the +X side, at depth middlePartOffset. CreateNode passes
            // 0, so it sits at the middle of the depth.
            feetsGeometryNode.Transform(MatrixD3.Translation(new Vector3(width / 2, -height / 2, middlePartOffset)));
            Helper.AddFeetNode(node, feetsGeometryNode);

            feetsGeometryNode = Node3D(mesh);
            var distanceVector = new Vector3(-width / 2, -height / 2, depth / 2);
            feetsGeometryNode.Transform(MatrixD3.Translation(distanceVector));
            // The rotation is given the corner as its centre, so the foot turns in place after it
            // has been moved there.
            feetsGeometryNode.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI, distanceVector));
            Helper.AddFeetNode(node, feetsGeometryNode);
        }
        #endregion
    }
    #endregion
}
