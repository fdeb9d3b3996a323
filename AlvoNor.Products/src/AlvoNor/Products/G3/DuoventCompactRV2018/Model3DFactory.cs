/*
 * Builds the 3D scene model of the compact unit from its specification's shape description and
 * attaches dimension annotations to it. CreateNode assembles a group node centred on the origin,
 * made of the main box, a manipulation space, four air flanges, optional feet, water exhaust and
 * water connection cylinders, an optional external regulator box and side decor. It then writes
 * each air port's position and direction into that port's data. AddDimensionsData builds labels
 * for air ports, water exhausts, water connections, bounding boxes and the manipulation space, and
 * stores them on the node. Both paths call GetDimensions, GetWaterExhaustPositions and
 * GenerateWaterConnectionsPositions, so the geometry and the labels come from the same formulas.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G3.DuoventCompactRV2018.Heater.Water;
using AlvoNor.Products.G3.DuoventCompactRV2018.Roof;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.G3.DuoventCompactRV2018
{
    /// <summary>
    /// Scene factory for the compact unit. Every length it uses comes from the specification's
    /// shape description values or from the fixed offsets in this class.
    /// </summary>
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        /// <summary>
        /// Used as the diameter of the ellipse region given to the water exhaust port labels.
        /// </summary>
        private const double _waterExhaustDiameter = 0.019;
        /// <summary>
        /// Length of the exhaust cylinders in CreateNode. AddDimensionsData also uses it as the
        /// full downward offset of the exhaust label points, while the cylinders are placed only
        /// half of it (0.035) below the bottom face.
        /// </summary>
        private const double _waterExhaustHeight = 0.07;
        /// <summary>
        /// Length of each water connection cylinder. It also sets how far the connections stand
        /// outside the left face and how far their labels are shifted.
        /// </summary>
        private const double _waterConnectionHeight = 0.07;

        public Model3DFactory(Specification specification) : base(specification, true)
        {
        }

        /// <summary>
        /// Runs the base implementation first, then builds a new list of annotations and stores it
        /// on the node in the last step.
        /// </summary>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);

            Data compactData = Specification.Data as Data;
            // Port regions are updated before the four air port data below are read.
            compactData.UpdatePortRegions();

            // The main box corners are passed to every CreatePortDimensionData call, so all port
            // labels are measured against the same box.
            Vector3[] corners = Helper.MainBoxCorners(sceneNode);
            var dimensionsData = new List<IDimensionData<Vector3>>();

            //zračne priključke
            List<PortDimensionData> ports = new List<PortDimensionData>(4);
            // The second argument is true for the two input ports and false for the two output
            // ports and the water exhausts.
            ports.Add(Helper.CreatePortDimensionData(compactData.AirInletInputPortData, true, corners));
            ports.Add(Helper.CreatePortDimensionData(compactData.AirInletOutputPortData, false, corners));
            ports.Add(Helper.CreatePortDimensionData(compactData.AirExhaustInputPortData, true, corners));
            ports.Add(Helper.CreatePortDimensionData(compactData.AirExhaustOutputPortData, false, corners));


            // Takes the same width, height and depth that CreateNode uses, so the labels line up
            // with the built geometry.
            GetDimensions(Specification as Specification, out double width, out double height, out double depth, out double flangeDepth, out double flangeWidth, out double flangeHeight);

            List<PortDimensionData> waterPorts = new List<PortDimensionData>(2);

            // With width 1.0, height 1.2 and depth 2.0, this gives the points (0.25, -0.67, -0.4)
            // and (0.25, -0.67, 0.4). CreateNode passes -0.035 for its cylinders, so these label
            // points sit 0.035 below the cylinder positions.
            var waterPortsPositions = GetWaterExhaustPositions(width, height, depth * 0.2, -_waterExhaustHeight);

            // A single port object is given a downward orientation at each exhaust point before
            // its dimension data is created.
            var waterOutlet = new PortData();
            waterOutlet.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(_waterExhaustDiameter);


            foreach (var flangePosition in waterPortsPositions)
            {
                Helper.SetPortOrientation(waterOutlet, new PortOrientation<Vector3>(flangePosition, Vector3.E2Negated));
                waterPorts.Add(Helper.CreatePortDimensionData(waterOutlet, false, corners));
            }
            // Water connection labels are added to the list before the air and exhaust port
            // groups.
            GenerateWaterConnectionDimensions(dimensionsData, Specification as Specification, compactData, width, height, depth);

            // Air ports and water exhausts go into separate groups, so each set of labels can be
            // handled under its own tag.
            Helper.AddPortsDimensionsData(dimensionsData, ports, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, Helper.AirPortsGroup);
            Helper.AddPortsDimensionsData(dimensionsData, waterPorts, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, Helper.WaterExhaustPortsGroup);


            // Adds the overall bounding box dimensions of the whole node along all three axes.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData, true, true, true);

            // Only children tagged with the bounding box group are measured here. In CreateNode
            // that is the main box. The regulator box and the manipulation space carry other
            // groups and are not matched.
            foreach (var sN in sceneNode.Children.Where(n => string.Equals(Helper.BoundingBoxGroup, Helper.BoundingBoxDimesionsGroup(n))))
            {
                var boundingBox = sN.BoundingBox;
                if (boundingBox != null)
                {
                    Helper.AddCuboidDimensionData(dimensionsData, boundingBox, Helper.BoundingBoxGroup, true, true, true);
                }
            }

            // The manipulation space label is anchored from the whole node's bounding box. Y is
            // set 0.7 below its top and X is set 0.4 below its position's X.
            var bb = sceneNode.BoundingBox;
            var p = bb.Position;
            p.X2 = bb.MaxCorner.X2 - 0.7;
            p.X1 = bb.Position.X1 - 0.4;

            var msPD = new Dimension1Data<Vector3>();

            // The label gets one position with two 0.01-long vectors, one along Y and one along Z.
            msPD.Positions.Add(new Dimension1Position<Vector3>(p, new Vector3(0, 0.01, 0), new Vector3(0, 0, 0.01)));
            msPD.Value = Properties.Resources.ManipulationSpace;
            msPD.Tag = Helper.ManipulationSpaceGroup;
            dimensionsData.Add(msPD);

            // Stores the completed list on the scene node, so everything collected above is only
            // attached at this point.
            LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData(sceneNode, dimensionsData);
        }

        /// <summary>
        /// Builds the model centred on the origin: x runs from -width/2 to width/2, and y and z run
        /// likewise. The port orientations it computes are written back into the data's air port
        /// and roof mount entries.
        /// </summary>
        protected override ISceneNode<Vector3> CreateNode()
        {
            var spec = this.Specification as Specification;
            var data = spec.Data;
            var path = spec.FlangeConfiguration;
            var shape = data.ShapeDescription;

            var g = new GroupNode();
            var heater = data.Heater?.Specification as Heater.Water.Specification;

            GetDimensions(spec, out double width, out double height, out double depth, out double flangeDepth, out double flangeWidth, out double flangeHeight);

            // The cuboid takes half sizes, so the box spans the full width, height and depth, with
            // edges slanted by 0.01.
            var boxNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.CreateCuboidWithSlantEdges(width / 2.0, height / 2.0, depth / 2.0, 0.01));
            Helper.SetBoundingBoxDimesionsGroup(boxNode, Helper.BoundingBoxGroup);
            g.Children.Add(boxNode);


            // The filter access value picks which shape entry (MS1 or MS2) sets the width of the
            // manipulation space.
            var fa = LorsaRa.Common.Collections.Helper.Value<FilterAccess>(spec, Helper.FilterAccessProperty);
            AddManipulationSpaceNodes(shape, width, height, depth, g, fa);
            var pos = new Vector3[4];
            var dirs = new Vector3[4];
            // Both flangeWidth and inletOutputWidth are read from D, so the X shift of flange 1 in
            // GenerateFlangeOrientations, (flangeWidth - inletOutputWidth) / 2, comes out as 0.
            double inletOutputWidth = shape["D"];
            // Fills pos and dirs with index 0 for inlet input, 1 for inlet output, 2 for exhaust
            // input and 3 for exhaust output. It throws for any configuration other than AV or
            // AV2.
            GenerateFlangeOrientations(spec.FlangeConfiguration, shape, width, height, depth, flangeDepth, pos, dirs, flangeWidth, inletOutputWidth);

            var flangeNodes = new IGeometryNode[4];

            // One open box geometry, flangeDepth (0.001) thick, is shared by all four flange
            // nodes.
            var rectToBend = Helper.CreateOpenBoxNode(new Size3(flangeWidth / 2.0, flangeHeight / 2.0, flangeDepth / 2.0), 0.02);

            for (int i = 0; i < flangeNodes.Length; i++)
            {
                flangeNodes[i] = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(rectToBend);
            }

            for (int i = 0; i < 4; i++)
            {
                // Each flange node is only translated, never rotated, so all four keep the box's
                // axis alignment.
                flangeNodes[i].Transform(MatrixD3.Translation(pos[i]));
            }
            LorsaRa.Common.Collections.Helper.Add<ISceneNode<Vector3>>(g.Children, flangeNodes);

            var compactRoofSpec = spec.Roof?.Specification as AlvoNor.Products.G3.DuoventCompactRV2018.Roof.Specification;
            // Feet are added when there is no compact roof specification or when the roof is type
            // A.
            if (compactRoofSpec == null || compactRoofSpec.RoofType == AlvoNor.Products.G3.DuoventCompactRV2018.Roof.RoofType.A)
                AddFeetNodes(spec, shape, depth, width, height, g);

            var cylinder = new Cylinder(0.0256, _waterExhaustHeight, true);

            // -0.035 is half of _waterExhaustHeight, so each exhaust cylinder is placed half its
            // length below the bottom face.
            var waterPortsPositions = GetWaterExhaustPositions(width, height, depth * 0.2, -0.035);



            foreach (var flangePosition in waterPortsPositions)
            {
                var node = LorsaRa.Modelling.Scene.Nodes.Helper.Node<Vector3>(cylinder);
                node.Transform(MatrixD3.Translation(flangePosition));
                g.Children.Add(node);
            }
            // Adds zero, two or four connection cylinders, depending on whether a water heater
            // and/or a cooler is present.
            GenerateWaterConnections(spec, g, width, height, depth);

            // Only an externally placed regulator adds a box. Its Y offset of height/2 plus its
            // own half height rests it on the top face, and its own group keeps it out of the main
            // bounding box labels.
            if (Helper.ContainsRegulator(spec, out var regulatorType) && regulatorType == RegulatorPlacement.External)
            {

                var b1 = new Cuboid(0.28, 0.12, 0.66);

                var node = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(b1);
                node.Transform(MatrixD3.Translation(0, height / 2.0 + b1.HalfSize.Height, 0));

                Helper.SetBoundingBoxDimesionsGroup(node, Helper.MaRBoxGroup);
                g.Children.Add(node);

            }

            // Adds side labels and panels, with placement mirrored in Z according to the flange
            // configuration.
            GenerateDecors(shape, width, height, depth, g, spec.FlangeConfiguration);
            // The roof mount point sits at the centre of the top face (B/2) and faces +Y.
            data.RoofMountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, shape["B"] / 2.0, 0), Vector3.E2);
            // Each air port records its flange position and outward direction from
            // GenerateFlangeOrientations, with +Y as the up vector.
            data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(pos[0], dirs[0], Vector3.E2, true);
            data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(pos[1], dirs[1], Vector3.E2, true);
            data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(pos[2], dirs[2], Vector3.E2, true);
            data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(pos[3], dirs[3], Vector3.E2, true);

            // Draws the branch lines between the four air ports. The last flag is true when the
            // unit has circulation or air mixing.
            Helper.GenerateStraightInletOutletBranchLinePoints(data.AirInletInputPortData, data.AirInletOutputPortData, data.AirExhaustInputPortData, data.AirExhaustOutputPortData, g, Helper.HasCirculation(spec) || Helper.HasAirMixing(spec));
            return g;
        }


        /// <summary>
        /// Collects the main sizes from the shape description: width A, height B, flange width D
        /// and flange height E. Depth comes from GetDepth, and flange depth is fixed at 0.001.
        /// </summary>
        private static void GetDimensions(Specification specification, out double width, out double height, out double depth, out double flangeDepth, out double flangeWidth, out double flangeHeight)
        {
            UniversalShapeDescription shape = specification.Data.ShapeDescription;
            bool containsHeaterAndCooler = specification.Data.Heater != null && specification.Data.Cooler != null;
            width = shape["A"];
            height = shape["B"];
            depth = GetDepth(shape, containsHeaterAndCooler, Helper.HasAirMixing(specification) || Helper.HasCirculation(specification));
            flangeWidth = shape["D"];
            flangeDepth = 0.001;
            flangeHeight = shape["E"];
        }


        /// <summary>
        /// Picks one of four shape entries. With both a heater and a cooler it returns L1, or L1MX
        /// with mixing or circulation. Otherwise it returns L, or LMX with mixing or circulation.
        /// </summary>
        public static double GetDepth(UniversalShapeDescription shape, bool containsHeaterAndCooler, bool hasAirMixingOrCirculation)
        {
            if (containsHeaterAndCooler)
            {
                if (!hasAirMixingOrCirculation)
                {
                    return shape["L1"];
                }
                else
                {
                    return shape["L1MX"];
                }
            }
            if (!hasAirMixingOrCirculation)
            {
                return shape["L"];
            }
            return shape["LMX"];
        }

        /// <summary>
        /// Returns two points mirrored in Z at X = width/4, verticalOffset below the bottom face.
        /// For example, width 1.0, height 1.2, depthOffset 0.4 and offset -0.035 give (0.25,
        /// -0.635, ∓0.4).
        /// </summary>
        private static Vector3[] GetWaterExhaustPositions(double width, double height, double depthOffset, double verticalOffset)
        {
            return new[]
            {
            new Vector3(width * 0.25, -height * 0.5 + verticalOffset, -depthOffset),
            new Vector3(width * 0.25, -height * 0.5 + verticalOffset, depthOffset)
            };
        }


        /// <summary>
        /// Places the four flanges on the two end faces. y1 puts a flange's top edge X below the
        /// top of the box, and y2 mirrors that at the bottom. For example, B 1.2, E 0.4 and X 0.05
        /// give y1 0.35 and y2 -0.35. za puts each flange half its depth beyond the face.
        /// </summary>
        private static void GenerateFlangeOrientations(TypeOfFlangeConfiguration flangeConfiguration, UniversalShapeDescription shape, double width, double height, double depth, double flangeDepth, Vector3[] flangePositions, Vector3[] flangeDirections, double flangeWidth, double inletOutputWidth)
        {
            double y1 = (shape["B"] - shape["E"]) / 2.0 - shape["X"];
            double y2 = -(shape["B"] - shape["E"]) / 2.0 + shape["X"];
            double za = (depth + flangeDepth) / 2.0;
            switch (flangeConfiguration)
            {
                // In AV the inlet pair is on the lower row and the exhaust pair on the upper row.
                // Flanges 0 and 3 are on +Z and flanges 1 and 2 on -Z.
                case TypeOfFlangeConfiguration.AV:
                    flangePositions[0] = new Vector3(0, y2, za);
                    flangePositions[1] = new Vector3(-(flangeWidth - inletOutputWidth) / 2.0, y2, -za);
                    flangePositions[2] = new Vector3(0, y1, -za);
                    flangePositions[3] = new Vector3(0, y1, za);

                    flangeDirections[0] = Vector3.E3Negated;
                    flangeDirections[1] = Vector3.E3Negated;
                    flangeDirections[2] = Vector3.E3;
                    flangeDirections[3] = Vector3.E3;
                    break;


                // AV2 is AV mirrored in Z: each flange moves to the opposite end, and each
                // direction is reversed.
                case TypeOfFlangeConfiguration.AV2:
                    flangePositions[0] = new Vector3(0, y2, -za);
                    flangePositions[1] = new Vector3(-(flangeWidth - inletOutputWidth) / 2.0, y2, za);
                    flangePositions[2] = new Vector3(0, y1, za);
                    flangePositions[3] = new Vector3(0, y1, -za);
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
        /// Adds a translucent clearance volume. Its profile is an upside-down L in the plane z =
        /// -depth/2: a strip w wide to the left of the box, running from 0.15 below the bottom to
        /// 0.8 above the top, joined to a 0.8-high band over the top. The profile is extruded
        /// through the whole depth.
        /// </summary>
        private static void AddManipulationSpaceNodes(UniversalShapeDescription shape, double width, double height, double depth, GroupNode node, FilterAccess filterAccess)
        {
            var h = 0.8d;
            var w = filterAccess == FilterAccess.RemovablePanel ? shape["MS1"] : shape["MS2"];

            var geometry = new ExtrudedGeometryVector(new Polygon(new NotifyChangeList<Vector3>(new List<Vector3>()
            {
                new Vector3(-width/2.0-w, -height/2-0.15, -depth/2.0),
                new Vector3(-width/2.0, -height/2-0.15, -depth/2.0),
                new Vector3(-width/2.0, height/2, -depth/2.0),
                new Vector3(width/2.0, height/2, -depth/2.0),
                new Vector3(width/2.0, height/2.0+h, -depth/2.0),
                new Vector3(-width/2.0-w,height/2.0+h, -depth/2.0),
            }, true)), depth);

            // Uses the manipulation space material, layer and group, which keeps this volume apart
            // from the box in bounding box labels.
            var manipulationSpaceNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(geometry, Helper.CreateManipulationSpaceMaterial());
            manipulationSpaceNode.Layer = Helper.CreateManipulationSpaceLayer();
            Helper.SetBoundingBoxDimesionsGroup(manipulationSpaceNode, Helper.ManipulationSpaceGroup);

            node.Children.Add(manipulationSpaceNode);
        }

        /// <summary>
        /// Builds one horizontal cylinder geometry and places a copy at each connection point.
        /// Heater points use the outlet material and cooler points use the inlet material.
        /// </summary>
        private static void GenerateWaterConnections(Specification specification, GroupNode node, double width, double height, double depth)
        {
            GenerateWaterConnectionsPositions(specification, width, height, depth, out Vector3[] waterHeaterPositions, out Vector3[] waterCoolerPositions);
            var cylinder = new Cylinder(0.0256, _waterConnectionHeight, true);
            // The cylinder axis is turned from Y to X, so the connections stick out sideways from
            // the left face.
            cylinder.Transform(MatrixD3.RotationFromE2(Vector3.E1));


            //generate
            var materialWater = Helper.CreateModelAirOutletMaterial(1.5, true);
            var materialWaterCooler = Helper.CreateModelAirInletMaterial(1.5, true);
            if (waterHeaterPositions != null)
            {
                foreach (var point in waterHeaterPositions)
                {
                    var geometryNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(cylinder, materialWater);
                    geometryNode.Transform(MatrixD3.Translation(point));
                    node.Children.Add(geometryNode);
                }
            }
            if (waterCoolerPositions != null)
            {
                foreach (var point in waterCoolerPositions)
                {
                    var geometryNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(cylinder, materialWaterCooler);
                    geometryNode.Transform(MatrixD3.Translation(point));
                    node.Children.Add(geometryNode);
                }
            }
        }

        /// <summary>
        /// Returns null for each set whose coil is absent. Heater positions are produced only when
        /// the heater's specification is the water heater type.
        /// </summary>
        private static void GenerateWaterConnectionsPositions(Specification specification, double width, double height, double depth, out Vector3[] waterHeaterPositions, out Vector3[] waterCoolerPositions)
        {
            // zPlane mirrors the connections to -Z for AV and to +Z for every other configuration.
            double zPlane = specification.FlangeConfiguration == TypeOfFlangeConfiguration.AV ? -1 : 1;

            bool isWaterHeater = specification.Data.Heater != null && specification.Data.Heater.Specification is Heater.Water.Specification;
            bool isCooler = specification.Data.Cooler != null;
            waterHeaterPositions = waterCoolerPositions = null;

            if (isWaterHeater || isCooler)
            {
                var heightOffsetValue = 1.0;
                // Centres each cylinder half its length outside the left face. Width 1.0 gives
                // -(1.0 + 0.07)/2 = -0.535.
                var widthCoefficient = (width + _waterConnectionHeight) / -2.0;
                // With depth 2.0 and AV2, the heater points get z = 2.0/2.7 - 0.2 ≈ 0.541 and ≈
                // 0.591, at heights -height/3.5 and 0.1 lower.
                if (isWaterHeater)
                    waterHeaterPositions = new[]
                    {
                        new Vector3(widthCoefficient, -height/3.5, (depth*heightOffsetValue/2.7-0.2) * zPlane),
                        new Vector3(widthCoefficient, -height/3.5-0.1, (depth*heightOffsetValue/2.7-0.15) * zPlane),
                    };
                // Cooler points sit 0.2 further along Z than the heater points: about 0.741 and
                // 0.791 for depth 2.0.
                if (isCooler)
                    waterCoolerPositions = new[]
                    {
                        new Vector3(widthCoefficient, -height/3.5, (depth/2.7) * zPlane),
                        new Vector3(widthCoefficient, -height/3.5-0.1, (depth/2.7+0.05) * zPlane),
                    };
            }

            // When the cooler comes first, the two sets trade positions, so materials and labels
            // follow the coil order.
            if (waterHeaterPositions != null && waterCoolerPositions != null && Helper.IsCoolerBeforeHeater(specification.Data))
                LorsaRa.Common.Helper.Swap(ref waterHeaterPositions, ref waterCoolerPositions);
        }

        /// <summary>
        /// Gets the same connection positions as GenerateWaterConnections and adds at most one
        /// label for each coil. The label is placed at the first point of the pair, and its text
        /// begins with "2x" so it covers both connections.
        /// </summary>
        private static void GenerateWaterConnectionDimensions(List<IDimensionData<Vector3>> dimensionsData, Specification specification, Data data, double width, double height, double depth)
        {
            GenerateWaterConnectionsPositions(specification, width, height, depth, out Vector3[] waterHeaterPositions, out Vector3[] waterCoolerPositions);
            Vector3[] dirs = null;
            Vector3 directionTest;
            // Vertical (basic) construction labels get six leader directions and are offset along +X. Other
            // constructions get four directions and are offset upward.
            if (specification.Construction == Construction.Vertical)
            {
                dirs = new Vector3[] { new Vector3(0, 1, 1),
                new Vector3(0, 1, -1),
                new Vector3(0, -1, 1),
                new Vector3(0, -1, -1),
                new Vector3(1, 0, 1),
                new Vector3(1, 0, -1)};
                directionTest = Vector3.E1;
            }
            else
            {

                dirs = new Vector3[] { new Vector3(0, 1, 1),
                new Vector3(0, 1, -1),
                new Vector3(1, 1, 0),
                new Vector3(-1, 1, 0)
                };
                directionTest = Vector3.E2;
            }
            // No heater label is added when the heater has no water connections or its port
            // description is empty.
            if (waterHeaterPositions != null)
            {
                var waterPortDescription = Helper.WaterPortDescription(specification.Data.Heater);

                if (!string.IsNullOrEmpty(waterPortDescription))
                {
                    foreach (var point in waterHeaterPositions)
                    {
                        var dimensions = new Dimension1Data<Vector3>();
                        dimensions.Value = "2x" + waterPortDescription;
                        dimensions.Tag = Helper.WaterPortsGroup;
                        // Shifts the label point by half a connection length. In the vertical case
                        // it moves along +X, so width 1.0 takes x from -0.535 to -0.5, which is on
                        // the left face.
                        dimensions.Positions.Add(new Dimension1Position<Vector3>(point + directionTest * _waterConnectionHeight * 0.5, dirs));
                        dimensionsData.Add(dimensions);
                        // Stopping after the first point leaves a single label for the pair.
                        break;
                    }
                }
            }

            if (waterCoolerPositions != null)
            {
                var waterCoolerPortDescription = Helper.WaterPortDescription(specification.Data.Cooler);
                if (!string.IsNullOrEmpty(waterCoolerPortDescription))
                {
                    foreach (var point in waterCoolerPositions)
                    {
                        var dimensions = new Dimension1Data<Vector3>();
                        dimensions.Value = "2x" + waterCoolerPortDescription;
                        dimensions.Tag = Helper.WaterPortsGroup;
                        dimensions.Positions.Add(new Dimension1Position<Vector3>(point + directionTest * _waterConnectionHeight * 0.5, dirs));
                        dimensionsData.Add(dimensions);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Cuts two cylinders out of a foot shape to make one mesh, then places copies at the four
        /// bottom corners. Each copy is turned by a further quarter turn about Y, so every foot
        /// faces its own corner. Units of size 4200 or more get four extra feet.
        /// </summary>
        private void AddFeetNodes(Specification specification, UniversalShapeDescription shape, double depth, double width, double height, GroupNode node)
        {
            double rodLength = 0.15;
            double wheelSize = 0.08;
            double wheelWidth = 0.05;

            // Two cylinders, turned a quarter turn about Z and about X, are positioned at half the
            // rod length below the origin to be cut from the foot.
            var rectangle = Helper.CreateFeetGeometry2(wheelSize * 2.0, rodLength, wheelWidth / 2.0);
            var cylinder1 = new Cylinder(0.1, width * 1.1, true);
            cylinder1.Transform(MatrixD3.Rotation(Vector3.E3, Math.PI / 2.0));
            cylinder1.Transform(MatrixD3.Translation(-width / 2.0, -rodLength / 2.0, wheelSize / 2.0 + 0.01));
            var cylinder2 = new Cylinder(0.1, width * 1.1, true);
            cylinder2.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2.0));
            cylinder2.Transform(MatrixD3.Translation(wheelSize / 2.0 + 0.015, -rodLength / 2.0, wheelSize / 2.0));



            PolygonMesh

           triangles = rectangle.ToPolygons(Helper.SurfaceMeshParametes),
            cyl1 = cylinder1.ToPolygons(Helper.SurfaceMeshParametes),
            cyl2 = cylinder2.ToPolygons(Helper.SurfaceMeshParametes);

            // The foot mesh is intersected with both cylinder meshes before either cylinder is
            // subtracted from it.
            LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.IntersectPolygonPolygon(triangles, cyl1);
            LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.IntersectPolygonPolygon(triangles, cyl2);

            LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.DoSubtract(triangles, cylinder1.CreateIntersectable());
            LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.DoSubtract(triangles, cylinder2.CreateIntersectable());


            // Optimizes the resulting mesh and removes invalid parts with a 0.001 tolerance.
            triangles.Optimize(new SurfaceMeshOptimizationParameters());
            triangles.RemoveInvalidParts(0.001);

            var fls = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(triangles);
            // The left-front foot sits at the bottom corner, inset by half a wheel size and half a
            // wheel width. Width 1.0 and depth 2.0 give x -0.46 and z -0.975.
            fls.Transform(MatrixD3.Translation(new Vector3((width - wheelSize) / -2.0, height / -2.0, (depth - wheelWidth) / -2.0)));
            var frs = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(triangles);
            var t = MatrixD3.Rotation(Vector3.E2, -Math.PI / 2.0);
            t.Append(MatrixD3.Translation(new Vector3((width - wheelSize) / 2.0, height / -2.0, (depth - wheelWidth) / -2.0)));
            frs.Transform(t);
            var brs = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(triangles);
            t = MatrixD3.Rotation(Vector3.E2, -Math.PI);
            t.Append(MatrixD3.Translation(new Vector3((width - wheelSize) / 2.0, height / -2.0, (depth - wheelWidth) / 2.0)));
            brs.Transform(t);
            var bls = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(triangles);
            t = MatrixD3.Rotation(Vector3.E2, Math.PI / 2.0);
            t.Append(MatrixD3.Translation(new Vector3((width - wheelSize) / -2.0, height / -2.0, (depth - wheelWidth) / 2.0)));
            bls.Transform(t);
            node.Children.Add(frs);
            node.Children.Add(bls);
            node.Children.Add(brs);
            node.Children.Add(fls);

            // The extra feet are centred around z = -(depth - L)/2, using the base length L rather
            // than the chosen depth. When depth equals L, that is z = 0, the middle of the unit.
            if (specification.UnitSize >= 4200)
            {
                var d2 = shape["L"];
                var frs2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(triangles);
                t = MatrixD3.Rotation(Vector3.E2, -Math.PI / 2.0);
                t.Append(MatrixD3.Translation(new Vector3((width - wheelSize) / 2.0, height / -2.0, (-(depth - d2) / 2.0))));
                frs2.Transform(t);
                node.Children.Add(frs2);
                frs2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(triangles);
                t = MatrixD3.Rotation(Vector3.E2, -Math.PI);
                // This copy sits 0.15 further toward -Z than the foot before it, on the same +X
                // side.
                t.Append(MatrixD3.Translation(new Vector3((width - wheelSize) / 2.0, height / -2.0, (-(depth - d2) / 2.0 - 0.15))));
                frs2.Transform(t);
                node.Children.Add(frs2);

                frs2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(triangles);
                t = MatrixD3.Rotation(Vector3.E2, Math.PI / 2.0);
                // The extra term works out to -(depth - L)/2 - (0.16 + 0.15)/2, which is 0.155
                // further toward -Z on the -X side.
                t.Append(MatrixD3.Translation(new Vector3((width - wheelSize) / -2.0, height / -2.0, (-(depth + (wheelSize * 2.0) + (wheelWidth * 3.0) - d2) / 2.0))));
                frs2.Transform(t);
                node.Children.Add(frs2);


                frs2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(triangles);
                t = MatrixD3.Identity;
                t.Append(MatrixD3.Translation(new Vector3(-(width - wheelSize) / 2.0, height / -2.0, (-(depth - d2) / 2.0))));
                frs2.Transform(t);
                node.Children.Add(frs2);
            }

        }


        /// <summary>
        /// sideCoeficiend is 1 for AV and -1 otherwise. It mirrors the text label and the two outer
        /// strips in Z.
        /// </summary>
        private void GenerateDecors(UniversalShapeDescription shape, double width, double height, double depth, GroupNode node, TypeOfFlangeConfiguration flangeOrientation)
        {
            var sideCoeficiend = flangeOrientation == TypeOfFlangeConfiguration.AV ? 1 : -1;
            var cb = Helper.CreateCurveMaterial(LorsaRa.Common.Colors.Colors.Black);
            Helper.GenerateRedTextLabelVertical("DUOVENT", "COMPACT RV", width, height, depth, node, sideCoeficiend);
            // A 0.05-wide strip 0.1 shorter than the box. Copies are turned a quarter turn about Y
            // and moved to the left face (x = -width/2).
            var rect = new Rectangle(0.05, height - 0.1);
            var rectGN = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(rect, cb);
            rectGN.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2.0));
            rectGN.Transform(MatrixD3.Translation(-width / 2.0, 0, 0));
            node.Children.Add(rectGN);

            rectGN = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(rect, cb);
            rectGN.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2.0));
            // The outer strips sit ±(depth - 0.1)/4 from the centre: 0.475 for depth 2.0.
            rectGN.Transform(MatrixD3.Translation(-width / 2.0, 0, -sideCoeficiend * ((depth - 0.1) / 4.0)));
            node.Children.Add(rectGN);

            rectGN = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(rect, cb);
            rectGN.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2.0));
            rectGN.Transform(MatrixD3.Translation(-width / 2.0, 0, sideCoeficiend * ((depth - 0.1) / 4.0)));
            node.Children.Add(rectGN);

            // Filled black panels 0.1 smaller than the side face in each direction, placed on both
            // the left and right faces.
            var rect2 = new Rectangle(depth - 0.1, height - 0.1);

            rect2.Mode = GeometryWithBorderModes.Filled;

            rectGN = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(rect2, cb);
            rectGN.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2.0));
            rectGN.Transform(MatrixD3.Translation(-width / 2.0, 0, 0));
            node.Children.Add(rectGN);

            rectGN = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(rect2, cb);
            rectGN.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2.0));
            rectGN.Transform(MatrixD3.Translation(width / 2.0, 0, 0));
            node.Children.Add(rectGN);


            // A second filled panel of the same size is placed on the same two faces.
            var rect1 = new Rectangle(depth - 0.1, height - 0.1);
            rect1.Mode = GeometryWithBorderModes.Filled;


            rectGN = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(rect1, cb);
            rectGN.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2.0));
            rectGN.Transform(MatrixD3.Translation(-width / 2.0, 0, 0));
            node.Children.Add(rectGN);

            rectGN = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(rect1, cb);
            rectGN.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2.0));
            rectGN.Transform(MatrixD3.Translation(width / 2.0, 0, 0));
            node.Children.Add(rectGN);
        }



    }
}
