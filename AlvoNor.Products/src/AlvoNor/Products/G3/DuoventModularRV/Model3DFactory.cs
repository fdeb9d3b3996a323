/*
 * Builds a 3D scene for a box-shaped unit and then annotates that scene with dimension labels.
 * CreateNode assembles one group node from several parts: a main box made of two stacked rows of
 * three sections, a side service cuboid, four end flanges, feet, water exhaust stubs, water pipe
 * connections, an optional side box and a text label. It also writes orientations for the four air
 * ports and the roof port into the specification data. AddDimensionsData takes a built scene and
 * attaches port, bounding-box, service-space and module labels. Both passes read sizes through
 * GetDimensions and pipe positions through GenerateWaterConnectionsPositions, so the geometry and
 * the labels use the same coordinates. Shape keys carry a "2_" prefix when the unit has neither
 * air mixing nor circulation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Data;
using LorsaRa.Math.Geometry;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using CollectionsHelper = LorsaRa.Common.Collections.Helper;
using SceneNodeHelper = LorsaRa.Modelling.Scene.Nodes.Helper;
using MeshHelper = LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper;
using Size3 = LorsaRa.Math.LinearAlgebra.Size3;
using Ellipse = LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;
using Polygon = LorsaRa.Math.LinearAlgebra.Geometry.D3.Polygon;
using PolygonMesh = LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh;
using LorsaRa.Common.Collections;

namespace AlvoNor.Products.G3.DuoventModularRV {
    /// <summary>
    /// Scene factory for this unit. It overrides node creation and dimension annotation, and every
    /// other member is a static or private helper for those two passes.
    /// </summary>
    public class Model3DFactory : LorsaRa.Products.Model3DFactory {
        /// <summary>
        /// Used only to build the region of the two water exhaust ports in AddDimensionsData.
        /// </summary>
        private const double _waterExhaustDiameter = 27e-3;  // METRE.
        /// <summary>
        /// Gives the length of the exhaust stub cylinders in CreateNode and how far below the box
        /// the exhaust ports sit in AddDimensionsData.
        /// </summary>
        private const double _waterExhaustHeight = 70e-3;  // METRE.
        public Model3DFactory(Specification specification) : base(specification, true) {}

        /// <summary>
        /// Collects every label into one list and hands it to the scene node in a single
        /// SetDimensionData call at the end, so labels added earlier in this method are never
        /// overwritten.
        /// </summary>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode) {
            base.AddDimensionsData(sceneNode);

            var data = this.Specification.Data as Data;
            // Port regions are refreshed before the four air port labels below read the port data.
            data.UpdatePortRegions();
            var FullBoundingBox = Helper.MainBoxCorners(sceneNode);

            var dimensionsData = new List<IDimensionData<Vector3>>();

            // The four air ports are added in the order inlet input, inlet output, exhaust input,
            // exhaust output. This matches the flange indices 0 to 3 used in CreateNode.
            var portDimensionData = new List<PortDimensionData>(4);
            var waterExhaustPorts = new List<PortDimensionData>(2);
            portDimensionData.Add(Helper.CreatePortDimensionData(data.AirInletInputPortData, true, FullBoundingBox));
            portDimensionData.Add(Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, FullBoundingBox));
            portDimensionData.Add(Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, FullBoundingBox));
            portDimensionData.Add(Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, FullBoundingBox));

            // generate Water exhaust ports
            var specification = this.Specification as Specification;
            GetDimensions(specification, out var width, out var height, out var depth, out var waterRangeD, out var waterHeaterRangeD, out var waterCoolerRangeD, out var flangeDepth, out var flangeWidth, out var flangeHeight);
            // A single PortData is reused for both exhaust points. Its orientation is reset on
            // each pass before CreatePortDimensionData reads it.
            var localPortSpecification = new PortData();
            localPortSpecification.Region = new Ellipse(_waterExhaustDiameter, GeometryWithBorderModes.BorderInside);

            // The offset of -70 mm puts each port at the full stub length below the bottom face,
            // pointing down (E2Negated). CreateNode instead uses half that offset when it places
            // the stub cylinders.
            foreach (var point in GetWaterExhaustPositions(width, height, depth, specification, -_waterExhaustHeight)) {
                Helper.SetPortOrientation(localPortSpecification, new PortOrientation<Vector3>(point, Vector3.E2Negated));
                waterExhaustPorts.Add(Helper.CreatePortDimensionData(localPortSpecification, false, FullBoundingBox));
            }
            // Adds at most one label for the heater pipes and one for the cooler pipes, at the
            // same positions CreateNode uses for the pipes.
            GenerateWaterConnectionDimensions(dimensionsData, this.Specification as Specification, data, width, height, depth, waterRangeD, waterHeaterRangeD);

            // Air ports and water exhaust ports go through the same helper under separate group
            // tags, so each set can be shown or hidden on its own.
            Helper.AddPortsDimensionsData(dimensionsData, portDimensionData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, Helper.AirPortsGroup);

            Helper.AddPortsDimensionsData(dimensionsData, waterExhaustPorts, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, Helper.WaterExhaustPortsGroup);

            // Beyond the overall bounding-box labels, each child tagged BoundingBoxGroup gets its
            // own cuboid labels. These are the six section cuboids from AddMainBox. Children
            // without a bounding box are skipped.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData, true, true, true);
            foreach (var childNode in sceneNode.Children.Where(n => string.Equals(Helper.BoundingBoxGroup, Helper.BoundingBoxDimesionsGroup(n)))) {
                var boundingBox = childNode.BoundingBox;
                if (boundingBox != null) {
                    Helper.AddCuboidDimensionData(dimensionsData, boundingBox, Helper.BoundingBoxGroup, true, true, true);
                }
            }


            // MaR
            var MRDepth = 0.0;
            // MRDepth is half the X extent of the service-space cuboid, or 0 when no child carries
            // the ManipulationSpaceGroup tag.
            var marBoundingBox = sceneNode.Children.FirstOrDefault(n => string.Equals(Helper.ManipulationSpaceGroup, Helper.BoundingBoxDimesionsGroup(n)))?.BoundingBox;
            if (marBoundingBox != null) {
                MRDepth = marBoundingBox.HalfSize.X1;
            }

            var boundingBoz = sceneNode.BoundingBox;
            var position = boundingBoz.Position;
            // The service-space label sits 0.7 below the top of the whole scene's bounding box.
            position.X2 = boundingBoz.MaxCorner.X2 - 0.7;
            // The service cuboid is centred at -(width + MS) / 2, so subtracting half its X extent
            // centres the label over it. For example, width 1.2 and MS 0.8 give X1 = -0.6 - 0.4 =
            // -1.0.
            position.X1 = -specification.Data.Width / 2 - MRDepth;
            var dimension1Data = new Dimension1Data<Vector3>();
            dimension1Data.Positions.Add(new Dimension1Position<Vector3>(position));
            dimension1Data.Value = AlvoNor.Products.Properties.Resources.ManipulationSpace;
            dimension1Data.Tag = Helper.ManipulationSpaceGroup;
            dimensionsData.Add(dimension1Data);

            // Module labels M1 to M3 mark the three sections 0.3 below the top face. Their Z sides
            // depend on the flange layout, because CreateNode mirrors the box for AV.
            var isAV2 = specification.FlangeConfiguration == TypeOfFlangeConfiguration.AV2;

            position.X1 = 0;
            position.X2 = height / 2 - 0.3;
            // M1 is centred on the L3 section. For AV2 that section is at the +Z end, since
            // AddMainBox puts L1 at -Z. For AV the mirror in CreateNode moves it to -Z. For
            // example, depth 3 and L3 1.5 give z 0.75 for AV2 and -0.75 for AV.
            position.X3 = isAV2 ? depth / 2 - waterCoolerRangeD / 2 : -depth / 2 + waterCoolerRangeD / 2;
            var dimensionData = new Dimension1Data<Vector3>();
            dimensionData.Positions.Add(new Dimension1Position<Vector3>(position));
            dimensionData.Value = "M1";
            dimensionData.Tag = Helper.TransportModulesGroup;
            dimensionsData.Add(dimensionData);

            position.X1 = 0;
            position.X2 = height / 2 - 0.3;
            // M2 is centred on the middle L2 section, one L3 in from the same end as M1. For
            // example, depth 3, L3 1.5 and L2 0.5 give z = 1.5 - 1.5 - 0.25 = -0.25 for AV2.
            position.X3 = isAV2 ? depth / 2 - waterCoolerRangeD - waterHeaterRangeD / 2 : -depth / 2 + waterCoolerRangeD + waterHeaterRangeD / 2;
            var dimensionData2 = new Dimension1Data<Vector3>();
            dimensionData2.Positions.Add(new Dimension1Position<Vector3>(position));
            dimensionData2.Value = "M2";
            dimensionData2.Tag = Helper.TransportModulesGroup;
            dimensionsData.Add(dimensionData2);

            position.X1 = 0;
            position.X2 = height / 2 - 0.3;
            // M3 is centred on the L1 section at the opposite end from M1.
            position.X3 = isAV2 ? -depth / 2 + waterRangeD / 2 : depth / 2 - waterRangeD / 2;
            var dimensionData3 = new Dimension1Data<Vector3>();
            dimensionData3.Positions.Add(new Dimension1Position<Vector3>(position));
            dimensionData3.Value = "M3";
            dimensionData3.Tag = Helper.TransportModulesGroup;
            dimensionsData.Add(dimensionData3);
            SceneNodeHelper.SetDimensionData(sceneNode, dimensionsData);
        }
        /// <summary>
        /// Builds the section boxes, service space, flanges and feet first. When the layout is AV
        /// it then mirrors all of them except the service space, and only after that adds the parts
        /// whose coordinates already account for the flange layout. The method ends by storing the
        /// port orientations in the specification data.
        /// </summary>
        protected override ISceneNode<Vector3> CreateNode() {
            var specification = this.Specification as Specification;
            var data = specification.Data;
            var shape = data.ShapeDescription;
            var flangeConfiguration = specification.FlangeConfiguration;

            var node = new GroupNode();
            // The names here differ from the out parameters. waterExhaustRangeD, waterHeaterRangeD
            // and waterCoolerRangeD receive the L1, L2 and L3 section depths.
            GetDimensions(specification, out var width, out var height, out var depth, out var waterExhaustRangeD, out var waterHeaterRangeD, out var waterCoolerRangeD, out var flangeDepth, out var flangeWidth, out var flangeHeight);

            // main box
            AddMainBox(node, width, height, waterExhaustRangeD, waterHeaterRangeD, waterCoolerRangeD);

            // The service cuboid is always placed on the -X side and is excluded from the AV
            // mirror below, so it stays on -X for both layouts.
            AddManipulationSpaceNodes(shape, HasAirMixing(specification), width, height, depth, node, CollectionsHelper.Value<FilterAccess>(specification, Helper.FilterAccessProperty));

            var flangePositions = new Vector3[4];
            var flangeDirections = new Vector3[4];

            // Fills four flange positions and directions. Any layout other than AV or AV2 throws
            // InvalidOperationException here.
            GenerateFlangeOrientations(specification.FlangeConfiguration, shape, width, height, depth, flangeDepth, flangePositions, flangeDirections, flangeWidth);
            IGeometryNode[] flange = new IGeometryNode[4];
            // One open-box geometry is built from half extents and copied into four nodes, which
            // are then each moved to their own flange position.
            var unitGeometry = Helper.CreateOpenBoxNode(new Size3(flangeWidth / 2, flangeHeight / 2, flangeDepth / 2), 2e-2);
            for (int i = 0; i < flange.Length; i++) {
                flange[i] = unitGeometry.Node3D();
            }
            for (int i = 0; i < flange.Length; i++) {
                flange[i].Transform(MatrixD3.Translation(flangePositions[i]));
            }
            CollectionsHelper.Add(node.Children, flange);
            // Feet are passed L1 and L2 so that they sit at the section boundaries. They are added
            // before the mirror, so they flip together with the box.
            AddFeetNodes(specification, width, height, depth, waterExhaustRangeD, waterHeaterRangeD, node);

            if (flangeConfiguration == TypeOfFlangeConfiguration.AV) {
                // A rotation of pi about the vertical E2 axis through the origin maps (x, y, z) to
                // (-x, y, -z), which swaps the box's ends and sides.
                var matrix = MatrixD3.Rotation(Vector3.E2, Math.PI, Vector3.Zero);
                foreach (var childNode in node.Children) {
                    // Skipping the service-space node keeps it on the -X side after the mirror.
                    if (Helper.BoundingBoxDimesionsGroup(childNode) == Helper.ManipulationSpaceGroup) {
                        continue;
                    }
                    childNode.Transform(matrix);

                }
            }
            // The stubs are added after the mirror. GetWaterExhaustPositions therefore picks the
            // mirrored coordinates for AV itself.
            var waterCone = new Cylinder(25.6e-3, _waterExhaustHeight, true);
            // The -35 mm offset is half of _waterExhaustHeight.
            foreach (var point in GetWaterExhaustPositions(width, height, depth, specification, -35e-3)) {
                var node3D = waterCone.Node();
                node3D.Transform(MatrixD3.Translation(point));
                node.Children.Add(node3D);
            }
            // The pipes are added after the mirror, so GenerateWaterConnectionsPositions gives
            // final coordinates for each layout.
            GenerateWaterConnections(specification, node, width, height, depth, waterExhaustRangeD, waterHeaterRangeD);

            // The side box is only modelled when a regulator exists and its placement is FlangeA.
            if (Helper.ContainsRegulator(specification, out var regulatorPlacement)) {
                if (regulatorPlacement == RegulatorPlacement.FlangeA) {
                    Cuboid regulatorCuboid;
                    // Sizes are width, height, depth in metres. The exterior-design flag takes
                    // priority over the unit-size check.
                    if (CollectionsHelper.Value<bool>(specification, Helper.ExteriorDesignProperty)) {
                        regulatorCuboid = new Cuboid(0.21, 0.6, 0.64);
                    }
                    else {
                        if (specification.UnitSize == 8500) {
                            regulatorCuboid = new Cuboid(0.12, 0.66, 0.28);
                        }
                        else {
                            regulatorCuboid = new Cuboid(0.17, 0.74, 0.4);
                        }
                    }

                    // The box sits against the -X wall with its top 0.1 below the unit top, and
                    // its near face 0.5 in from the +Z end. For example, depth 3 and box depth 0.4
                    // give z = 1.5 - 0.2 - 0.5 = 0.8.
                    var position = new Vector3(-width / 2 - regulatorCuboid.HalfSize.Width, height / 2 - regulatorCuboid.HalfSize.Height - 0.1, depth / 2 - regulatorCuboid.HalfSize.Depth - 0.5);
                    var regulatorNode = regulatorCuboid.Node3D();
                    // For AV2 the same 0.5 gap is measured from the -Z end instead, so the example
                    // above gives z = -0.8.
                    if (specification.FlangeConfiguration == TypeOfFlangeConfiguration.AV2) {
                        position.X3 = -depth / 2 + regulatorCuboid.HalfSize.Depth + 0.5;
                    }
                    regulatorNode.Transform(MatrixD3.Translation(position));
                    // The box is tagged with MaRBoxGroup, so the BoundingBoxGroup loop in
                    // AddDimensionsData does not label it.
                    Helper.SetBoundingBoxDimesionsGroup(regulatorNode, Helper.MaRBoxGroup);
                    node.Children.Add(regulatorNode);
                }
            }
            // The label is added after the mirror, so it is never rotated.
            GenerateDecals(width, height, depth, node);

            data.RoofMountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, shape["B"] / 2, 0), Vector3.E2);     // musi jit od shora
            // Flange indices 0 to 3 map to inlet input, inlet output, exhaust input and exhaust
            // output, with E2 as the up vector for each port.
            data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(flangePositions[0], flangeDirections[0], Vector3.E2, true);
            data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(flangePositions[1], flangeDirections[1], Vector3.E2, true);
            data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(flangePositions[2], flangeDirections[2], Vector3.E2, true);
            data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(flangePositions[3], flangeDirections[3], Vector3.E2, true);

            // The flag is the same test that HasAirMixing performs.
            Helper.GenerateStraightInletOutletBranchLinePoints(data.AirInletInputPortData, data.AirInletOutputPortData, data.AirExhaustInputPortData, data.AirExhaustOutputPortData, node, Helper.HasCirculation(specification) || Helper.HasAirMixing(specification));
            return node;
        }




        /// <summary>
        /// Builds two rows of three cuboids along Z. The rows are centred at +height/4 and then
        /// -height/4, each height/2 tall, and the sections are laid end to end from -fullDepth/2.
        /// For example, depths 1, 0.5 and 1.5 give fullDepth 3 and section centres at z -1, -0.25
        /// and 0.75.
        /// </summary>
        public static void AddMainBox(GroupNode node, double width, double height, double depth1, double depth2, double depth3) {
            var constructionY = height / 4;
            var fullDepth = depth1 + depth2 + depth3;
            for (int i = 0; i < 2; i++) {
                var mainBox = new Cuboid(new Size3(width, height / 2, depth1)).Node3D();
                mainBox.Transform(MatrixD3.Translation(0, constructionY, -fullDepth / 2 + depth1 / 2));
                Helper.SetBoundingBoxDimesionsGroup(mainBox, Helper.BoundingBoxGroup);
                node.Children.Add(mainBox);
                mainBox = new Cuboid(new Size3(width, height / 2, depth2)).Node3D();
                mainBox.Transform(MatrixD3.Translation(0, constructionY, -fullDepth / 2 + depth1 + depth2 / 2));
                Helper.SetBoundingBoxDimesionsGroup(mainBox, Helper.BoundingBoxGroup);
                node.Children.Add(mainBox);

                mainBox = new Cuboid(new Size3(width, height / 2, depth3)).Node3D();
                mainBox.Transform(MatrixD3.Translation(0, constructionY, -fullDepth / 2 + depth1 + depth2 + depth3 / 2));
                Helper.SetBoundingBoxDimesionsGroup(mainBox, Helper.BoundingBoxGroup);
                node.Children.Add(mainBox);
                // This moves the second pass to the lower row, centred at -height/4.
                constructionY -= height / 2;
            }
        }
        /// <summary>
        /// True for either air mixing or circulation. Callers use it to choose the unprefixed shape
        /// keys over the "2_" ones.
        /// </summary>
        public static bool HasAirMixing(Specification specification) {
            return Helper.HasAirMixing(specification) || Helper.HasCirculation(specification);
        }
        /// <summary>
        /// Reads the sizes from the shape description: A is width, B height, L depth, L1 to L3 the
        /// section depths, D and E the flange width and height. Without air mixing the "2_"
        /// variants are read instead.
        /// </summary>
        private static void GetDimensions(Specification specification, out double width, out double height, out double depth, out double depth1, out double depth2, out double depth3, out double flangeDepth, out double flangeWidth, out double flangeHeight) {
            var shape = specification.Data.ShapeDescription;
            if (HasAirMixing(specification)) {
                width = shape["A"];
                height = shape["B"];
                depth1 = shape["L1"];
                depth2 = shape["L2"];
                depth3 = shape["L3"];
                depth = shape["L"];
                flangeWidth = shape["D"];
                flangeHeight = shape["E"];
            }
            else {
                width = shape["2_A"];
                height = shape["2_B"];
                depth1 = shape["2_L1"];
                depth2 = shape["2_L2"];
                depth3 = shape["2_L3"];
                depth = shape["2_L"];
                flangeWidth = shape["2_D"];
                flangeHeight = shape["2_E"];
            }
            // Flange depth is fixed at 1 mm and does not come from the shape.
            flangeDepth = 0.1e-2;
        }
        /// <summary>
        /// Returns two points below the bottom face, offset by verticalOffset. X1 and X2 set their
        /// Z spacing from one end, and their X positions are fixed at 0.188 and 0.314 in from the
        /// -X side.
        /// </summary>
        private static Vector3[] GetWaterExhaustPositions(double width, double height, double depth, Specification specification, double verticalOffset) {
            var shape = specification.Data.ShapeDescription;

            double x1, x2;
            if (HasAirMixing(specification)) {
                x1 = shape["X1"];
                x2 = shape["X2"];
            }
            else {
                x1 = shape["2_X1"];
                x2 = shape["2_X2"];
            }

            // AV measures from the +Z end. For example, depth 3, X1 0.4 and X2 0.6 give points at
            // z 0.5 (x offset 0.188) and z 1.1 (x offset 0.314).
            if (specification.FlangeConfiguration == TypeOfFlangeConfiguration.AV) {
                return new [] {
                new Vector3(-width / 2 + 18.8e-2, -height * 0.5 + verticalOffset, depth / 2 - x1 - x2),
                new Vector3(-width / 2 + 31.4e-2, -height * 0.5 + verticalOffset, depth / 2 - x1),
            };
            }
            else {
                // The other layouts mirror this in Z with the array order reversed. The same
                // example gives z -1.1 (x offset 0.314) and z -0.5 (x offset 0.188).
                return new [] {
                new Vector3(-width / 2 + 31.4e-2, -height * 0.5 + verticalOffset, -depth / 2 + x1),
                new Vector3(-width / 2 + 18.8e-2, -height * 0.5 + verticalOffset, -depth / 2 + x1 + x2),
            };
            }
        }
        /// <summary>
        /// Flanges.
        /// </summary>
        private static void GenerateFlangeOrientations(TypeOfFlangeConfiguration flangeConfiguration, UniversalShapeDescription shape, double width, double height, double depth, double flangeDepth, Vector3[] flangePositions, Vector3[] flangeDirections, double flangeWidth) {
            // Flanges are placed (B - E) / 2 - X above or below centre. For example, B 2, E 0.8
            // and X 0.1 give top 0.5 and bottom -0.5.
            var top = (shape["B"] - shape["E"]) / 2 - shape["X"];
            var bottom = -(shape["B"] - shape["E"]) / 2 + shape["X"];
            // Places each flange centre just beyond the end faces by half the flange depth. For
            // example, depth 3 gives ex = 1.5005.
            var ex = (depth + flangeDepth) / 2;
            // In both layouts the inlet pair (indices 0 and 1) is at the bottom and the exhaust
            // pair (2 and 3) at the top. AV2 swaps which end each port is on and flips every
            // direction.
            switch (flangeConfiguration) {
                case TypeOfFlangeConfiguration.AV: {
                    flangePositions[0] = new Vector3(0, bottom, ex);
                    flangePositions[1] = new Vector3(0, bottom, -ex);
                    flangePositions[2] = new Vector3(0, top, -ex);
                    flangePositions[3] = new Vector3(0, top, ex); ;
                    flangeDirections[0] = Vector3.E3Negated;
                    flangeDirections[1] = Vector3.E3Negated;
                    flangeDirections[2] = Vector3.E3;
                    flangeDirections[3] = Vector3.E3;
                    break;
                }
                case TypeOfFlangeConfiguration.AV2: {
                    flangePositions[0] = new Vector3(0, bottom, -ex);
                    flangePositions[1] = new Vector3(0, bottom, ex);
                    flangePositions[2] = new Vector3(0, top, ex);
                    flangePositions[3] = new Vector3(0, top, -ex); ;
                    flangeDirections[0] = Vector3.E3;
                    flangeDirections[1] = Vector3.E3;
                    flangeDirections[2] = Vector3.E3Negated;
                    flangeDirections[3] = Vector3.E3Negated;
                    break;
                }
                // There is no fallback layout, so callers must pass AV or AV2.
                default:
                    throw new InvalidOperationException();
            }

        }
        /// <summary>
        /// Adds one cuboid beside the -X wall whose sizes come from shape keys chosen by the
        /// air-mixing flag and the filter-access mode. Its bounding box is what AddDimensionsData
        /// uses to position the service-space label.
        /// </summary>
        private static void AddManipulationSpaceNodes(UniversalShapeDescription shape, bool hasAirMixing, double width, double height, double depth, GroupNode node, FilterAccess filterAccess) {
            // Coordinate system of real manipulation box has (0,0,0) on wall with exhaust air. Lower corner is at z=0.
            // Coordinate system used at this place has (0,0,0) in the middle of unit's centerline.
            var mrS = "MS"; // plocha ve ktere se nachazi manipulacni prostor [m2]
            var mrB = "MB"; // sirka manipulacniho boxu [m]
            var mrL = "ML"; // hloubka manipulacniho boxu [m]

            // Builds the key names. For example, no air mixing with a removable panel gives
            // "2_MS_RP", "2_MB_RP" and "2_ML_RP".
            if (!hasAirMixing) {
                mrS = "2_" + mrS;
                mrB = "2_" + mrB;
                mrL = "2_" + mrL;
            }
            if (filterAccess == FilterAccess.RemovablePanel) {
                mrS += "_RP";
                mrB += "_RP";
                mrL += "_RP";
            }
            var mrS2 = shape[mrS];
            var mrB2 = shape[mrB];
            var mrL2 = shape[mrL];
            // The extra 0.15 of height, together with the -0.075 shift below, keeps the top at
            // MB/2 and extends the bottom to -MB/2 - 0.15.
            var manipulationSpace = new Cuboid(mrS2, mrB2 + 0.15, mrL2);


            // Centring at -(width + MS) / 2 puts the cuboid's inner face on the -X wall at
            // -width/2.
            manipulationSpace.Transform(MatrixD3.Translation(-(width + mrS2) / 2, -0.075, 0));

            var manipulationSpaceNode = manipulationSpace.Node3D(Helper.CreateManipulationSpaceMaterial());
            manipulationSpaceNode.Layer = Helper.CreateManipulationSpaceLayer();
            // This tag lets CreateNode skip the node during the AV mirror and lets
            // AddDimensionsData find it.
            Helper.SetBoundingBoxDimesionsGroup(manipulationSpaceNode, Helper.ManipulationSpaceGroup);
            node.Children.Add(manipulationSpaceNode);
        }
        /// <summary>
        /// Adds two pipe assemblies each for the heater and the cooler. The first uses the smaller
        /// pipe and flange, the second the larger, and each has a border at the wall.
        /// </summary>
        private static void GenerateWaterConnections(Specification specification, GroupNode node, double width, double height, double depth, double depth1, double depth2) {

            var shape = specification.Data.ShapeDescription;
            var connectionHeigth = shape["F"];


            // Each array is null when that exchanger is missing. When both exist, the two may have
            // been swapped according to the heater/cooler order.
            GenerateWaterConnectionsPositions(specification, width, height, depth, depth1, depth2, connectionHeigth, out var waterHeaterPositions, out var waterCoolerPositions);

            // The border plate is reused for every connection. Each placement creates its own node
            // from it.
            var cone = CreateWaterConnectionBorder();
            // The pipe is F long and turned from the Y axis to the X axis, so it runs out from the
            // -X wall.
            var cylinder = new Cylinder(25.6e-3, connectionHeigth, true);
            cylinder.Transform(MatrixD3.RotationFromE2(Vector3.E1));
            var cylinder2 = new Cylinder(51.2e-3, 0.2e-1, true);
            cylinder2.Transform(MatrixD3.RotationFromE2(Vector3.E1));
            // The short flange ring is moved toward the outer end of the pipe, 0.04 in from -F/2.
            cylinder2.Transform(MatrixD3.Translation(-connectionHeigth / 2 + 0.4e-1, 0, 0));

            // cylinder3 and cylinder4 are the larger pipe and ring used at the second position of
            // each pair.
            var cylinder3 = new Cylinder(38.4e-3, connectionHeigth, true);
            cylinder3.Transform(MatrixD3.RotationFromE2(Vector3.E1));
            var cylinder4 = new Cylinder(64e-3, 0.2e-1, true);
            cylinder4.Transform(MatrixD3.RotationFromE2(Vector3.E1));
            cylinder4.Transform(MatrixD3.Translation(-connectionHeigth / 2 + 0.4e-1, 0, 0));


            // The heater uses the material from CreateModelAirOutletMaterial and the cooler the
            // one from CreateModelAirInletMaterial, both called with 1.5.
            SurfaceMaterial<Vector3> material = Helper.CreateModelAirOutletMaterial(1.5);
            SurfaceMaterial<Vector3> material2 = Helper.CreateModelAirInletMaterial(1.5);
            if (waterHeaterPositions != null) {

                IGeometryNode node3D = cylinder.Node3D(material);
                node3D.Transform(MatrixD3.Translation(waterHeaterPositions[0]));
                node.Children.Add(node3D);

                node3D = cylinder2.Node3D(material);
                node3D.Transform(MatrixD3.Translation(waterHeaterPositions[0]));
                node.Children.Add(node3D);

                node3D = cone.Node3D();
                // A shift of +F/2 from the pipe centre lands on the wall. For example, width 1.2
                // and F 0.2 give x = -0.7 + 0.1 = -0.6 = -width/2.
                node3D.Transform(MatrixD3.Translation(waterHeaterPositions[0] + new Vector3(connectionHeigth / 2, 0, 0)));
                node.Children.Add(node3D);

                node3D = cylinder3.Node3D(material);
                node3D.Transform(MatrixD3.Translation(waterHeaterPositions[1]));
                node.Children.Add(node3D);

                node3D = cylinder4.Node3D(material);
                node3D.Transform(MatrixD3.Translation(waterHeaterPositions[1]));
                node.Children.Add(node3D);

                node3D = cone.Node3D();
                node3D.Transform(MatrixD3.Translation(waterHeaterPositions[1] + new Vector3(connectionHeigth / 2, 0, 0)));
                node.Children.Add(node3D);

            }
            // Same assembly as the heater, with the cooler material.
            if (waterCoolerPositions != null) {

                IGeometryNode node3D = cylinder.Node3D(material2);
                node3D.Transform(MatrixD3.Translation(waterCoolerPositions[0]));
                node.Children.Add(node3D);

                node3D = cylinder2.Node3D(material2);
                node3D.Transform(MatrixD3.Translation(waterCoolerPositions[0]));
                node.Children.Add(node3D);

                node3D = cone.Node3D();
                node3D.Transform(MatrixD3.Translation(waterCoolerPositions[0] + new Vector3(connectionHeigth / 2, 0, 0)));
                node.Children.Add(node3D);

                node3D = cylinder3.Node3D(material2);
                node3D.Transform(MatrixD3.Translation(waterCoolerPositions[1]));
                node.Children.Add(node3D);

                node3D = cylinder4.Node3D(material2);
                node3D.Transform(MatrixD3.Translation(waterCoolerPositions[1]));
                node.Children.Add(node3D);

                node3D = cone.Node3D();
                node3D.Transform(MatrixD3.Translation(waterCoolerPositions[1] + new Vector3(connectionHeigth / 2, 0, 0)));
                node.Children.Add(node3D);
            }
        }

        /// <summary>
        /// Works out the two pipe centres per exchanger for the given layout. AddDimensionsData
        /// calls it as well as CreateNode, so the labels and the pipes line up.
        /// </summary>
        public static void GenerateWaterConnectionsPositions(Specification specification, double width, double height, double depth, double depth1, double depth2, double connectionHeight, out Vector3[] waterHeaterPositions, out Vector3[] waterCoolerPositions) {
            // A heater counts only when its specification is a Heater.Water.Specification. Any
            // other heater type yields no heater pipes.
            var waterHeaterSpecification = specification.Data.Heater?.Specification as Heater.Water.Specification;
            bool haveWaterHeater = specification.Data.Heater != null && waterHeaterSpecification != null;
            bool haveWaterCooler = specification.Data.Cooler != null;

            // Both outputs stay null when the unit has neither a heater nor a cooler.
            waterHeaterPositions = waterCoolerPositions = null;
            if (haveWaterHeater || haveWaterCooler) {

                // The pipe centre is half its length outside the -X wall. For example, width 1.2
                // and F 0.2 give x = -0.7.
                var spaceAfterCylinder = -(width + connectionHeight) / 2;

                // The first pipe sits at y -0.15 and the second 0.15 above the bottom face. The Z
                // offsets are counted from the L1 + L2 boundary, measured from +Z for AV and from
                // -Z otherwise.
                if (haveWaterHeater) {
                    if (specification.FlangeConfiguration == TypeOfFlangeConfiguration.AV) {
                        waterHeaterPositions = new[] {
                            new Vector3(spaceAfterCylinder, - 15e-2,  depth / 2 - depth1 - depth2 - 10e-2),
                            new Vector3(spaceAfterCylinder, -height / 2 + 15e-2, depth / 2 - depth1 - depth2 - 15e-2),
                        };
                    }
                    else {
                        var localDepth = depth;
                        waterHeaterPositions = new[] {
                            new Vector3(spaceAfterCylinder, - 15e-2, - localDepth / 2 + depth1 + depth2 + 10e-2),
                            new Vector3(spaceAfterCylinder, -height / 2 + 15e-2, - localDepth / 2 + depth1 + depth2 + 15e-2),
                        };
                    }
                }
                // The cooler uses 0.25 and 0.30 offsets against the heater's 0.10 and 0.15, which
                // keeps the two pairs apart along Z.
                if (haveWaterCooler) {
                    if (specification.FlangeConfiguration == TypeOfFlangeConfiguration.AV) {
                        waterCoolerPositions = new[] {
                            new Vector3(spaceAfterCylinder, - 15e-2, depth / 2 - depth1 - depth2 - 25e-2),
                            new Vector3(spaceAfterCylinder, -height / 2 + 15e-2, depth / 2 - depth1 - depth2 - 30e-2),
                        };
                    }
                    else {
                        waterCoolerPositions = new[] {
                            new Vector3(spaceAfterCylinder, - 15e-2, - depth / 2 + depth1 + depth2 + 25e-2),
                            new Vector3(spaceAfterCylinder, -height / 2 + 15e-2, - depth / 2 + depth1 + depth2 + 30e-2),
                        };
                    }
                }
            }
            // When the cooler comes first, the arrays are swapped so each exchanger takes the
            // other's slots.
            if (waterHeaterPositions != null && waterCoolerPositions != null && Helper.IsCoolerBeforeHeater(specification.Data)) {
                LorsaRa.Common.Helper.Swap(ref waterHeaterPositions, ref waterCoolerPositions);
            }
        }

        /// <summary>
        /// Adds at most one label per exchanger, showing "2x" plus the port description at the
        /// first pipe. Nothing is added when the description is null or empty.
        /// </summary>
        private static void GenerateWaterConnectionDimensions(List<IDimensionData<Vector3>> dimensionsData, Specification specification, Data data, double width, double height, double depth, double depth1, double depth2) {

            var waterDistanceFromend = specification.Data.ShapeDescription["F"];

            GenerateWaterConnectionsPositions(specification, width, height, depth, depth1, depth2, waterDistanceFromend, out var waterHeaterPositions, out var waterCoolerPositions);

            Vector3[] directions = null;
            Vector3 direction;

            // The candidate label directions and the label shift axis depend on the construction:
            // six directions and X for vertical, four and Y otherwise.
            if (specification.Construction == Construction.Vertical) {
                directions = new [] { new Vector3(0, 1, 1), new Vector3(0, 1, -1), new Vector3(0, -1, 1), new Vector3(0, -1, -1), new Vector3(1, 0, 1), new Vector3(1, 0, -1) };
                direction = Vector3.E1;
            }
            else {
                directions = new [] { new Vector3(0, 1, 1), new Vector3(0, 1, -1), new Vector3(1, 1, 0), new Vector3(-1, 1, 0) };
                direction = Vector3.E2;

            }

            if (waterHeaterPositions != null) {
                var waterPortDescription = Helper.WaterPortDescription(specification.Data.Heater);
                if (!string.IsNullOrEmpty(waterPortDescription)) {
                    foreach (var point in waterHeaterPositions) {
                        Dimension1Data<Vector3> dimension = new Dimension1Data<Vector3> {
                            Value = "2x" + waterPortDescription,
                            Tag = Helper.WaterPortsGroup
                        };
                        // The label is moved half of F along the shift axis. For vertical
                        // construction with width 1.2 and F 0.2, x = -0.7 + 0.1 = -0.6, at the
                        // wall.
                        dimension.Positions.Add(new Dimension1Position<Vector3>(point + direction * waterDistanceFromend * 0.5, directions));
                        dimensionsData.Add(dimension);
                        // Only the first position is labelled, and the "2x" text covers both
                        // connections.
                        break;
                    }
                }
            }
            // The same labelling is applied to the cooler.
            if (waterCoolerPositions != null) {
                var waterPortDescription = Helper.WaterPortDescription(specification.Data.Cooler);
                if (!string.IsNullOrEmpty(waterPortDescription)) {
                    foreach (var point in waterCoolerPositions) {
                        Dimension1Data<Vector3> dimension = new Dimension1Data<Vector3> {
                            Value = "2x" + waterPortDescription
                        };
                        dimension.Positions.Add(new Dimension1Position<Vector3>(point + direction * waterDistanceFromend * 0.5, directions));
                        dimension.Tag = Helper.WaterPortsGroup;
                        dimensionsData.Add(dimension);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Places six copies of one foot mesh. Right-hand feet go at the -Z end and at the two
        /// internal section boundaries. Left-hand feet, turned half a turn about the vertical axis
        /// through their own anchor, go at the two boundaries and the +Z end.
        /// </summary>
        private void AddFeetNodes(Specification specification, double width, double height, double depth, double depth1, double depth2, GroupNode node) {

            var plateDepth = 2e-2;
            var feetHeight = 15e-2;
            var feetDepth = 15e-2;

            // plateDepth is passed as the plate-width argument.
            var feetGeometry = CreateFeetGeometry(width, plateDepth, feetHeight, feetDepth);


            var geometryNode = feetGeometry.Node3D();
            geometryNode.Transform(MatrixD3.Translation(new Vector3(width / 2, -height / 2, -depth / 2)));
            Helper.AddFeetNode(node, geometryNode);

            geometryNode = feetGeometry.Node3D();
            var position = new Vector3(-width / 2, -height / 2, -depth / 2 + depth1);
            geometryNode.Transform(MatrixD3.Translation(position));
            // The rotation pivots about the foot's own anchor, so the foot turns in place and
            // stays where it was moved.
            geometryNode.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI, position));
            Helper.AddFeetNode(node, geometryNode);

            geometryNode = feetGeometry.Node3D();
            geometryNode.Transform(MatrixD3.Translation(new Vector3(width / 2, -height / 2, -depth / 2 + depth1)));
            Helper.AddFeetNode(node, geometryNode);




            geometryNode = feetGeometry.Node3D();
            position = new Vector3(-width / 2, -height / 2, -depth / 2 + depth1 + depth2);
            geometryNode.Transform(MatrixD3.Translation(position));
            geometryNode.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI, position));
            Helper.AddFeetNode(node, geometryNode);

            geometryNode = feetGeometry.Node3D();
            geometryNode.Transform(MatrixD3.Translation(new Vector3(width / 2, -height / 2, -depth / 2 + depth1 + depth2)));
            Helper.AddFeetNode(node, geometryNode);

            geometryNode = feetGeometry.Node3D();
            // This last foot is anchored at +depth/2, not at the L1 + L2 boundary.
            position = new Vector3(-width / 2, -height / 2, depth / 2);
            geometryNode.Transform(MatrixD3.Translation(position));
            geometryNode.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI, position));
            Helper.AddFeetNode(node, geometryNode);
        }

        // textove popisky
        private static void GenerateDecals(double width, double height, double depth, GroupNode node) {
            var alpha = 65e-2;
            // The call passes the lower row's height (height/2) and its centre offset (height/4).
            Helper.GenerateRedTextLabelVertical("DUOVENT", "Modular RV", width, height / 2, depth, node, alpha, 10e-2, 150, 25e-2, height / 4);
        }

        /// <summary>
        /// Returns an octagon in the YZ plane at x = 0, spanning ±0.08 in Y and ±0.06 in Z.
        /// GenerateWaterConnections moves it onto the wall face at each pipe.
        /// </summary>
        public static Polygon CreateWaterConnectionBorder() {
            return new Polygon(new NotifyChangeList<Vector3>(
                                   new [] {   new Vector3(0, -0.08, 0.03),
                                                    new Vector3(0, -0.08, -0.03),
                                                    new Vector3(0, -0.04, -0.06),
                                                    new Vector3(0, 0.04, -0.06),
                                                    new Vector3(0, 0.08, -0.03),
                                                    new Vector3(0, 0.08, 0.03),
                                                    new Vector3(0, 0.04, 0.06),
                                                    new Vector3(0, -0.04, 0.06) }));
        }
        /// <summary>
        /// Builds the foot mesh by cutting a long cylinder and two box notches out of a base block,
        /// then caches the result.
        /// </summary>
        public static PolygonMesh CreateFeetGeometry(double width, double plateWidth, double feetHeight, double feetDepth) {
            // The cache key combines this type, a fixed name, the bytes of width and the hash of
            // the surface mesh parameters.
            var geometryHash = new GeometryValueHash(typeof(Model3DFactory));
            CollectionsHelper.CopyTo(System.Text.Encoding.ASCII.GetBytes("DuoventModularRVFeet"), geometryHash.ValueHashCodes);
            CollectionsHelper.CopyTo(BitConverter.GetBytes(width), geometryHash.ValueHashCodes);
            var cacheKey = new GeometryValueHashCacheKey(geometryHash, Helper.SurfaceMeshParametes.ValueHash, typeof(PolygonMesh));
            // On a cache hit the cached mesh is returned without being rebuilt.
            var cachedMesh = MeshCache<PolygonMesh>.Instance.GetCachedMesh(cacheKey)?.CloneOrDefault();
            if (cachedMesh != null) {
                return cachedMesh.CloneOrDefault();
            }

            var mainBox = Helper.CreateFeetGeometry3(width, feetHeight, feetDepth, plateWidth);

            // The cylinder, 1.1 times the width long, is turned a quarter turn about Z to lie
            // along X and moved to -width/2, so it reaches past the block at both ends.
            var feetBox = new Cylinder(0.1, width * 1.1, true);
            feetBox.Transform(MatrixD3.Rotation(Vector3.E3, Math.PI / 2));
            feetBox.Transform(MatrixD3.Translation(-width / 2, -feetHeight / 2, feetHeight / 2));

            // The first notch cutter is captured at x = -width/3, before the translation below
            // moves the same cuboid on by another -width/3.
            var gap = new Cuboid(0.25, 0.1, 0.1);
            gap.Transform(MatrixD3.Translation(-width / 3, -feetHeight / 2, 0));
            var intersectable = gap.CreateIntersectable();

            var mainBoxPolygon = mainBox.ToPolygons(Helper.SurfaceMeshParametes);
            var feetBoxPolygon = feetBox.ToPolygons(Helper.SurfaceMeshParametes);
            var gapPolygon = gap.ToPolygons(Helper.SurfaceMeshParametes);

            // This moves the cuboid to -2·width/3 for the second notch.
            gap.Transform(MatrixD3.Translation(-width / 3, 0, 0));
            var intersectable2 = gap.CreateIntersectable();
            var gapPolygon2 = gap.ToPolygons(Helper.SurfaceMeshParametes);

            // The base polygons are split along each cutter's surface with a 1e-3 tolerance before
            // the subtractions below, so the cuts fall on polygon edges.
            MeshHelper.IntersectPolygonPolygon(mainBoxPolygon, feetBoxPolygon, 1e-3, false, null, true);
            MeshHelper.IntersectPolygonPolygon(mainBoxPolygon, gapPolygon, 1e-3, false, null, true);
            MeshHelper.IntersectPolygonPolygon(mainBoxPolygon, gapPolygon2, 1e-3, false, null, true);


            // Subtracts the cylinder and both notches with the same tolerance used for the splits.
            MeshHelper.DoSubtract(mainBoxPolygon, feetBox.CreateIntersectable(), 1e-3);
            MeshHelper.DoSubtract(mainBoxPolygon, intersectable, 1e-3);
            MeshHelper.DoSubtract(mainBoxPolygon, intersectable2, 1e-3);

            // Runs Optimize on the mesh before it goes into the cache.
            mainBoxPolygon.Optimize(new SurfaceMeshOptimizationParameters(true, true, new Tolerances(1e-3, 1e-6, 0), false));
            MeshCache<PolygonMesh>.Instance.Add(cacheKey, mainBoxPolygon);
            return mainBoxPolygon;
        }
    }
}
