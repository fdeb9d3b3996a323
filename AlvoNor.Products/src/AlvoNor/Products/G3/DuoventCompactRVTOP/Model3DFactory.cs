/*
 * Builds the 3D scene model and the dimension annotations for this compact top-flanged unit from
 * the shape description in its specification. CreateNode assembles a group node from several
 * parts: a main body cuboid, manipulation space boxes, four top flanges, feet, water drain stubs,
 * heater and cooler connection stubs, an optional regulator box and side decors. It then writes
 * each flange's position and direction onto the four air port data objects. AddDimensionsData
 * annotates a scene node with air port, drain, water connection, bounding box and manipulation
 * space dimensions. Both paths get drain and water connection coordinates from the same static
 * helpers and offsets, so geometry and annotations agree. Most shape lookups read a plain key when
 * air mixing or circulation is present and the "2_"-prefixed key otherwise.
 */
namespace AlvoNor.Products.G3.DuoventCompactRVTOP
{
    using LorsaRa.Common.Collections;
    using LorsaRa.Data;
    using LorsaRa.Math.LinearAlgebra;
    using LorsaRa.Math.LinearAlgebra.Geometry;
    using LorsaRa.Math.LinearAlgebra.Geometry.D2;
    using LorsaRa.Math.LinearAlgebra.Geometry.D3;
    using LorsaRa.Modelling.Dimensions;
    using LorsaRa.Modelling.Scene.Materials;
    using LorsaRa.Modelling.Scene.Nodes;
    using LorsaRa.Modelling.Scene.Nodes.D3;
    using AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Water;
    using AlvoNor.Products.G9.DIGIREG;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using static LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper;
    using Colors = LorsaRa.Common.Colors.Colors;
    using AlvoNor.Products.G3.DuoventCompactDVTop2018.Heater.Water;

    using Helper = AlvoNor.Products.Helper;
    using Ellipse = LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;
    using Rectangle = LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle;

    /// <summary>
    /// Creates Model3D for DuoventR type of air handling unit.
    /// </summary>
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        // water exhaust drain
        private const double _waterExhaustDiameter = 0.019;
        /// <summary>
        /// Length of each drain stub cylinder drawn in CreateNode; the drain positions sit 0.035
        /// below the bottom face, half this length.
        /// </summary>
        private const double _waterExhaustHeight = 0.07;
        /// <summary>
        /// Length of each water connection stub; it also places the stub centre half this length
        /// outside the left face and shifts the water connection label anchors by half this length.
        /// </summary>
        private const double _waterConnectionHeight = 0.07;
        /// <summary>
        /// Initializes a new instance of the <see cref="Model3DFactory"/> class.
        /// </summary>
        /// <param name="specification">
        /// 	The specification.
        /// </param>
        public Model3DFactory(Specification specification)
            : base(specification, true)
        {
        }


        /// <summary>
        /// Adds the dimensions data to specified scene node.
        /// </summary>
        /// <param name="sceneNode">
        /// The scene node.
        /// </param>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            // Base dimension data is added first; this method then gathers its own list and sets
            // it on the node at the end.
            base.AddDimensionsData(sceneNode);

            // Port regions are refreshed before the four air port data objects are read for their
            // dimensions below.
            var data = this.Specification.Data as Data;
            data.UpdatePortRegions();
            // Corner points of the main box, shared by every port dimension created in this
            // method.
            var corners = Helper.MainBoxCorners(sceneNode);

            var dimensionsData = new List<IDimensionData<Vector3>>();

            // air ports
            var pds1 = new List<PortDimensionData>(4);
            // pds2 collects the two water drain ports so they can be added as their own group,
            // apart from the air ports in pds1.
            var pds2 = new List<PortDimensionData>(2);
            // AddNotNull skips any port for which no dimension data is created; the boolean is
            // true for each input port and false for each output port.
            pds1.AddNotNull(Helper.CreatePortDimensionData(data.AirInletInputPortData, true, corners));
            pds1.AddNotNull(Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, corners));

            pds1.AddNotNull(Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, corners));
            pds1.AddNotNull(Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, corners));


            // Same sizes as CreateNode computes, so the annotations line up with the drawn
            // geometry.
            GetDimensions(this.Specification as Specification, out var width, out var height, out var depth, out var flangeDepth, out var flangeWidth, out var flangeHeight);
            var shape = (this.Specification as Specification).Data.ShapeDescription;
            // Chooses between plain and "2_" shape keys in the same way CreateNode does.
            var hasAirMixingOrCirculation = Helper.HasAirMixing(this.Specification)||Helper.HasCirculation(this.Specification);
            // One port template with a circular region of the drain diameter; it is re-oriented
            // before each drain's dimension data is created.
            var pd = new LorsaRa.Products.Specifications.PortData
            {
                Region = new Ellipse(_waterExhaustDiameter)
            };
            // Same K/K1 (or 2_K/2_K1) offsets that GetExhaustOffsets returns, so the drain
            // annotations match the drawn stubs.
            var depthOffset1=hasAirMixingOrCirculation?shape["K"]:shape["2_K"];
            var depthOffset2=hasAirMixingOrCirculation?shape["K1"]:shape["2_K1"];
            // The -0.035 vertical offset matches the one CreateNode uses for the drain stubs.
            foreach (var exhaustPosition in GetWaterExhaustPositions(width,height,depth,depthOffset1,depthOffset2,-0.035))
            {
                // Each drain port points down along negative E2 and is passed to
                // CreatePortDimensionData as an output port.
                Helper.SetPortOrientation(pd, new LorsaRa.Products.PortOrientation<Vector3>(exhaustPosition, Vector3.E2Negated));
                pds2.Add(Helper.CreatePortDimensionData(pd, false, corners));
            }

            // Heater and cooler connection labels are appended straight to dimensionsData rather
            // than through a port group.
            GenerateWaterConnectionDimensions(dimensionsData, this.Specification as Specification, data, width, height, depth, hasAirMixingOrCirculation);

            // final dimensions
            Helper.AddPortsDimensionsData(
                dimensionsData,
                pds1,
                Helper.ValueDelegate,
                Helper.EllipseValueDelegate,
                Helper.ValueDelegate,
                Helper.AirPortsGroup);

            // Drain ports go into the water exhaust group, using the same value delegates as the
            // air ports.
            Helper.AddPortsDimensionsData(
              dimensionsData,
              pds2,
              Helper.ValueDelegate,
              Helper.EllipseValueDelegate,
              Helper.ValueDelegate,
              Helper.WaterExhaustPortsGroup);

            // Bounding box dimensions for the whole scene node; the per-child cuboid dimensions
            // below set the same three flags.
            Helper.GenerateAllBoundingBoxDimensionData(
                sceneNode,
                dimensionsData,
                true,
                true,
                true);
            // Children tagged with the bounding box group get their own cuboid dimensions;
            // CreateNode tags the main body this way. A child without a bounding box is skipped.
            foreach (var childNode in sceneNode.Children.Where(n => string.Equals(Helper.BoundingBoxGroup, Helper.BoundingBoxDimesionsGroup(n))))
            {
                var bbox = childNode.BoundingBox;
                if (bbox != null)
                {
                    Helper.AddCuboidDimensionData(dimensionsData, bbox, Helper.BoundingBoxGroup, true, true, true);
                }
            }

            // manipulation space size
            var bs = sceneNode.BoundingBox;
            // Label anchor for the manipulation space: it starts at the bounding box position,
            // then moves to 0.7 below the top along X2 and 0.4 below the position along X1.
            // Example: a top at 1.0 gives X2 = 0.3.
            var position = bs.Position;
            position.X2 = bs.MaxCorner.X2 - 0.7;
            position.X1 = bs.Position.X1 - 0.4;
            var mdd = new Dimension1Data<Vector3>();
            // Two short leader directions, each 0.01 long, along E2 and E3.
            mdd.Positions.Add(new Dimension1Position<Vector3>(position, new[] { new Vector3(0.0, 0.01, 0.0), new Vector3(0.0, 0.0, 0.01) }));
            mdd.Value = AlvoNor.Products.Properties.Resources.ManipulationSpace;
            mdd.Tag = Helper.ManipulationSpaceGroup;
            dimensionsData.Add(mdd);
            sceneNode.SetDimensionData(dimensionsData);
        }

        /// <summary>
        /// Creates the scene node.
        /// </summary>
        /// <returns>
        /// The scene node.
        /// </returns>
        protected override ISceneNode<Vector3> CreateNode()
        {
            // Every size used below comes from the shape description of the specification's data.
            var specification = this.Specification as Specification;
            var data = specification.Data;
            var shape = data.ShapeDescription;
            var flangeConfiguration = specification.FlangeConfiguration;

            var result = new GroupNode();
            _ = data.Heater?.Specification as Specification;

            // True selects the plain shape keys and false the "2_"-prefixed ones in every helper
            // this method calls.
            var hasAirMixingOrCirculation = Helper.HasAirMixing(specification)||Helper.HasCirculation(specification);
            GetDimensions(specification, out var width, out var height, out var depth, out var flangeDepth, out var flangeWidth, out var flangeHeight);

            // The main body is given half sizes, so it spans ±width/2, ±height/2 and ±depth/2
            // around the origin, with 0.01 slanted edges. Every other placement in this class is
            // measured from those faces. The tag makes AddDimensionsData dimension it.
            var node = CreateCuboidWithSlantEdges(width / 2.0, height / 2.0, depth / 2.0, 0.01).Node3D();
            Helper.SetBoundingBoxDimesionsGroup(node, Helper.BoundingBoxGroup);
            result.Children.Add(node);

            // The manipulation space boxes get their own material, layer and group tag.
            AddManipulationSpaceNodes(shape, width, height, depth, result, flangeConfiguration, hasAirMixingOrCirculation,specification);

            // Index order in both arrays: 0 inlet input, 1 inlet output, 2 exhaust input, 3
            // exhaust output. This matches the port data assignments at the end of the method.
            var flangePositions = new Vector3[4];
            var flangeDirections = new Vector3[4];

            GenerateFlangeOrientations(specification.FlangeConfiguration, shape, hasAirMixingOrCirculation, width, height, depth, flangeDepth, flangePositions, flangeDirections);

            var flanges = new IGeometryNode[4];
            // One open box mesh serves all four flanges. It gets half sizes from E, D and the
            // fixed 0.001 flange depth. A quarter turn about E1 moves the thin 0.001 side onto the
            // vertical axis, so the flange lies flat on the top face.
            var flangeMesh = Helper.CreateOpenBoxNode(new Size3(flangeHeight / 2.0, flangeWidth / 2.0, flangeDepth / 2.0), 0.02);
            flangeMesh.Transform(MatrixD3.Rotation(Vector3.E1, 0.5 * Math.PI));
            // Each flange gets its own node from the shared mesh so that it can be translated
            // separately.
            for (var n = 0; n < flanges.Length; n++)
            {
                flanges[n] = flangeMesh.Node3D();
            }

            for (var i = 0; i < 4; i++)
            {
                // Each flange moves to the top-face position computed for its index by
                // GenerateFlangeOrientations.
                flanges[i].Transform(MatrixD3.Translation(flangePositions[i]));
            }

            result.Children.Add(flanges);

            // L1 is converted from a distance from the -depth/2 end into a centre-relative Z, and
            // zero becomes NaN before the value goes to the feet builder. Example: depth 2.0 and
            // L1 0.4 give -0.6.
            var shapeL1 = hasAirMixingOrCirculation ? shape["L1"] : shape["2_L1"];
            if (shapeL1 == 0)
            {
                shapeL1 = double.NaN;
            }
            else
            {
                shapeL1 -= depth / 2.0;
            }
            // Feet come from the static builder of the DuoventCompactDVTop2018 factory, which gets
            // the centre-relative L1.
            DuoventCompactDVTop2018.Model3DFactory.AddFeetNodes(depth, width, height, shapeL1, result);

            // One shared cylinder of the drain diameter and stub length, with one node per
            // position from GetWaterExhaustPositions.
            var waterExhaustCylinder = new Cylinder(_waterExhaustDiameter, _waterExhaustHeight, true);
            GetExhaustOffsets(shape, hasAirMixingOrCirculation, out var depthOffset1, out var depthOffset2);
            foreach (var position in GetWaterExhaustPositions(width, height, depth, depthOffset1, depthOffset2, -0.035))
            {
                var waterExhaustNode = waterExhaustCylinder.Node();
                waterExhaustNode.Transform(MatrixD3.Translation(position));
                result.Children.Add(waterExhaustNode);
            }

            // Heater and cooler connection stubs, placed by GenerateWaterConnectionsPositions.
            GenerateWaterConnections(specification, result, width, height, depth, hasAirMixingOrCirculation);

            // regulator space
            if (Helper.ContainsRegulator(specification, out var regulatorPlacement))
            {
                // Only placement L adds a box. It is centred on X = 0 and pushed past an end face
                // by half its own depth: towards +Z for the L flange configuration and towards -Z
                // otherwise.
                if (regulatorPlacement == RegulatorPlacement.L)
                {
                    var boundingCuboid = new Cuboid(0.66, 0.28, 0.12);
                    var boundingNode = boundingCuboid.Node3D();
                    if (flangeConfiguration == TypeOfFlangeConfiguration.L)
                    {
                        boundingNode.Transform(MatrixD3.Translation(0.0, boundingCuboid.HalfSize.Height + boundingCuboid.HalfSize.Height, depth / 2.0 + boundingCuboid.HalfSize.Depth));
                    }
                    else
                    {
                        boundingNode.Transform(MatrixD3.Translation(0.0, boundingCuboid.HalfSize.Height, -depth / 2.0 - boundingCuboid.HalfSize.Depth));
                    }
                    Helper.SetBoundingBoxDimesionsGroup(boundingNode, Helper.MaRBoxGroup);
                    result.Children.Add(boundingNode);
                }

            }

            // Labels and strips on the side faces; the flange configuration decides which Z side
            // the offset strips and the label take.
            this.GenerateDecors(shape, width, height, depth, result, flangeConfiguration, hasAirMixingOrCirculation);

            // Each air port stores its flange position and direction, plus E3 as a third vector,
            // under the appearance property. The flange array index matches the port.
            data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(
                flangePositions[0],
                flangeDirections[0],
                Vector3.E3);

            data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(
                flangePositions[1],
                flangeDirections[1],
                Vector3.E3);

            data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(
                flangePositions[2],
                flangeDirections[2],
                Vector3.E3);

            data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(
                flangePositions[3],
                flangeDirections[3],
                Vector3.E3);
            // Branch line points are generated for the four ports just oriented, using 0.80 ×
            // height; for example, height 1.2 gives 0.96.
            Helper.GenerateBranchLinePointsForTopFlanges(data.AirInletInputPortData, data.AirInletOutputPortData, data.AirExhaustInputPortData, data.AirExhaustOutputPortData, result, height * 0.80, hasAirMixingOrCirculation);
            return result;
        }
        /// <summary>
        /// Adds dimensions, texture maps, decors, to given node.
        /// </summary>
        private void GenerateDecors(
                UniversalShapeDescription shape,
                double width,
                double height,
                double depth,
                GroupNode node,
                TypeOfFlangeConfiguration flangeOrientation,
                bool hasAirMixingOrCirculation)
        {
            // zd is +1 for the L flange configuration and -1 otherwise; it mirrors the Z offsets
            // of the strips, and the label is placed on the -zd side.
            var zd = flangeOrientation == TypeOfFlangeConfiguration.L ? 1.0 : -1.0;
            var material = Helper.CreateCurveMaterial(LorsaRa.Common.Colors.Colors.Black);

            Helper.GenerateRectanglesFrontBack(width, height, depth, node, material);
            Helper.GenerateRedTextLabelVertical("DUOVENT", "COMPACT RV TOP", width, height, depth, node, -1 * zd, 0.10);
            // Left-face strips: each rectangle is turned a quarter turn about E2 into the YZ
            // plane, then moved to X = -width/2. This first one is a centred strip, 0.05 wide and
            // height - 0.1 long.
            var r = new Rectangle(0.05, height - 0.1)
              .Node3D(material);
            r.Transform(MatrixD3.Rotation(Vector3.E2, 0.5 * Math.PI));
            r.Transform(MatrixD3.Translation(-width / 2.0, 0.0, 0.0));
            node.Children.Add(r);

            // Horizontal strip on the zd side, depth/2 - 0.075 long, centred at Z = zd × ((depth -
            // 0.1)/4 + 0.0125). Example: depth 2.0 gives Z = 0.4875 × zd.
            r = new Rectangle(depth / 2 - 0.05 - 0.025, 0.05)
             .Node3D(material);
            r.Transform(MatrixD3.Rotation(Vector3.E2, 0.5 * Math.PI));
            r.Transform(MatrixD3.Translation(-width / 2.0, 0.0, zd * (((depth - 0.10) / 4.0) + 0.0125)));
            node.Children.Add(r);

            // Two vertical strips, each ((height - 0.1) - 0.05)/2 long, at Y = ±((height - 0.1)/4
            // + 0.0125) and Z = zd × (depth - 0.1)/4. Example: height 1.2 gives length 0.525 at Y
            // = ±0.2875.
            r = new Rectangle(0.05, ((height - 0.1) - 0.05) / 2.0)
              .Node3D(material);
            r.Transform(MatrixD3.Rotation(Vector3.E2, 0.5 * Math.PI));
            r.Transform(MatrixD3.Translation(-width / 2.0, ((height - 0.1) / 4.0) + 0.0125, zd * (((depth - 0.10) / 4.0) + 0.0000)));
            node.Children.Add(r);

            r = new Rectangle(0.05, ((height - 0.1) - 0.05) / 2.0)
              .Node3D(material);
            r.Transform(MatrixD3.Rotation(Vector3.E2, 0.5 * Math.PI));
            r.Transform(MatrixD3.Translation(-width / 2.0, -(((height - 0.1) / 4.0) + 0.0125), zd * (((depth - 0.10) / 4.0) + 0.0000)));
            node.Children.Add(r);

            // One bordered panel of (depth - 0.1) by (height - 0.1), added to both side faces at X
            // = ±width/2.
            var c = new Rectangle(depth - 0.1, height - 0.1)
            {
                Mode = GeometryWithBorderModes.HasContentWithBorder
            };
            r = c.Node3D(material);
            r.Transform(MatrixD3.Rotation(Vector3.E2, 0.5 * Math.PI));
            r.Transform(MatrixD3.Translation(-width / 2.0, 0.0, 0.0));
            node.Children.Add(r);

            r = c.Node3D(material);
            r.Transform(MatrixD3.Rotation(Vector3.E2, 0.5 * Math.PI));
            r.Transform(MatrixD3.Translation(width / 2.0, 0.0, 0.0));
            node.Children.Add(r);
        }
        /// <summary>
        /// depth1 is K (or 2_K), the distance of the first drain from the -depth/2 end; depth2 is
        /// K1 (or 2_K1), the further distance to the second drain.
        /// </summary>
        private static void GetExhaustOffsets(UniversalShapeDescription shape,bool hasAirMixingOrCirculation,out double depth1,out double depth2)
        {
            depth1 = hasAirMixingOrCirculation?shape["K"]:shape["2_K"];
            depth2 = hasAirMixingOrCirculation?shape["K1"]:shape["2_K1"];
        }
        /// <summary>
        /// Width is A, height is B and depth comes from GetDepth; flange width is D, flange height
        /// is E, and flange depth is a fixed 0.001 so the flange is a thin plate.
        /// </summary>
        private static void GetDimensions(Specification specification, out double width, out double height, out double depth, out double flangeDepth, out double flangeWidth, out double flangeHeight)
        {
            UniversalShapeDescription shape = specification.Data.ShapeDescription;
            width = shape["A"];
            height = shape["B"];
            depth = GetDepth(shape, Helper.HasAirMixing(specification)||Helper.HasCirculation(specification));
            flangeWidth = shape["D"];
            flangeDepth = 0.001;
            flangeHeight = shape["E"];
        }
        /// <summary>
        /// Returns L when air mixing or circulation is present and 2_L otherwise; GetDimensions
        /// calls it, so both CreateNode and AddDimensionsData use this depth.
        /// </summary>
        public static double GetDepth(UniversalShapeDescription shape, bool hasAirMixingOrCirculation)
        {
            if(!hasAirMixingOrCirculation)
            {
                return shape["2_L"];
            }
            return shape["L"];
        }
        /// <summary>
        /// Two drain positions 0.261 in from the left face, verticalOffset below the bottom face,
        /// at Z = -depth/2 + depthOffset1 and -depth/2 + depthOffset1 + depthOffset2. Example:
        /// width 1.2, height 1.0, depth 2.0, K 0.5, K1 0.6 and offset -0.035 give (-0.339, -0.535,
        /// -0.5) and (-0.339, -0.535, 0.1).
        /// </summary>
        private static Vector3[] GetWaterExhaustPositions(double width,double height,double depth,double depthOffset1,double depthOffset2,double verticalOffset)
        {
            return new[]
            {
                new Vector3(-width * 0.5 + 0.261, -height * 0.5 + verticalOffset , -depth / 2.0 + depthOffset1),
                new Vector3(-width * 0.5 + 0.261, -height * 0.5 + verticalOffset , -depth / 2.0 + depthOffset1 + depthOffset2)
            };
        }
        /// <summary>
        /// Puts four flanges in a row on the top face (X = 0, Y = height/2) along Z, starting at
        /// -depth/2 + X. The row is flange E, gap Z, flange E, gap W, flange E, gap Z, flange E,
        /// with each centre half an E into its flange. From the -Z end, the L configuration fills
        /// slots 1, 2, 3, 0 and the other configuration the reverse, 0, 3, 2, 1. Directions don't
        /// depend on the configuration: 0 and 2 face down along negative E2, and 1 and 3 face up.
        /// </summary>
        private static void GenerateFlangeOrientations(TypeOfFlangeConfiguration flangeConfiguration, UniversalShapeDescription shape, bool hasAirMixingOrCirculation, double width, double height, double depth, double flangeDepth, Vector3[] flangePositions, Vector3[] flangeDirections)
        {
            var xOffset = hasAirMixingOrCirculation ? shape["X"] : shape["2_X"];
            var eHeight = hasAirMixingOrCirculation ? shape["E"] : shape["2_E"];
            var zOffset = hasAirMixingOrCirculation ? shape["Z"] : shape["2_Z"];
            var depth10 = hasAirMixingOrCirculation ? shape["W"] : shape["2_W"];

            var h = height / 2.0;
            // Example: depth 2.0, X 0.1, E 0.3, Z 0.05 and W 0.2 put the four centres at Z =
            // -0.75, -0.4, 0.1 and 0.45.
            if (flangeConfiguration == TypeOfFlangeConfiguration.L)
            {
                flangePositions[1] = new Vector3(
                    0.0,
                    h,
                       -depth / 2.0 + xOffset + eHeight / 2.0);
                flangePositions[2] = new Vector3(
                    0.0,
                    h,
                       -depth / 2.0 + xOffset + eHeight + zOffset + eHeight / 2.0);
                flangePositions[3] = new Vector3(
                    0.0,
                    h,
                        -depth / 2.0 + xOffset + eHeight + zOffset + eHeight + depth10 + eHeight / 2.0);
                flangePositions[0] = new Vector3(
                    0.0,
                    h,
                         -depth / 2.0 + xOffset + eHeight + zOffset + eHeight + depth10 + eHeight + zOffset + eHeight / 2.0);
            }
            else
            {
                flangePositions[0] = new Vector3(
                    0.0,
                    h,
                       -depth / 2.0 + xOffset + eHeight / 2.0);
                flangePositions[3] = new Vector3(
                    0.0,
                    h,
                       -depth / 2.0 + xOffset + eHeight + zOffset + eHeight / 2.0);
                flangePositions[2] = new Vector3(
                    0.0,
                    h,
                       -depth / 2.0 + xOffset + eHeight + zOffset + eHeight + depth10 + eHeight / 2.0);
                flangePositions[1] = new Vector3(
                    0.0,
                    h,
                         -depth / 2.0 + xOffset + eHeight + zOffset + eHeight + depth10 + eHeight + zOffset + eHeight / 2.0);
            }
            flangeDirections[0] = Vector3.E2Negated;
            flangeDirections[1] = Vector3.E2;
            flangeDirections[2] = Vector3.E2Negated;
            flangeDirections[3] = Vector3.E2;
        }
        /// <summary>
        /// Always adds one box beside the left face, sized MS along X, MB high and ML* or ML along
        /// Z. It is centred at X = -(MS + width)/2, which is MS/2 beyond -width/2; for example,
        /// width 1.2 and MS 0.8 give -1.0.
        /// </summary>
        private static void AddManipulationSpaceNodes(UniversalShapeDescription shape, double width, double height, double depth, GroupNode node, TypeOfFlangeConfiguration flangeOrientation, bool hasAirMixingOrCirculation, Specification specification)
        {
            var manipulationSpaceDepth = shape["MS"];
            var manipulationSpaceWidth = shape["MA"];
            var manipulationSpaceHeight = shape["MB"];
            var manipulationSpaceLowerSegmentWidth = hasAirMixingOrCirculation ? shape["ML*"] : shape["ML"];
            var additionalWidthFromFlangeService = 0.8;
            var cuboid = new Cuboid(new Size3(manipulationSpaceDepth, manipulationSpaceHeight, manipulationSpaceLowerSegmentWidth))
                         .Node3D(Helper.CreateManipulationSpaceMaterial());
            cuboid.Transform(MatrixD3.Translation(-(manipulationSpaceDepth + width) / 2, 0.0, 0.0));
            cuboid.Layer = Helper.CreateManipulationSpaceLayer();
            Helper.SetBoundingBoxDimesionsGroup(cuboid, Helper.ManipulationSpaceGroup);
            node.Children.Add(cuboid);

            // A second box is added only when the regulator's specification is the DIGIREG type
            // and its placement is neither C nor D.
            if (specification?.Regulator?.Specification is not G9.DIGIREG.Specification regulator)
            {
                return;
            }
            var digiregPlacement = regulator.Value<RegulatorPlacement>(Helper.RegulatorPlacementProperty);
            if (digiregPlacement == RegulatorPlacement.C || digiregPlacement == RegulatorPlacement.D)
            {
                return;
            }
            // The second box is MA by MB by a fixed 0.8, centred at -(0.8 + depth)/2 for the L
            // configuration and at +(0.8 + depth)/2 otherwise. Example: depth 2.0 gives Z = ∓1.4.
            cuboid = new Cuboid(new Size3(manipulationSpaceWidth, manipulationSpaceHeight, additionalWidthFromFlangeService))
                    .Node3D(Helper.CreateManipulationSpaceMaterial());
            if (flangeOrientation == TypeOfFlangeConfiguration.L)
            {
                cuboid.Transform(MatrixD3.Translation(0.0, 0.0, -(additionalWidthFromFlangeService + depth) / 2));
            }
            else
            {
                cuboid.Transform(MatrixD3.Translation(0.0, 0.0, (additionalWidthFromFlangeService + depth) / 2));
            }
            cuboid.Layer = Helper.CreateManipulationSpaceLayer();
            Helper.SetBoundingBoxDimesionsGroup(cuboid, Helper.ManipulationSpaceGroup);
            node.Children.Add(cuboid);
        }
        /// <summary>
        /// Generate dimensions for water connections.
        /// </summary>
        private static void GenerateWaterConnections(
                Specification specification,
                GroupNode node,
                double width,
                double height,
                double depth,
                bool hasCirculationOrMixing)
        {
            // Positions come from the same routine that AddDimensionsData uses, so stubs and
            // labels agree; either array may be null, and then nothing is drawn for it.
            GenerateWaterConnectionsPositions(specification, hasCirculationOrMixing, width, height, depth, out var waterHeaterPositions, out var waterCoolerPositions);

            // One cylinder, 0.0256 across and a connection length long, turned from E2 onto E1 so
            // that each stub points along X out of the left face.
            var cylinder = new Cylinder(0.0256, _waterConnectionHeight, true);
            cylinder.Transform(MatrixD3.RotationFromE2(Vector3.E1));

            // Heater positions use the air outlet material and cooler positions the air inlet
            // material; after a cooler-before-heater swap, the materials follow the swapped
            // arrays.
            var heaterMaterial = Helper.CreateModelAirOutletMaterial(1.5, true);
            var coolerMaterial = Helper.CreateModelAirInletMaterial(1.5, true);
            if (waterHeaterPositions != null)
            {
                foreach (var position in waterHeaterPositions)
                {
                    var heaterCylinder = cylinder.Node3D(heaterMaterial);

                    heaterCylinder.Transform(MatrixD3.Translation(position));
                    node.Children.Add(heaterCylinder);
                }
            }

            if (waterCoolerPositions != null)
            {
                // add cooler connection
                foreach (var position in waterCoolerPositions)
                {
                    var coolerCylinder = cylinder.Node3D(coolerMaterial);
                    coolerCylinder.Transform(MatrixD3.Translation(position));
                    node.Children.Add(coolerCylinder);
                }
            }
        }
        /// <summary>
        /// Generates the water connections positions.
        /// </summary>
        /// <param name="specification">The specification.</param>
        /// <param name="waterHeaterPositions">The water heater positions.</param>
        /// <param name="waterCoolerPositions">The water cooler positions.</param>
        private static void GenerateWaterConnectionsPositions(Specification specification, bool hasAirMixingOrCirculation, double width, double height,double depth, out Vector3[] waterHeaterPositions, out Vector3[] waterCoolerPositions)
        {
            // one side (supporting L sides) cooler, other heater, cooler before heater (if heater and cooler are last components)
            var zs = specification.FlangeConfiguration == TypeOfFlangeConfiguration.L ? -1.0 : 1.0;
            // A heater counts only when its specification is this product's water heater type; any
            // non-null cooler counts.
            var hasHeater = specification.Data.Heater != null && specification.Data.Heater.Specification is G3.DuoventCompactRVTOP.Heater.Water.Specification;
            var hasCooler = specification.Data.Cooler != null;
            GetExhaustOffsets(specification.Data.ShapeDescription, hasAirMixingOrCirculation, out var depthOffset1, out var depthOffset2);
            // Both arrays stay null when there is neither a heater nor a cooler.
            waterHeaterPositions = waterCoolerPositions = null;
            if (hasHeater || hasCooler)
            {
                // X puts each stub centre half a connection length outside the left face; for
                // example, width 1.2 gives -0.635.
                var x = -(width + _waterConnectionHeight) / 2.0;
                if (hasHeater)
                {
                    // The heater pair sits 0.30 and 0.325 below the top. Its Z comes from the part
                    // of the depth beyond the drains and is then mirrored by zs (-1 for L).
                    // Example: depth 2.0, K 0.5 and K1 0.6 give drainWidth 0.9 and Z = 0.6 and
                    // 0.53 before zs.
                    var drainWidth = depth - (depthOffset1 + depthOffset2);
                    waterHeaterPositions = new[] {
                                                     new Vector3(x, height / 2.0 - 0.30, ((depth / 2.0) - (drainWidth / 2.0) + 0.05) * zs),
                                                     new Vector3(x, height / 2.0 - 0.325, ((depth / 2.0) - (drainWidth / 2.0) - 0.020) * zs)
                                                 };
                }

                if (hasCooler)
                {
                    // The cooler pair sits 0.30 and 0.275 above the bottom, around the midpoint
                    // between the drains at -depth/2 + K + K1/2. The same example gives Z = -0.25
                    // and -0.18 before zs.
                    waterCoolerPositions = new[] {
                                                     new Vector3(x, -height / 2.0 + 0.30, (-depth / 2.0 + depthOffset1 + depthOffset2 / 2.0  - 0.05) * zs),
                                                     new Vector3(x, -height / 2.0 + 0.275, (-depth / 2.0 + depthOffset1 + depthOffset2 / 2.0  + 0.020) * zs)
                                                 };
                }

            }
            // When both exist and the cooler comes before the heater, the arrays swap, so the
            // heater takes the bottom slots and the cooler the top slots.
            if (waterHeaterPositions != null && waterCoolerPositions != null)
            {
                if (Helper.IsCoolerBeforeHeater(specification.Data))
                {
                    LorsaRa.Common.Helper.Swap(ref waterHeaterPositions, ref waterCoolerPositions);
                }
            }
        }
        /// <summary>
        /// Generate dimensions for water connections.
        /// </summary>
        /// <param name="dimensionsData">Dimensions data container.</param>
        /// <param name="specification">Specification.</param>
        /// <param name="data">Data</param>
        /// <param name="width">Width of unit.</param>
        /// <param name="height">Height of unit.</param>
        /// <param name="depth">Depth of unit.</param>
        private static void GenerateWaterConnectionDimensions(
           List<IDimensionData<Vector3>> dimensionsData,
           Specification specification,
           Data data,
           double width,
           double height,
           double depth,
           bool hasAirMixingOrCirculation)
        {
            // Same positions as the stubs drawn by GenerateWaterConnections.
            GenerateWaterConnectionsPositions(specification, hasAirMixingOrCirculation, width, height, depth, out var waterHeaterPositions, out var waterCoolerPositions);

            Vector3[] directions = null;
            Vector3 offsetDirection;
            // Vertical (combined) construction offers six leader directions, some of them along X, and shifts
            // the anchor along E1. Other constructions use four directions and shift along E2.
            if (specification.Construction == Construction.Vertical)
            {
                directions = new[]
                {
                   new Vector3(0.0, 1.0, 1.0),
                   new Vector3(0.0, 1.0, -1.0),
                   new Vector3(0.0,-1.0, 1.0),
                   new Vector3(0.0,-1.0, -1.0),
                   new Vector3(1.0, 0.0, 1.0),
                   new Vector3(1.0, 0.0, -1.0)
                };
                offsetDirection = Vector3.E1;
            }
            else
            {
                directions = new[]
                {
                   new Vector3(0.0, 1.0, 1.0),
                   new Vector3(0.0, 1.0, -1.0),
                   new Vector3(1.0, 1.0, 0.0),
                   new Vector3(-1.0, 1.0, 0.0)
                };
                offsetDirection = Vector3.E2;
            }

            string helperText;
            // Each heater or cooler gets one label, not one per stub: the loop breaks after the
            // first position, and the "2x" prefix covers the pair. Nothing is added when the
            // description is null or empty.
            if (waterHeaterPositions != null)
            {
                helperText = Helper.WaterPortDescription(specification.Data.Heater);
                if (!string.IsNullOrEmpty(helperText))
                {
                    foreach (Vector3 position in waterHeaterPositions)
                    {
                        var dimensionData = new Dimension1Data<Vector3>();
                        dimensionData.Value = "2x" + helperText;
                        dimensionData.Tag = Helper.WaterPortsGroup;
                        // The anchor moves half a connection length along offsetDirection, which
                        // is 0.035 along E1 for the vertical construction and along E2 otherwise.
                        dimensionData.Positions.Add(new Dimension1Position<Vector3>(position + offsetDirection * _waterConnectionHeight * 0.5, directions));
                        dimensionsData.Add(dimensionData);
                        break;
                    }
                }
            }

            // The cooler label follows the same rules; after a swap it anchors at the first
            // top-side stub position.
            if (waterCoolerPositions != null)
            {
                helperText = Helper.WaterPortDescription(specification.Data.Cooler);
                if (!string.IsNullOrEmpty(helperText))
                {
                    foreach (Vector3 position in waterCoolerPositions)
                    {
                        var dimensionData = new Dimension1Data<Vector3>();
                        dimensionData.Value = "2x" + helperText;
                        dimensionData.Tag = Helper.WaterPortsGroup;
                        dimensionData.Positions.Add(new Dimension1Position<Vector3>(position + offsetDirection * _waterConnectionHeight * 0.5, directions));
                        dimensionsData.Add(dimensionData);
                        break;
                    }
                }
            }
        }
    }

}
