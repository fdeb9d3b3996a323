/*
 * Builds the 3D scene of a modular unit and the dimension labels drawn over it, from the lengths
 * held in the specification's shape description. CreateNode assembles the main box, a
 * manipulation-space cuboid, four air flanges, feet, two water exhaust stubs, water coil
 * connections, an optional regulator box and a decal. It then writes each air port's position and
 * normal back into the port data. AddDimensionsData runs on the resulting node and recomputes the
 * same exhaust and connection positions through the shared static helpers, so labels land on the
 * drawn parts. The AV and AV2 flange configurations mirror most positions along the depth axis
 * (Z).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using AlvoNor.Products.Properties;

namespace AlvoNor.Products.G3.DuoventModularDV
{
    /// <summary>
    /// Specialises the base product factory for this model. Geometry comes from CreateNode;
    /// annotations are added later by AddDimensionsData on the node that CreateNode returned.
    /// </summary>
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        /// <summary>
        /// Used only for the circular region of the water exhaust port labels. The drawn exhaust
        /// cylinder in CreateNode takes its own literal 0.0256 instead.
        /// </summary>
        const double _waterExhaustDiameter = 0.027;
        /// <summary>
        /// CreateNode offsets the exhaust positions by minus half of this value, which centres the
        /// stub below the floor. AddDimensionsData offsets them by minus the full value, which
        /// reaches the stub's lower end.
        /// </summary>
        const double _waterExhaustHeight = 0.07;
        /// <summary>
        /// Only shifts the water-port labels, by half this value. The drawn connection pipes take
        /// their length from shape key F instead.
        /// </summary>
        const double _waterConnectionHeight = 0.07;

        /// <summary>
        /// Passes the specification and a fixed true flag to the base factory.
        /// </summary>
        public Model3DFactory(Specification specification) : base(specification, true) { }

        /// <summary>
        /// Appends air-port, water-exhaust, water-connection, bounding-box, manipulation-space and
        /// module (M1 to M3) labels to a single list. It attaches the list to the node once, at the
        /// end. It expects a node produced by CreateNode, because it looks up children by group tag
        /// and reads the node's own bounding box.
        /// </summary>
        public override void AddDimensionsData(
            ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);

            // Both casts use as, so a specification or data object of another type gives null.
            // UpdatePortRegions on the next line would then throw a NullReferenceException.
            var modularSpecification = Specification as Specification;
            var modularData = Specification.Data as AlvoNor.Products.G3.DuoventModularDV.Data;
            // Refreshes the port regions before CreatePortDimensionData reads the four air ports
            // below.
            modularData.UpdatePortRegions();

            var mainBoxCorners = Helper.MainBoxCorners(sceneNode);
            var dimensionsData = new List<IDimensionData<Vector3>>();

            // Air ports are always added in the order inlet in, inlet out, exhaust in, exhaust
            // out. The boolean is true for the two inputs.
            var portDimensionsData = new List<PortDimensionData>(capacity: 4);
            var waterPortDimensionsData = new List<PortDimensionData>(capacity: 2);

            portDimensionsData.Add(Helper.CreatePortDimensionData(modularData.AirInletInputPortData, true, mainBoxCorners));
            portDimensionsData.Add(Helper.CreatePortDimensionData(modularData.AirInletOutputPortData, false, mainBoxCorners));
            portDimensionsData.Add(Helper.CreatePortDimensionData(modularData.AirExhaustInputPortData, true, mainBoxCorners));
            portDimensionsData.Add(Helper.CreatePortDimensionData(modularData.AirExhaustOutputPortData, false, mainBoxCorners));

            GetDimensions(Specification as Specification, out var width, out var height, out var depth, out var depth1, out var depth2, out var depth3, out var flangeDepth, out var flangeWidth, out var flangeHeight);

            // A single PortData with a filled circular region is reused for both exhaust
            // positions. Inside each loop pass, the orientation is set right before the dimension
            // data is created, which pairs each entry with its own position.
            var waterExhaustPortData = new LorsaRa.Products.Specifications.PortData
            { Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(_waterExhaustDiameter, GeometryWithBorderModes.Filled) };
            // With a height of 2.0, the vertical coordinate becomes -1.0 - 0.07 = -1.07. That is
            // the lower end of the stub, which CreateNode centres at -1.035.
            var waterExhaustPositions = GetWaterExhaustPositions(modularSpecification, width, height, depth, modularData.ShapeDescription["X1"], modularData.ShapeDescription["X2"], -_waterExhaustHeight);
            foreach (var pos in waterExhaustPositions)
            {
                // The normal points straight down (negative Y), matching stubs that hang below the
                // floor.
                Helper.SetPortOrientation(waterExhaustPortData, new LorsaRa.Products.PortOrientation<Vector3>(
                    pos,
                    Vector3.E2Negated));
                waterPortDimensionsData.Add(Helper.CreatePortDimensionData(waterExhaustPortData, false, mainBoxCorners));
            }

            // Water connection labels use the same position routine as the drawn pipes, so they
            // follow the heater/cooler swap as well.
            GenerateWaterConnectionDimensions(dimensionsData, Specification as Specification, modularData, width, height, depth, depth1, depth2);

            // Air ports and water exhaust ports go into separate groups, so each set can be tagged
            // and shown independently.
            Helper.AddPortsDimensionsData(dimensionsData, portDimensionsData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, Helper.AirPortsGroup);
            Helper.AddPortsDimensionsData(dimensionsData, waterPortDimensionsData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, Helper.WaterExhaustPortsGroup);

            // After the generic bounding-box labels, every child tagged with the bounding-box
            // group gets its own cuboid labels. Children whose bounding box is null are skipped.
            // The explicit cast throws if a child in that group does not expose a bounding region.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData, true, true, true);
            foreach (var child in sceneNode.Children.Where(n => String.Equals(Helper.BoundingBoxGroup, Helper.BoundingBoxDimesionsGroup(n))))
            {
                var boundingBox = ((LorsaRa.Math.LinearAlgebra.Geometry.IHaveBoundingRegion<Vector3>)child).BoundingBox;
                if (boundingBox != null)
                { Helper.AddCuboidDimensionData(dimensionsData, boundingBox, Helper.BoundingBoxGroup, true, true, true); }
            }

            // Stays 0 when no child carries the manipulation-space tag. In that case the label
            // sits at the unit's left face.
            var width2 = 0.0;
            // Only the first child tagged as manipulation space is used.
            var manipulationSpaceBoundingBox = (sceneNode.Children.FirstOrDefault(n => String.Equals(Helper.ManipulationSpaceGroup, Helper.BoundingBoxDimesionsGroup(n))) as LorsaRa.Math.LinearAlgebra.Geometry.IHaveBoundingRegion<Vector3>)?.BoundingBox;
            if (manipulationSpaceBoundingBox != null)
            {
                width2 = manipulationSpaceBoundingBox.HalfSize.X1;
            }

            // The node's overall box gives the label's starting point. The label is placed 0.7
            // below the top of the whole model.
            var boundingBox2 = (sceneNode as LorsaRa.Math.LinearAlgebra.Geometry.IHaveBoundingRegion<Vector3>).BoundingBox;
            var posX = boundingBox2.Position;
            posX.X2 = boundingBox2.MaxCorner.X2-0.7;
            // Puts the label at the middle of the manipulation cuboid. With a width of 1.2 and a
            // cuboid half-width of 0.4, this gives -0.6 - 0.4 = -1.0, which is that cuboid's
            // centre in CreateNode.
            posX.X1 = -modularData.Width / 2 - width2;
            var manipulationSpaceDimensionData = new Dimension1Data<Vector3>();
            manipulationSpaceDimensionData.Positions.Add(new Dimension1Position<Vector3>(posX));
            manipulationSpaceDimensionData.Value = Resources.ManipulationSpace;
            manipulationSpaceDimensionData.Tag = Helper.ManipulationSpaceGroup;
            dimensionsData.Add(manipulationSpaceDimensionData);

            // AV2 places M1 at the +Z end; every other configuration places it at the -Z end.
            var isAV2 = modularSpecification.FlangeConfiguration == TypeOfFlangeConfiguration.AV2;

            var position = posX;
            position.X1 = 0;
            // Each module label sits 0.3 below the top and at the depth-centre of its section.
            // With depth 3.0 and L3 0.8, M1 falls at Z = 1.1 for AV2, or -1.1 otherwise.
            position.X2 = height / 2 - 0.3;
            position.X3 = isAV2 ? depth / 2 - depth3 / 2 : -depth / 2 + depth3 / 2;

            var m1 = new Dimension1Data<Vector3>();
            m1.Positions.Add(new Dimension1Position<Vector3>(position));
            m1.Value = "M1";
            m1.Tag = Helper.TransportModulesGroup;
            dimensionsData.Add(m1);

            position.X1 = 0;
            position.X2 = height / 2 - 0.3;
            // M2 sits in the middle section, just past L3. With depth 3.0, L3 0.8 and L2 1.0, this
            // gives 1.5 - 0.8 - 0.5 = 0.2 for AV2, or -0.2 otherwise.
            position.X3 = isAV2 ? depth / 2 - depth3 - depth2 / 2 : -depth / 2 + depth3 + depth2 / 2;

            var m2 = new Dimension1Data<Vector3>();
            m2.Positions.Add(new Dimension1Position<Vector3>(position));
            m2.Value = "M2";
            m2.Tag = Helper.TransportModulesGroup;
            dimensionsData.Add(m2);


            position.X1 = 0;
            position.X2 = height / 2 - 0.3;
            // M3 sits at the centre of the L1 section, at the end opposite M1.
            position.X3 = isAV2 ? -depth / 2 + depth1 / 2 : depth / 2 - depth1 / 2;

            var m3 = new Dimension1Data<Vector3>();
            m3.Positions.Add(new Dimension1Position<Vector3>(position));
            m3.Value = "M3";
            m3.Tag = Helper.TransportModulesGroup;
            dimensionsData.Add(m3);


            // The whole list is handed over in one call, after every label has been added.
            sceneNode.SetDimensionData(dimensionsData);
        }

        /// <summary>
        /// True when the specification has air mixing or circulation; either one is enough.
        /// </summary>
        public static bool HasAirMixing(AlvoNor.Products.G3.DuoventModularDV.Specification specification)
        {
            return Helper.HasAirMixing(specification) || Helper.HasCirculation(specification);
        }

        /// <summary>
        /// The order of steps matters. The main box, manipulation space, flanges and feet are added
        /// first, so the AV rotation below can act on them. The water exhausts, water connections
        /// and regulator are added after that rotation and get AV-specific coordinates directly.
        /// Decals come next, then the port orientations and branch-line points are written into the
        /// data.
        /// </summary>
        protected override ISceneNode<Vector3> CreateNode()
        {
            var modularSpecification = (Specification as Specification);
            var modularData = modularSpecification.Data;
            var shape = modularData.ShapeDescription;
            var flangeConfiguration = modularSpecification.FlangeConfiguration;

            var node = new GroupNode();

            var heaterSpecification = modularData.Heater?.Specification as Heater.Electric.Specification; // heaters for modular models must be electrical!

            GetDimensions(modularSpecification, out Double width, out Double height, out Double depth, out Double depth1, out Double depth2, out Double depth3, out var flangeDepth, out var flangeWidth, out var flangeHeight);

            // The main box comes from the DuoventModularRV factory, so both models share the same
            // box construction.
            AlvoNor.Products.G3.DuoventModularRV.Model3DFactory.AddMainBox(node, width, height, depth1, depth2, depth3);
            // The filter-access property chooses which set of manipulation-space dimensions is
            // used.
            AddManipulationSpaceNodes(shape, width, height, depth, node, modularSpecification.Value<FilterAccess>(Helper.FilterAccessProperty));

            var flangePositions = new Vector3[4];
            var flangeDirections = new Vector3[4];
            var inletOutputWidth = shape["D"];
            GenerateFlangeOrientations(modularSpecification.FlangeConfiguration, shape, width, height, depth, flangeDepth, flangePositions, flangeDirections, flangeWidth, inletOutputWidth);

            var flangeNodes = new IGeometryNode[4];

            // One open box geometry, with half sizes taken from shape keys D, E and the 0.001
            // flange depth, serves as the template. Node3D is called once per flange, giving four
            // separate nodes that can each be translated.
            var openBoxNode = Helper.CreateOpenBoxNode(new (flangeWidth / 2, flangeHeight / 2, flangeDepth / 2), 0.02);
            for (var i = 0; i < flangeNodes.Length; i++)
            {
                flangeNodes[i] = openBoxNode.Node3D();
            }

            // The loop bound of 4 matches the four-element position and direction arrays filled by
            // GenerateFlangeOrientations.
            for (var i = 0; i < 4; i++)
            {
                flangeNodes[i].Transform(MatrixD3.Translation(flangePositions[i]));
            }

            node.Children.Add(flangeNodes);

            AddFeetNodes(modularSpecification, width, height, depth, depth1, depth2, node);

            // For AV, a half-turn about the Y axis through the origin maps (x, y, z) to (-x, y,
            // -z) for every child added so far. The manipulation-space child is excluded, so it
            // stays on the -X side.
            if (flangeConfiguration == TypeOfFlangeConfiguration.AV)
            {
                var matrix = MatrixD3.Rotation(Vector3.E2, Math.PI, Vector3.Zero);
                foreach(var child in node.Children)
                {
                    if (Helper.BoundingBoxDimesionsGroup(child) != Helper.ManipulationSpaceGroup)
                    {
                        child.Transform(matrix);
                    }
                }
            }

            // One cylinder geometry is shared by both exhaust nodes. The offset of minus half its
            // height centres each stub just below the floor.
            var waterExhaustCylinder = new Cylinder(0.0256, _waterExhaustHeight, capped: true);

            var waterExhaustPositions = GetWaterExhaustPositions(modularSpecification, width, height, depth, modularData.ShapeDescription["X1"], modularData.ShapeDescription["X2"], -_waterExhaustHeight / 2);
            foreach (var pos in waterExhaustPositions)
            {
                var waterExhaustNode = waterExhaustCylinder.Node();
                waterExhaustNode.Transform(MatrixD3.Translation(pos));
                node.Children.Add(waterExhaustNode);
            }

            GenerateWaterConnections(modularSpecification, node, width, height, depth, depth1, depth2);

            // The regulator box is added only when a regulator exists and its placement is Inside.
            if (Helper.ContainsRegulator(modularSpecification, out RegulatorPlacement placement) && placement == RegulatorPlacement.Inside) //adiciona o regulador se houver e estiver dentro do modular.
            {
                Cuboid cuboid;
                // Box sizes are checked in order: the exterior-design flag first, then unit size
                // 8500, then the default size.
                if (modularSpecification.Value<bool>(Helper.ExteriorDesignProperty))
                {
                    cuboid = new Cuboid(0.21, 0.6, 0.64);
                }
                else if (modularSpecification.UnitSize == 8500)
                {
                    cuboid = new Cuboid(0.12, 0.28, 0.66);
                }
                else
                {
                    cuboid = new Cuboid(0.17, 0.4, 0.74);
                }

                var regulatorNode = cuboid.Node3D();

                if (modularSpecification.FlangeConfiguration == TypeOfFlangeConfiguration.AV)
                {
                    // The box is centred half its width beyond x = -width/2, so its +X face lies
                    // on the unit's -X face. Its bottom is raised 0.3 above the floor, and it sits
                    // 0.55 in from the +Z end for AV or from the -Z end otherwise.
                    regulatorNode.Transform(MatrixD3.Translation(-width / 2 - cuboid.HalfSize.Width, -height / 2 + cuboid.HalfSize.Height + 0.3, depth / 2 - cuboid.HalfSize.Depth - 0.55));
                }
                else
                {
                    regulatorNode.Transform(MatrixD3.Translation(-width / 2 - cuboid.HalfSize.Width, -height / 2 + cuboid.HalfSize.Height + 0.3, -depth / 2 + cuboid.HalfSize.Depth + 0.55));

                }
                // The tag places the regulator in its own group for bounding-box labels.
                Helper.SetBoundingBoxDimesionsGroup(regulatorNode, Helper.MaRBoxGroup);
                node.Children.Add(regulatorNode);
            }

            // Decals on front face
            // this must be done last!
            GenerateDecals(width, height, depth, node);

            // The roof mount point is at the top centre (height B/2) and faces up.
            modularData.RoofMountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = 
                new LorsaRa.Products.PortOrientation<Vector3>(position: new Vector3(0, shape["B"] / 2, 0), normal: Vector3.E2);
            // Flange indices 0 to 3 map to inlet in, inlet out, exhaust in and exhaust out. These
            // positions are read from the arrays, which the AV rotation of the flange nodes does
            // not change.
            modularData.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = 
                new LorsaRa.Products.PortOrientation<Vector3>(position: flangePositions[0], normal: flangeDirections[0], vertAxis: Vector3.E2, checkDirection: true);
            modularData.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = 
                new LorsaRa.Products.PortOrientation<Vector3>(position: flangePositions[1], normal: flangeDirections[1], vertAxis: Vector3.E2, checkDirection: true);
            modularData.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = 
                new LorsaRa.Products.PortOrientation<Vector3>(position: flangePositions[2], normal: flangeDirections[2], vertAxis: Vector3.E2, checkDirection: true);
            modularData.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = 
                new LorsaRa.Products.PortOrientation<Vector3>(position: flangePositions[3], normal: flangeDirections[3], vertAxis: Vector3.E2, checkDirection: true);
                
            //---------------------
            // set inlet exhaust multiline pipe shape vertix points:
            //
            Helper.GenerateInletOutletBranchLinePoints(
                modularData.AirInletInputPortData, modularData.AirInletOutputPortData, modularData.AirExhaustInputPortData, modularData.AirExhaustOutputPortData,
                node, (Helper.HasCirculation(modularSpecification) || Helper.HasAirMixing(modularSpecification)));
            //---------------------

            return node;
        }

        /// <summary>
        /// Draws one vertical red text label with two strings at half height. The fixed numbers are
        /// passed to the helper as they stand.
        /// </summary>
        static void GenerateDecals(double width, double height, double depth, GroupNode node)
        {
            var decalDepth = 0.7;

            Helper.GenerateRedTextLabelVertical("DUOVENT", "Modular DV", width, height/2, depth, node, decalDepth, 0.1, 150, 0.25, height/4);
        }

        /// <summary>
        /// Reads the main lengths from the shape description keys. The flange depth is fixed at
        /// 0.001, so each flange box is almost flat.
        /// </summary>
        static void GetDimensions(Specification specification, out double width, out double height, out double depth, out double depth1, out double depth2, out double depth3, out double flangeDepth, out double flangeWidth, out double flangeHeight)
        {
            var shape = specification.Data.ShapeDescription;
            width = shape["A"];
            height = shape["B"];
            depth1 = shape["L1"];
            depth2 = shape["L2"];
            depth3 = shape["L3"];
            depth = shape["L"];
            flangeWidth = shape["D"];
            flangeHeight = shape["E"];
            flangeDepth = 0.001;
        }

        /// <summary>
        /// Returns two floor positions, 0.314 and 0.188 in from the -X face. They sit at X1 and
        /// X1+X2 from the -Z end, or from the +Z end for AV. With depth 3, X1 0.5 and X2 0.4: the
        /// non-AV result is Z -1.0 then -0.6, and the AV result is Z 0.6 then 1.0. Array order
        /// differs between the two branches, but 0.314 always pairs with X1.
        /// </summary>
        static Vector3[] GetWaterExhaustPositions(Specification specification, double width, double height, double depth, double x1, double x2, double verticalOffset)
        {
            if (specification.FlangeConfiguration == TypeOfFlangeConfiguration.AV)
            {
                return new Vector3[] { new Vector3(
                        -width / 2 + 0.188,
                        -height * 0.5 + verticalOffset,
                         depth / 2 - x1 - x2),
                    new Vector3(
                        -width / 2 + 0.314,
                        -height * 0.5 + verticalOffset,
                         depth / 2 - x1)
                };
            }
            else
            {
                return new Vector3[] { new Vector3(
                        -width / 2 + 0.314,
                        -height * 0.5 + verticalOffset,
                        -depth / 2 + x1),
                    new Vector3(
                        -width / 2 + 0.188,
                        -height * 0.5 + verticalOffset,
                        -depth / 2 + x1 + x2)
                };
            }
        }

        /// <summary>
        /// Fills the four-element arrays in the port order inlet in, inlet out, exhaust in, exhaust
        /// out. Any configuration other than AV or AV2 throws InvalidOperationException.
        /// </summary>
        static void GenerateFlangeOrientations(
            TypeOfFlangeConfiguration flangeConfiguration,
            UniversalShapeDescription shape,
            double width,
            double height,
            double depth,
            double flangeDepth,
            Vector3[] flangePositions,
            Vector3[] flangeDirections,
            double flangeWidth,
            double inletOutputWidth)
        {
            // These give the centre heights of the upper and lower flanges: half the spare height
            // (B-E)/2, pulled inward by X. With B 2.0, E 0.6 and X 0.1, they are 0.6 and -0.6.
            var flangeUp = (shape["B"] - shape["E"]) / 2 - shape["X"];
            var flangeBottom = - (shape["B"] - shape["E"]) / 2 + shape["X"];
            // Half the flange depth is added so each flange sits just outside the end faces at
            // ±depth/2.
            var flangeZ = (depth + flangeDepth) / 2;

            switch (flangeConfiguration)
            {
                case TypeOfFlangeConfiguration.AV:
                    // when flange configuration is AV, while running in "invert view",
                        // inlets and outlets change direction visually
                    flangePositions[0] = new Vector3(0, flangeUp, flangeZ); // air inlet in
                    flangePositions[1] = new Vector3(0, flangeBottom, -flangeZ); // air inlet out
                    flangePositions[2] = new Vector3(0, flangeUp, -flangeZ); // air exhaust in
                    flangePositions[3] = new Vector3(0, flangeBottom, flangeZ); // air exhaust out

                    flangeDirections[0] = Vector3.E3Negated;
                    flangeDirections[1] = Vector3.E3Negated;
                    flangeDirections[2] = Vector3.E3;
                    flangeDirections[3] = Vector3.E3;
                    break;
                // AV2 mirrors the AV positions in Z and reverses every direction. Inputs stay on
                // the upper flanges and outputs on the lower ones.
                case TypeOfFlangeConfiguration.AV2:
                    flangePositions[0] = new Vector3(0, flangeUp,  -flangeZ); // air inlet in
                    flangePositions[1] = new Vector3(0, flangeBottom, flangeZ); // air inlet out
                    flangePositions[2] = new Vector3(0, flangeUp, flangeZ); // air exhaust in
                    flangePositions[3] = new Vector3(0, flangeBottom, -flangeZ); // air exhaust out

                    flangeDirections[0] = Vector3.E3;
                    flangeDirections[1] = Vector3.E3;
                    flangeDirections[2] = Vector3.E3Negated;
                    flangeDirections[3] = Vector3.E3Negated;
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// FilterAccess.Left uses the MS, MB and ML keys; any other value uses their _RP variants.
        /// </summary>
        static void AddManipulationSpaceNodes(UniversalShapeDescription shape, double width, double height, double depth, GroupNode node, FilterAccess filterAccess)
        {
            double maWidth;
            double maHeight;
            double maDepth;

            if (filterAccess == FilterAccess.Left)
            {
                maWidth = shape["MS"];
                maHeight = shape["MB"];
                maDepth = shape["ML"];
            }
            else
            {
                maWidth = shape["MS_RP"];
                maHeight = shape["MB_RP"];
                maDepth = shape["ML_RP"];
            }

            // The extra 0.15 in height, together with the shift of -0.075, keeps the top at
            // maHeight/2 and extends the bottom 0.15 further down. Centring at -(width+maWidth)/2
            // puts the +X face on the unit's -X face.
            var manipulationSpaceCuboid = new Cuboid(maWidth, maHeight + 0.15, maDepth);
            manipulationSpaceCuboid.Transform(MatrixD3.Translation(new Vector3(-(width + maWidth) / 2, -0.075, 0)));
            var manipulationSpaceNode = manipulationSpaceCuboid.Node3D(Helper.CreateManipulationSpaceMaterial());
            manipulationSpaceNode.Layer = Helper.CreateManipulationSpaceLayer();
            // This tag is how CreateNode excludes the cuboid from the AV rotation and how
            // AddDimensionsData finds it.
            Helper.SetBoundingBoxDimesionsGroup(manipulationSpaceNode, Helper.ManipulationSpaceGroup);
            node.Children.Add(manipulationSpaceNode);
        }

        /// <summary>
        /// Draws each coil's two connections. Index 0 uses the thinner pipe and nut; index 1 uses
        /// the pipe 1.5 times wider and the larger nut. Either coil is skipped when its position
        /// array is null.
        /// </summary>
        static void GenerateWaterConnections(Specification specification, GroupNode node, double width, double height, double depth, double depth1, double depth2)
        {
            var waterConnectionHeight = specification.Data.ShapeDescription["F"];

            GenerateWaterConnectionsPositions(specification, width, height, depth, depth1, depth2, waterConnectionHeight,
                out var waterHeaterPositions, out var waterCoolerPositions);

            var portPolygon = AlvoNor.Products.G3.DuoventModularRV.Model3DFactory.CreateWaterConnectionBorder();
            var waterConnectionCylinder = new Cylinder(0.0256, waterConnectionHeight, capped: true); // Eurotubo 26,9 mm
            // The cylinders are rotated off the Y axis onto the X axis, so they stick out sideways
            // from the unit.
            waterConnectionCylinder.Transform(MatrixD3.RotationFromE2(Vector3.E1));
            var cylinderNut = new Cylinder(0.0512, 0.02, capped: true);
            cylinderNut.Transform(MatrixD3.RotationFromE2(Vector3.E1));
            // The nut is moved toward -X by F/2 - 0.04, away from the unit face.
            cylinderNut.Transform(MatrixD3.Translation(new Vector3(-waterConnectionHeight / 2 + 0.04, 0, 0)));
            var waterConnectionCylinder2 = new Cylinder(0.0256 * 1.5, waterConnectionHeight, capped: true); // Eurotubo 26,9 mm
            waterConnectionCylinder2.Transform(MatrixD3.RotationFromE2(Vector3.E1));
            var cylinderNut2 = new Cylinder(0.064, 0.02, capped: true);
            cylinderNut2.Transform(MatrixD3.RotationFromE2(Vector3.E1));
            cylinderNut2.Transform(MatrixD3.Translation(new Vector3(-waterConnectionHeight / 2 + 0.04, 0, 0)));

            // Hot material is applied to the heater array and cold material to the cooler array.
            // After a swap in GenerateWaterConnectionsPositions, the colours follow the exchanged
            // positions.
            var materialHot = Helper.CreateModelAirOutletMaterial(1.5, true);
            var materialCold = Helper.CreateModelAirInletMaterial(1.5, true);

            // heater
            if (waterHeaterPositions != null)
            {
                ISceneNode<Vector3> waterHeaterConnectionNode = waterConnectionCylinder.Node3D(materialHot);
                waterHeaterConnectionNode.Transform(MatrixD3.Translation(waterHeaterPositions[0]));
                node.Children.Add(waterHeaterConnectionNode);

                waterHeaterConnectionNode = cylinderNut.Node3D(materialHot);
                waterHeaterConnectionNode.Transform(MatrixD3.Translation(waterHeaterPositions[0]));
                node.Children.Add(waterHeaterConnectionNode);

                waterHeaterConnectionNode = portPolygon.Node3D();
                // Adding F/2 to the pipe centre, which is at x = -(width+F)/2, puts the border at
                // x = -width/2, on the unit's face.
                waterHeaterConnectionNode.Transform(MatrixD3.Translation(waterHeaterPositions[0] + new Vector3(waterConnectionHeight / 2, 0, 0)));
                node.Children.Add(waterHeaterConnectionNode);

                waterHeaterConnectionNode = waterConnectionCylinder2.Node3D(materialHot);
                waterHeaterConnectionNode.Transform(MatrixD3.Translation(waterHeaterPositions[1]));
                node.Children.Add(waterHeaterConnectionNode);

                waterHeaterConnectionNode = cylinderNut2.Node3D(materialHot);
                waterHeaterConnectionNode.Transform(MatrixD3.Translation(waterHeaterPositions[1]));
                node.Children.Add(waterHeaterConnectionNode);

                waterHeaterConnectionNode = portPolygon.Node3D();
                waterHeaterConnectionNode.Transform(MatrixD3.Translation(waterHeaterPositions[1] + new Vector3(waterConnectionHeight / 2, 0, 0)));
                node.Children.Add(waterHeaterConnectionNode);
            }

            // cooler
            if (waterCoolerPositions != null)
            {
                ISceneNode<Vector3> waterCoolerConnectionNode = waterConnectionCylinder.Node3D(materialCold);
                waterCoolerConnectionNode.Transform(MatrixD3.Translation(waterCoolerPositions[0]));
                node.Children.Add(waterCoolerConnectionNode);

                waterCoolerConnectionNode = cylinderNut.Node3D(materialCold);
                waterCoolerConnectionNode.Transform(MatrixD3.Translation(waterCoolerPositions[0]));
                node.Children.Add(waterCoolerConnectionNode);

                waterCoolerConnectionNode = portPolygon.Node3D();
                waterCoolerConnectionNode.Transform(MatrixD3.Translation(waterCoolerPositions[0] + new Vector3(waterConnectionHeight / 2, 0, 0)));
                node.Children.Add(waterCoolerConnectionNode);

                waterCoolerConnectionNode = waterConnectionCylinder2.Node3D(materialCold);
                waterCoolerConnectionNode.Transform(MatrixD3.Translation(waterCoolerPositions[1]));
                node.Children.Add(waterCoolerConnectionNode);

                waterCoolerConnectionNode = cylinderNut2.Node3D(materialCold);
                waterCoolerConnectionNode.Transform(MatrixD3.Translation(waterCoolerPositions[1]));
                node.Children.Add(waterCoolerConnectionNode);

                waterCoolerConnectionNode = portPolygon.Node3D();
                waterCoolerConnectionNode.Transform(MatrixD3.Translation(waterCoolerPositions[1] + new Vector3(waterConnectionHeight / 2, 0, 0)));
                node.Children.Add(waterCoolerConnectionNode);
            }
        }

        /// <summary>
        /// Computes two points each for the heater and cooler connections. It is shared by drawing
        /// and labelling, so both stay aligned. An array is null when that coil is absent. Only a
        /// water heater counts as a heater; any non-null cooler counts as a cooler.
        /// </summary>
        static void GenerateWaterConnectionsPositions(Specification specification, double width, double height, double depth, double depth1, double depth2,
            double connectionHeight, out Vector3[] waterHeaterPositions, out Vector3[] waterCoolerPositions)
        {
            var flangeConfiguration = specification.FlangeConfiguration;
            var hasHeater = (specification.Data.Heater is not null) && (specification.Data.Heater.Specification is AlvoNor.Products.G3.DuoventModularDV.Heater.Water.Specification);
            var hasCooler = (specification.Data.Cooler is not null);

            waterHeaterPositions = waterCoolerPositions = null;

            if (hasHeater | hasCooler)
            {
                // Eurotubo 26,9 mm
                new Cylinder(0.0256, connectionHeight, capped: true);

                // Centres the connection half its length F outside the -X face.
                var x = -(width + connectionHeight) / 2;

                if (hasHeater)
                {
                    if (specification.FlangeConfiguration == TypeOfFlangeConfiguration.AV)
                    {
                        // The upper connection is at Y -0.15 and the lower one 0.15 above the
                        // floor. Offsets are measured from the L1+L2 boundary: 0.1 and 0.15 for
                        // the heater, 0.25 and 0.3 for the cooler. With depth 3, L1 1.0 and L2 0.8
                        // (non-AV), the boundary is at 0.3, giving heater Z 0.4 and 0.45.
                        waterHeaterPositions = new Vector3[] {
                            new Vector3(x, -0.15, depth / 2 - depth1 - depth2 - 0.1) ,
                            new Vector3(x, -height / 2 + 0.15, depth / 2 - depth1 - depth2 - 0.15)
                        };
                    }
                    else
                    {
                        waterHeaterPositions = new Vector3[] {
                            new Vector3(x, -0.15, -depth / 2 + depth1 + depth2 + 0.1) ,
                            new Vector3(x, -height / 2 + 0.15, -depth / 2 + depth1 + depth2 + 0.15)
                        };
                    }
                }

                if (hasCooler)
                {
                    if (specification.FlangeConfiguration == TypeOfFlangeConfiguration.AV)
                    {
                        waterCoolerPositions = new Vector3[] {
                            new Vector3(x, -0.15, depth / 2 - depth1 - depth2 - 0.25) ,
                            new Vector3(x, -height / 2 + 0.15, depth / 2 - depth1 - depth2 - 0.3)
                        };
                    }
                    else
                    {
                        waterCoolerPositions = new Vector3[] {
                            new Vector3(x, -0.15, -depth / 2 + depth1 + depth2 + 0.25) ,
                            new Vector3(x, -height / 2 + 0.15, -depth / 2 + depth1 + depth2 + 0.3)
                        };
                    }
                }
            }

            // water coolng has priority on top to avoid collisions:
            if (waterHeaterPositions is not null && waterCoolerPositions is not null && Helper.IsCoolerBeforeHeater(specification.Data))
            {
                // The swap only happens when both coils are present. It exchanges the precomputed
                // arrays rather than recomputing them, so after it the heater array holds the
                // cooler offsets.
                LorsaRa.Common.Helper.Swap(ref waterHeaterPositions, ref waterCoolerPositions);
            }
        }

        /// <summary>
        /// Adds one "2x" label per coil, because each coil has two connections. The label is
        /// anchored at the coil's first position only. When the coil's port description is null or
        /// empty, no label is added.
        /// </summary>
        static void GenerateWaterConnectionDimensions(List<IDimensionData<Vector3>> dimensionsData, Specification specification, Data data, double width, double height, double depth, double depth1, double depth2)
        {
            var waterConnectionHeight = specification.Data.ShapeDescription["F"];

            GenerateWaterConnectionsPositions(specification, width, height, depth, depth1, depth2, waterConnectionHeight,
                out var waterHeaterPositions, out var waterCoolerPositions);

            Vector3[] spheres = null;

            if (specification.Construction == Construction.Front)
            {
                // Front construction passes six grid vectors with each label position; other
                // constructions pass four.
                spheres = new Vector3[] { new Vector3(0, 1, 1), new Vector3(0, 1, -1), new Vector3(0, -1, 1), new Vector3(0, -1, -1), new(1, 0, 1), new(1, 0, -1) };
            }
            else
            {
                spheres = new Vector3[] { new(0, 1, 1), new(0, 1, -1), new(1, 1, 0), new(-1, 1, 0) };
            }

            // The label is shifted half of _waterConnectionHeight (0.035) along X for Front
            // construction, or along Y otherwise.
            var offset = Vector3.E1;

            if (specification.Construction != Construction.Front)
                offset = Vector3.E2;

            if (waterHeaterPositions is not null)
            {
                var portDescription = Helper.WaterPortDescription(specification.Data.Heater);
                if (!String.IsNullOrEmpty(portDescription))
                {
                    var dimensionData = new Dimension1Data<Vector3>();
                    dimensionData.Value = "2x" + portDescription;
                    dimensionData.Tag = Helper.WaterPortsGroup;
                    var portPosition = waterHeaterPositions[0];
                    dimensionData.Positions.Add(new Dimension1Position<Vector3>(portPosition + (offset * _waterConnectionHeight * 0.5), spheres));
                    dimensionsData.Add(dimensionData);
                }
            }

            if (waterCoolerPositions is not null)
            {
                var portDescription = Helper.WaterPortDescription(specification.Data.Cooler);
                if (!String.IsNullOrEmpty(portDescription))
                {
                    var dimensionData = new Dimension1Data<Vector3>();
                    dimensionData.Value = "2x" + portDescription;
                    dimensionData.Tag = Helper.WaterPortsGroup;
                    var portPosition = waterCoolerPositions[0];
                    dimensionData.Positions.Add(new Dimension1Position<Vector3>(portPosition + (offset * _waterConnectionHeight * 0.5), spheres));
                    dimensionsData.Add(dimensionData);
                }
            }
        }

        /// <summary>
        /// Places six feet from the DuoventModularRV feet geometry. Three are on the +X side at Z
        /// -d/2, -d/2+L1 and -d/2+L1+L2. Three are on the -X side at -d/2+L1, -d/2+L1+L2 and +d/2.
        /// </summary>
        void AddFeetNodes(Specification specification, double width, double height, double depth, double depth1, double depth2, GroupNode node)
        {
            var groundLevel = -height / 2;

            var feetDepth = 0.02;
            var feetHeight = 0.15;
            var feetWidth = 0.15;
            var feetGeometry = AlvoNor.Products.G3.DuoventModularRV.Model3DFactory.CreateFeetGeometry(width, feetDepth, feetHeight, feetWidth);

            var feetNode = feetGeometry.Node3D();
            feetNode.Transform(MatrixD3.Translation(new Vector3(width / 2, groundLevel, -depth / 2)));
            Helper.AddFeetNode(node, feetNode);

            feetNode = feetGeometry.Node3D();
            // Each -X foot is first translated, then turned half a turn about Y around its own
            // placed point. This flips it in place instead of swinging it across the unit.
            var rearDepth = new Vector3(-width / 2, groundLevel, -depth / 2 + depth1);
            feetNode.Transform(MatrixD3.Translation(rearDepth));
            feetNode.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI, rearDepth));

            Helper.AddFeetNode(node, feetNode);

            feetNode = feetGeometry.Node3D();
            feetNode.Transform(MatrixD3.Translation(new Vector3(width / 2, groundLevel, -depth / 2 + depth1)));
            Helper.AddFeetNode(node, feetNode);

            feetNode = feetGeometry.Node3D();
            var rearDepth2 = new Vector3(-width / 2, groundLevel, -depth / 2 + depth1 + depth2);
            feetNode.Transform(MatrixD3.Translation(rearDepth2));
            feetNode.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI, rearDepth2));

            Helper.AddFeetNode(node, feetNode);

            feetNode = feetGeometry.Node3D();
            feetNode.Transform(MatrixD3.Translation(new Vector3(width / 2, groundLevel, -depth / 2 + depth1 + depth2)));
            Helper.AddFeetNode(node, feetNode);

            feetNode = feetGeometry.Node3D();
            var frontDepth = new Vector3(-width / 2, groundLevel, depth / 2);
            feetNode.Transform(MatrixD3.Translation(frontDepth));
            feetNode.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI, frontDepth));
            Helper.AddFeetNode(node, feetNode);
        }
    }
}
