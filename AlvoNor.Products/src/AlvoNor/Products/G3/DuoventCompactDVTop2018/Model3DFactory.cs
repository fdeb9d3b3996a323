/*
 * Builds a 3D scene model for one unit specification and then annotates a built scene with
 * dimension data. CreateNode reads named measures from the shape description and adds the
 * following, in order: a centred main box, clearance boxes, four air connections, feet, two drain
 * stubs, optional water fittings, an optional regulator box and face decoration. Its last step
 * stores each air port's position and direction on the specification's port data.
 * AddDimensionsData takes a scene node and the same data and adds port, bounding box, water port
 * and clearance dimensions to it. Water fitting positions come from one shared method, so the
 * drawn fittings and their dimension labels follow the same calculation. Unit size picks a size
 * band throughout, and the flange configuration picks both the connection layout and the side that
 * side-mounted extras go on.
 */
#region Using Directives
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Math.Geometry;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using AlvoNor.Products.G3.DuoventCompactDVTop2018.Cooler.Water;
using AlvoNor.Products.G3.DuoventCompactDVTop2018.Heater.Electric;
using AlvoNor.Products.G3.DuoventCompactDVTop2018.Heater.Water;
using AlvoNor.Products.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using RelativePositions = LorsaRa.Common.RelativePositions;
using Ellipse = LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;
using Rectangle = LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle;
using PolygonMesh = LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh;
#endregion
namespace AlvoNor.Products.G3.DuoventCompactDVTop2018
{
    /// <summary>
    /// Product-specific factory: it overrides node creation and dimension generation from the base
    /// factory, and keeps all geometry around a main box centred on the origin. X runs across the
    /// width (measure A), Y is vertical (measure B) and Z runs along the depth (measure L).
    /// </summary>
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        /// <summary>
        /// Forwards the specification to the base factory, passing true as the base constructor's
        /// second argument.
        /// </summary>
        public Model3DFactory(Specification specification)
            : base(specification, true)
        { }

        /// <summary>
        /// Collects every dimension annotation for sceneNode into one list and attaches it in a
        /// single call at the end. It reads port data and bounding boxes from the node, so it
        /// expects the tree that CreateNode builds: it looks for a child tagged with the
        /// manipulation space group and reads the root bounding box.
        /// </summary>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            // The base factory adds its own dimension data first; the list built here is attached
            // afterwards by SetDimensionData.
            base.AddDimensionsData(sceneNode);
            Specification specification = this.Specification as Specification;
            Data data = this.Specification.Data as Data;
            UniversalShapeDescription shape = data.ShapeDescription;

            // Port regions are refreshed before the four air port data objects below are read, so
            // the dimensions are built from current region values.
            data.UpdatePortRegions();

            // The main box corners are passed to every CreatePortDimensionData call, so all port
            // dimensions are measured against the same box.
            Vector3[] unitCorners = Helper.MainBoxCorners(sceneNode);
            List<IDimensionData<Vector3>> dimensionsData = new List<IDimensionData<LorsaRa.Math.LinearAlgebra.Vector3>>();
            List<PortDimensionData> airPortsDimensionData = new List<PortDimensionData>(4);
            List<PortDimensionData> coolerWaterOutletPortsDimensionData = new List<PortDimensionData>(2);

            // The order is inlet input, inlet output, exhaust input, exhaust output; input ports
            // pass true and output ports pass false as the second argument.
            airPortsDimensionData.Add(Helper.CreatePortDimensionData(data.AirInletInputPortData, true, unitCorners));
            airPortsDimensionData.Add(Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, unitCorners));
            airPortsDimensionData.Add(Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, unitCorners));
            airPortsDimensionData.Add(Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, unitCorners));

            // One PortData instance is used for both drain outlets. It gets a fixed ellipse region
            // once, and its orientation is set again before each CreatePortDimensionData call.
            LorsaRa.Products.Specifications.Flows.PortData portData = new LorsaRa.Products.Specifications.Flows.PortData();
            portData.Region = new Ellipse(0.019, GeometryWithBorderModes.None);
            // The drain dimension points straight down (E2Negated) from the drain stub end point
            // that CreateNode uses for its first drain cylinder.
            Helper.SetPortOrientation(portData, new PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(Model3DFactory.GetCondensationDrainoutPosition(shape), LorsaRa.Math.LinearAlgebra.Vector3.E2Negated));
            coolerWaterOutletPortsDimensionData.Add(Helper.CreatePortDimensionData(portData, false, unitCorners));
            // The second drain uses the mirrored position along Z, so the two drains sit near
            // opposite ends of the unit's depth.
            Helper.SetPortOrientation(portData, new PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(Model3DFactory.GetCondensationDrainoutPosition2(shape), LorsaRa.Math.LinearAlgebra.Vector3.E2Negated));
            coolerWaterOutletPortsDimensionData.Add(Helper.CreatePortDimensionData(portData, false, unitCorners));

            // Air ports and drain outlets are added as two separate groups with the same value
            // delegates, so each group can be told apart by its group tag.
            Helper.AddPortsDimensionsData(dimensionsData, airPortsDimensionData,
                Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, Helper.AirPortsGroup);

            Helper.AddPortsDimensionsData(dimensionsData, coolerWaterOutletPortsDimensionData,
             Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, Helper.WaterExhaustPortsGroup);


            // Bounding box dimensions are generated from the scene node itself, including any
            // child boxes tagged with group names such as the main box, regulator box and
            // clearance boxes.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData);


            // Water port dimensions recompute fitting positions from the specification rather than
            // reading nodes, so they match CreateNode's fittings as long as both see the same
            // specification.
            GenerateWaterConnectionDimensions(dimensionsData, specification);

            // centerOffset stays 0 when no tagged clearance node or bounding box is found, and
            // then the label sits at the unit edge itself.
            double centerOffset = 0;
            // FirstOrDefault takes the first tagged child. In CreateNode's tree that is the front
            // clearance box, because AddManipulationSpaceNodes adds it before any side clearance
            // space or regulator side space.
            var manipulationSpaceNode = sceneNode.Children.FirstOrDefault(n => string.Equals(Helper.ManipulationSpaceGroup, Helper.BoundingBoxDimesionsGroup(n)));
            if (manipulationSpaceNode != null && manipulationSpaceNode.BoundingBox != null)
            {
                // The half width of the front clearance box moves the label out by half the
                // clearance depth. Example: Width 1.0 and a clearance box 0.8 wide give
                // centerOffset 0.4 and X1 = -0.5 - 0.4 = -0.9, which is the box centre that
                // AddManipulationSpaceNodes computes as -(1.0 + 0.8) / 2 when Width equals measure
                // A.
                centerOffset = manipulationSpaceNode.BoundingBox.HalfSize.X1;
            }

            var boundingBox = sceneNode.BoundingBox;
            // The position starts as the bounding box position, so its Z component keeps that
            // value; only X2 and X1 are overwritten below.
            var dimansionPosition = boundingBox.Position;

            // The label height is fixed at 0.7 below the top of the whole scene's bounding box,
            // whatever the clearance box height is.
            dimansionPosition.X2 = boundingBox.MaxCorner.X2 - 0.7;
            dimansionPosition.X1 = -specification.Data.Width / 2 - centerOffset;
            Dimension1Data<LorsaRa.Math.LinearAlgebra.Vector3> manipulationDimension = new Dimension1Data<LorsaRa.Math.LinearAlgebra.Vector3>();
            manipulationDimension.Positions.Add(new Dimension1Position<LorsaRa.Math.LinearAlgebra.Vector3>(dimansionPosition));
            // This dimension has no measured value: its value is a resource text and its tag is
            // the manipulation space group name.
            manipulationDimension.Value = Properties.Resources.ManipulationSpace;
            manipulationDimension.Tag = Helper.ManipulationSpaceGroup;

            dimensionsData.Add(manipulationDimension);

            // All dimensions collected above are attached in one call; anything added to
            // dimensionsData after this call would not be attached.
            Helper.SetDimensionData<LorsaRa.Math.LinearAlgebra.Vector3>(sceneNode, dimensionsData);
        }

        /// <summary>
        /// Builds the full model tree for the current specification. Its last steps write the final
        /// flange positions and directions into the four air port data objects, so code that reads
        /// their Appearance3DModelPortDataProperty sees the values from the latest build.
        /// </summary>
        protected override ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> CreateNode()
        {
            Specification specification = this.Specification as Specification;
            Data data = specification.Data;
            UniversalShapeDescription shape = data.ShapeDescription;
            GroupNode result = new GroupNode();

            // Three size bands are used in this method: below 1500 counts as mini, below 5100 as
            // small, and 5100 or more as big. Every mini size is also small.
            bool smallSize = specification.UnitSize < 5100;
            FilterAccess filterAccess = specification.Value<FilterAccess>(Helper.FilterAccessProperty);
            // Only a heater whose specification is the water heater type counts here; an electric
            // heater gives false, so it gets no water fittings and no side clearance space.
            bool hasWaterHeater = specification.Data.Heater != null && specification.Data.Heater.Specification is AlvoNor.Products.G3.DuoventCompactDVTop2018.Heater.Water.Specification;
            bool hasCooler = specification.Data.Cooler is not null;

            // Measures A, B and L give width, height and depth; the main box and most offsets
            // below are derived from these three.
            double w = shape["A"];
            double h = shape["B"];
            double d = shape["L"];
            double circleConnection = 0;
            double rectangularConnectionHeight = 0;
            double rectangularConnectionWidth = 0;
            // Small units get a round connection of diameter measure D and flange height 0.063.
            // Larger units get a rectangular E by D opening and flange height 0.001.
            double flangeHeight = 0;

            if (smallSize)
            {
                circleConnection = shape["D"];
                flangeHeight = 0.063;
            }
            else
            {
                rectangularConnectionWidth = shape["E"];
                rectangularConnectionHeight = shape["D"];
                flangeHeight = 0.001;
            }

            // The cuboid takes half sizes, so the box is centred on the origin with faces at ±w/2,
            // ±h/2 and ±d/2; the last argument is passed as the slant edge size.
            var mainBox = Helper.Node3D(LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.CreateCuboidWithSlantEdges(w / 2.0, h / 2.0, d / 2.0, 0.01), null);
            // Tagging the main box lets bounding box dimension generation find it by group name.
            Helper.SetBoundingBoxDimesionsGroup(mainBox, Helper.BoundingBoxGroup);
            result.Children.Add(mainBox);

            // The ratio is 0 (no side clearance space), +1 (space on the +Z side) or -1 (space on
            // the -Z side).
            double sideSpaceDepthRatio = 0;
            // Only units of size 1000 or less with water coils get a side clearance space, placed
            // on the same Z side as their water fittings. Example: a configuration at or above L
            // gives +1, matching the +(L/2 + F/2) Z used for the water fittings of that band.
            if ((hasWaterHeater || hasCooler) && specification.UnitSize <= 1000)
            {
                sideSpaceDepthRatio = specification.FlangeConfiguration >= TypeOfFlangeConfiguration.L ? 1 : -1;
            }
            
            AddManipulationSpaceNodes(shape, w, d, result, filterAccess, sideSpaceDepthRatio);
            // Create the flange positions

            LorsaRa.Math.LinearAlgebra.Vector3[] flangePositions = new LorsaRa.Math.LinearAlgebra.Vector3[4];
            LorsaRa.Math.LinearAlgebra.Vector3[] flangeDirections = new LorsaRa.Math.LinearAlgebra.Vector3[4];
            // Because 1500 < 5100, miniSize being true implies smallSize is true.
            bool miniSize = specification.UnitSize < 1500;
            // Fills the two four-element arrays in place, indexed as inlet input, inlet output,
            // exhaust input and exhaust output.
            GenerateFlangeOrientations(specification.FlangeConfiguration, shape, smallSize, w, h, d, flangeHeight, flangePositions, flangeDirections, miniSize);

            // Create circular or rectangular connections

            IGeometryNode[] connectionNodes = new IGeometryNode[4];
            // circleConnection stays 0 for big units, so they always take the rectangular branch;
            // a small unit takes the cylinder branch when its measure D is positive.
            if (circleConnection > 0)
            {
                // One cylinder geometry instance is passed to all four nodes; each node receives
                // its own transform below.
                LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder cylinder = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder(circleConnection, flangeHeight, true);
                for (int i = 0; i < connectionNodes.Length; i++)
                {
                    connectionNodes[i] = Helper.Node3D(cylinder, null);
                }
            }
            else
            {
                // The open box also takes half sizes: the rectangular width and height are halved,
                // and the flange height becomes its Y extent.
                LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh openBox = Helper.CreateOpenBoxNode(new LorsaRa.Math.LinearAlgebra.Size3(rectangularConnectionWidth / 2.0, flangeHeight / 2.0, rectangularConnectionHeight / 2.0), 0.02);
                for (int i = 0; i < connectionNodes.Length; i++)
                {
                    connectionNodes[i] = Helper.Node3D(openBox, null);
                }
            }

            // Connection geometry is built along E2, so a node is rotated only when its direction
            // differs from E2. The rotation is applied first and then the translation, so the
            // connection turns around the origin before it is moved to its flange position.
            for (int i = 0; i < 4; i++)
            {
                if (!flangeDirections[i].VectorEqual(LorsaRa.Math.LinearAlgebra.Vector3.E2))
                {
                    connectionNodes[i].Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, flangeDirections[i]));
                }
                connectionNodes[i].Transform(MatrixD3.Translation(flangePositions[i]));
            }

            result.Children.Add(connectionNodes);


            // Feet
            if (specification.UnitSize >= 5100)
            {
                // Big units also get a middle foot at Z = d/20.
                AddFeetNodesForBigUnit(d - 2 * sideVerticalOffset, w - 2 * sideVerticalOffset, h, d / 20, result);
            }
            else
            {
                // Passing NaN as the middle offset makes AddFeetNodes skip its two middle feet.
                AddFeetNodes(d - 2 * sideVerticalOffset, w - 2 * sideVerticalOffset, h, double.NaN, result);
            }


            // Draining
            var drainoutCylinder = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder(0.0256, _condensationDrainoutHeight, true);
            drainoutCylinder.Transform(MatrixD3.Translation(0, _condensationDrainoutHeight / 2.0, 0));
            var node = Helper.Node(drainoutCylinder, null);
            node.Transform(MatrixD3.Translation(GetCondensationDrainoutPosition(shape)));
            result.Children.Add(node);

            // A second node is made from the same already shifted cylinder and moved to the
            // mirrored drain position at the other end of the depth.
            node = Helper.Node(drainoutCylinder, null);
            node.Transform(MatrixD3.Translation(GetCondensationDrainoutPosition2(shape)));
            result.Children.Add(node);

            // Water fittings are added only when there is a water heater or a cooler;
            // GenerateWaterConnections decides which arrays it draws.
            if (hasWaterHeater || hasCooler)
            {
                GenerateWaterConnections(specification, shape, result, hasWaterHeater, hasCooler);
            }

            // Regulator
            RegulatorPlacement regulatorPlacement;
            // Mar box
            if (Helper.ContainsRegulator(specification, out regulatorPlacement))
            {
                // Default regulator box size, replaced by the size that the regulator
                // specification gives when it is of the DIGIREG type.
                Size3 regulatorSize = new Size3(0.28, 0.66, 0.12);
                if (specification.Regulator.Specification is AlvoNor.Products.G9.DIGIREG.Specification digiregSpecification)
                {
                    regulatorSize = digiregSpecification.DigiregSize;
                }

                // Only the SupplyCamera placement adds a box here; any other placement reported by
                // ContainsRegulator adds no regulator geometry.
                if (regulatorPlacement == RegulatorPlacement.SupplyCamera)
                {
                    // The box mode depends on unit size band and flange configuration; see
                    // GetMARBoxMode.
                    MarBoxPosition marBoxPosition = GetMARBoxMode(specification.FlangeConfiguration, regulatorPlacement, specification.UnitSize);
                    if (marBoxPosition == MarBoxPosition.SideVertical)
                    {
                        // For the vertical side mode the box must be tallest along Y. Rotating a
                        // quarter turn about E3 swaps the X and Y extents, and Abs removes the
                        // sign the rotation leaves. Example: (0.66, 0.28, 0.12) becomes (0.28,
                        // 0.66, 0.12); the default size is already tallest in Y and stays as it
                        // is.
                        if (regulatorSize.AbsMaxComponentIndex != 1)
                        {
                            var vec = MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E3, Math.PI / 2).TransformVector(regulatorSize);
                            vec.Abs();
                            regulatorSize = vec;
                        }
                        var regulatorBox = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(regulatorSize);
                        GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> regulator = Helper.Node3D(regulatorBox, null);
                        Helper.SetBoundingBoxDimesionsGroup(regulator, Helper.MaRBoxGroup);
                        result.Children.Add(regulator);

                        // side is -1 (the -Z face) by default and +1 (the +Z face) for
                        // configurations at or above L.
                        double side = -1;
                        if (specification.FlangeConfiguration >= TypeOfFlangeConfiguration.L)
                        {
                            side *= -1;
                        }

                        // The box is lowered 0.3 plus half of its half height from the top face,
                        // and moved along Z to d/2 plus its half depth on the chosen side.
                        regulator.Transform(MatrixD3.Translation(0, h / 2 - regulatorBox.HalfSize.Height / 2 - 0.3, side * (d / 2 + regulatorBox.HalfSize.Depth)));
                        // The side clearance space goes on the same side as the box.
                        AddSideManipulationSpace(shape, result, w, h, d, side);
                    }
                    else if (marBoxPosition == MarBoxPosition.SideUp)
                    {
                        // The upper side mode uses the same placement as the vertical mode but
                        // keeps the regulator size as given, with no reorientation.
                        var regulatorBox = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(regulatorSize);
                        GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> regulator = Helper.Node3D(regulatorBox, null);
                        Helper.SetBoundingBoxDimesionsGroup(regulator, Helper.MaRBoxGroup);
                        result.Children.Add(regulator);

                        double side = -1;
                        if (specification.FlangeConfiguration >= TypeOfFlangeConfiguration.L)
                        {
                            side *= -1;
                        }

                        regulator.Transform(MatrixD3.Translation(0, h / 2 - regulatorBox.HalfSize.Height / 2 - 0.3, side * (d / 2 + regulatorBox.HalfSize.Depth)));
                        AddSideManipulationSpace(shape, result, w, h, d, side);
                    }
                    else if (marBoxPosition == MarBoxPosition.SideDown)
                    {
                        var regulatorBox = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(regulatorSize);
                        GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> regulator = Helper.Node3D(regulatorBox, null);
                        Helper.SetBoundingBoxDimesionsGroup(regulator, Helper.MaRBoxGroup);
                        result.Children.Add(regulator);

                        double side = -1;
                        if (specification.FlangeConfiguration >= TypeOfFlangeConfiguration.L)
                        {
                            side *= -1;
                        }

                        // The lower side mode mirrors the height rule: the box sits 0.25 plus half
                        // of its half height above the bottom face instead of below the top.
                        regulator.Transform(MatrixD3.Translation(0, -h / 2 + regulatorBox.HalfSize.Height / 2 + 0.25, side * (d / 2 + regulatorBox.HalfSize.Depth)));
                        AddSideManipulationSpace(shape, result, w, h, d, side);
                    }
                    else if (marBoxPosition == MarBoxPosition.Front)
                    {
                        // For the front mode the box must be longest along Z. A quarter turn about
                        // E2 swaps the X and Z extents after Abs. Example: (0.28, 0.66, 0.12) has
                        // its largest extent at index 1, so it becomes (0.12, 0.66, 0.28).
                        if (regulatorSize.AbsMaxComponentIndex != 2)
                        {
                            var vec = MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2).TransformVector(regulatorSize);
                            vec.Abs();
                            regulatorSize = vec;
                        }
                        var regulatorBox = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(regulatorSize);
                        GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> regulator = Helper.Node3D(regulatorBox, null);
                        Helper.SetBoundingBoxDimesionsGroup(regulator, Helper.MaRBoxGroup);
                        result.Children.Add(regulator);

                        double side = -1;
                        if (specification.FlangeConfiguration >= TypeOfFlangeConfiguration.L)
                        {
                            side *= -1;
                        }

                        // In front mode the box sits beyond the -X face, near the bottom, and is
                        // shifted along Z towards the chosen end by its half depth plus 0.1 from
                        // that end's face.
                        regulator.Transform(MatrixD3.Translation(-w / 2 - regulatorBox.HalfSize.Width, -h / 2 + regulatorBox.HalfSize.Height / 2 + 0.25, side * (-d / 2 + regulatorBox.HalfSize.Depth + 0.1)));
                        // Front mode still adds a side clearance space at the chosen Z side.
                        AddSideManipulationSpace(shape, result, w, h, d, side);
                    }
                }

            }

            // Decoration follows the three size bands: 5100 or more uses the big layout, 1500 to
            // 5099 the medium layout and below 1500 the mini layout.
            if (specification.UnitSize >= 5100)
            {
                GenerateDecorsForBigUnits(shape, w, h, d, result, specification.FlangeConfiguration);
            }
            else
            {
                if (!miniSize)
                {
                    GenerateDecorsForMediumUnits(shape, w, h, d, result, specification.FlangeConfiguration);
                }
                else
                {
                    GenerateDecorsForMiniUnits(shape, w, h, d, result, specification.FlangeConfiguration);
                }
            }

            // For small units each port point is moved half the flange height along n. n is the
            // flange direction, reversed for indices 0 and 2 (the two input ports). Example: index
            // 0 points along E2Negated, so n becomes E2 and a flange height of 0.063 raises the
            // point by 0.0315.
            if (smallSize)
            {
                for (int i = 0; i < flangePositions.Length; i++)
                {
                    LorsaRa.Math.LinearAlgebra.Vector3 n = flangeDirections[i];
                    if (i == 0 || i == 2)
                    {
                        n.Negate();
                    }
                    flangePositions[i] = flangePositions[i] + n * (flangeHeight / 2);
                }
            }

            // Each air port's data gets the final position and direction under the
            // Appearance3DModelPortDataProperty key; the indices follow the order that
            // GenerateFlangeOrientations fills.
            data.AirInletInputPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] = new PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(flangePositions[0], flangeDirections[0]);
            data.AirInletOutputPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] = new PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(flangePositions[1], flangeDirections[1]);
            
            data.AirExhaustInputPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] = new PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(flangePositions[2], flangeDirections[2]);
            data.AirExhaustOutputPortData.AditionalPortProperties[Helper.Appearance3DModelPortDataProperty] = new PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(flangePositions[3], flangeDirections[3]);

            // Branch line points are generated from the four port data objects at a height
            // argument of 0.8 × h. The last flag is true when the specification has circulation or
            // air mixing.
            Helper.GenerateBranchLinePointsForTopFlanges(data.AirInletInputPortData,
            data.AirInletOutputPortData,
            data.AirExhaustInputPortData,
            data.AirExhaustOutputPortData,
            result, h * 0.8, Helper.HasCirculation(specification) || Helper.HasAirMixing(specification));
            return result;

        }

        /// <summary>
        /// Maps unit size band and flange configuration to a regulator box mode. Examples: size
        /// 1200 with L gives SideVertical, and with PBO gives Front because only P and L count
        /// below 1500. Size 2000 with PBO gives SideVertical. Size 4000 with PB gives SideDown.
        /// </summary>
        public static MarBoxPosition GetMARBoxMode(TypeOfFlangeConfiguration flangeConfiguration, RegulatorPlacement placement,int unitSize)
        {
            // Below 1500 only P and L give the vertical side mode; every other configuration uses
            // the front mode.
            if (unitSize < 1500)
            {
                if (flangeConfiguration == TypeOfFlangeConfiguration.P ||
                    flangeConfiguration == TypeOfFlangeConfiguration.L)
                {
                    return MarBoxPosition.SideVertical;
                }
                else
                {
                    return MarBoxPosition.Front;
                }
            }
            else if (unitSize <= 3600)
            {
                // From 1500 to 3600 the BO variants of P and L also take the vertical side mode.
                if (flangeConfiguration == TypeOfFlangeConfiguration.P ||
                    flangeConfiguration == TypeOfFlangeConfiguration.PBO ||
                    flangeConfiguration == TypeOfFlangeConfiguration.L ||
                    flangeConfiguration == TypeOfFlangeConfiguration.LBO)
                {
                    return MarBoxPosition.SideVertical;
                }
                else
                {
                    return MarBoxPosition.Front;
                }
            }
            else
            {
                // Above 3600 the same four configurations give the upper side mode and the rest
                // give the lower side mode; the front mode is never returned in this band.
                if (flangeConfiguration == TypeOfFlangeConfiguration.P ||
                    flangeConfiguration == TypeOfFlangeConfiguration.PBO ||
                    flangeConfiguration == TypeOfFlangeConfiguration.L ||
                    flangeConfiguration == TypeOfFlangeConfiguration.LBO)
                {
                    return MarBoxPosition.SideUp;
                }
                else
                {
                    return MarBoxPosition.SideDown;
                }
            }
        }

        private static void AddSideManipulationSpace2(UniversalShapeDescription shape,
            GroupNode node,
            double width,
            double height,
            double depth)
        {
            LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid cuboid = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(width, 0.8, depth);
            var geometryNode = Helper.Node3D(cuboid, Helper.CreateManipulationSpaceMaterial());
            geometryNode.Transform(MatrixD3.Translation(0, height / 2 + cuboid.HalfSize.Height, 0));
            Helper.SetBoundingBoxDimesionsGroup(geometryNode, Helper.ManipulationSpaceGroup);
            geometryNode.Layer = Helper.CreateManipulationSpaceLayer();
            node.Children.Add(geometryNode);
        }

        /// <summary>
        /// Adds a clearance box the full width and given height of the unit, with Z thickness taken
        /// from measure ME, placed against one Z face. depthRatio sets the side and scales the
        /// offset: +1 gives the +Z face, -1 the -Z face.
        /// </summary>
        private static void AddSideManipulationSpace(UniversalShapeDescription shape,
            GroupNode node,
            double width,
            double height,
            double depth,
            double depthRatio)
        {

            double h = shape["ME"];
            GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> geometryNode = Helper.Node3D(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(width, height, h), Helper.CreateManipulationSpaceMaterial());
            // The offset puts the box's near face on the unit face. Example: depth 1.2 and ME =
            // 0.5 give zOffset = 0.6 + 0.25 = 0.85, which ratio -1 turns into -0.85.
            double zOffset = depth / 2 + h / 2;
            zOffset *= depthRatio;
            geometryNode.Transform(MatrixD3.Translation(0, 0, zOffset));
            // Tagged with the manipulation space group, the same tag that AddDimensionsData
            // searches for, though that search takes only the first tagged child.
            Helper.SetBoundingBoxDimesionsGroup(geometryNode, Helper.ManipulationSpaceGroup);
            geometryNode.Layer = Helper.CreateManipulationSpaceLayer();
            node.Children.Add(geometryNode);
        }

        /// <summary>
        /// Adds at most one labelled dimension per water coil, anchored at the first fitting of
        /// that coil. Its value is the coil's port description prefixed with "2x".
        /// </summary>
        private static void GenerateWaterConnectionDimensions(List<IDimensionData<LorsaRa.Math.LinearAlgebra.Vector3>> dimensionsData, Specification specification)
        {
            Data data = specification.Data;

            LorsaRa.Math.LinearAlgebra.MatrixD3[] waterHeaterPositions;
            LorsaRa.Math.LinearAlgebra.MatrixD3[] waterCoolerPositions;

            // Uses the same position calculation as GenerateWaterConnections, including the heater
            // and cooler swap, so the anchors follow the fittings that are drawn.
            GenerateWaterConnectionPositions(specification, data.ShapeDescription, out waterHeaterPositions, out waterCoolerPositions);

            LorsaRa.Math.LinearAlgebra.Vector3[] position;
            LorsaRa.Math.LinearAlgebra.Vector3 offsetDirection1;
            // The offset direction and the two direction vectors change sign for configurations at
            // or above L, matching the side on which the water fittings are placed.
            if (specification.FlangeConfiguration >= TypeOfFlangeConfiguration.L)
            {
                offsetDirection1 = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                position = new LorsaRa.Math.LinearAlgebra.Vector3[] { new LorsaRa.Math.LinearAlgebra.Vector3(-1, 0, 0), new LorsaRa.Math.LinearAlgebra.Vector3(0, -1, 0) };
            }
            else
            {
                offsetDirection1 = LorsaRa.Math.LinearAlgebra.Vector3.E2;
                position = new LorsaRa.Math.LinearAlgebra.Vector3[] { new LorsaRa.Math.LinearAlgebra.Vector3(1, 0, 0), new LorsaRa.Math.LinearAlgebra.Vector3(0, 1, 0) };
            }

            if (waterHeaterPositions != null)
            {
                // Measure F is the fitting cylinder length; half of it along the fitting's local
                // axis moves the anchor from the fitting centre towards one end.
                var flangeDimension = data.ShapeDescription["F"];
                string v = Helper.WaterPortDescription(specification.Data.Heater);
                
                // An empty or null description adds no water dimension for that coil.
                if (!string.IsNullOrEmpty(v))
                {
                    foreach (LorsaRa.Math.LinearAlgebra.MatrixD3 matrix in waterHeaterPositions)
                    {
                        Dimension1Data<LorsaRa.Math.LinearAlgebra.Vector3> dimension = new Dimension1Data<LorsaRa.Math.LinearAlgebra.Vector3>();
                        dimension.Value = "2x" + v;
                        dimension.Tag = Helper.WaterPortsGroup;

                        // The anchor is the transformed origin plus the transformed half-length
                        // offset, so the anchor follows both the fitting's rotation and its
                        // position.
                        var position2 = matrix.TransformPoint(LorsaRa.Math.LinearAlgebra.Vector3.Zero);
                        position2 = position2 + matrix.TransformVector(offsetDirection1 * flangeDimension * 0.5);

                        // ToArray makes a new copy on each pass, so transforming it never changes
                        // the shared direction array used by the next iteration or by the cooler
                        // block.
                        var val = position.ToArray();
                        Helper.TransformVectors(val, matrix);

                        dimension.Positions.Add(new Dimension1Position<LorsaRa.Math.LinearAlgebra.Vector3>(position2, val));
                        dimensionsData.Add(dimension);
                        // The loop stops after the first matrix, so each coil gets exactly one
                        // dimension.
                        break;
                    }                    
                }
            }

            if (waterCoolerPositions != null)
            {
                var flangeDimension = data.ShapeDescription["F"];
                string v = Helper.WaterPortDescription(specification.Data.Cooler);

                if (!string.IsNullOrEmpty(v))
                {
                    foreach (LorsaRa.Math.LinearAlgebra.MatrixD3 matrix in waterCoolerPositions)
                    {
                        Dimension1Data<LorsaRa.Math.LinearAlgebra.Vector3> dimension = new Dimension1Data<LorsaRa.Math.LinearAlgebra.Vector3>();
                        dimension.Value = "2x" + v;
                        dimension.Tag = Helper.WaterPortsGroup;

                        // For the cooler the offset point is passed to TransformPoint directly
                        // instead of being built as the transformed origin plus a transformed
                        // vector.
                        var position2 = matrix.TransformPoint(offsetDirection1 * flangeDimension * 0.5);

                        var val = position.ToArray();
                        Helper.TransformVectors(val, matrix);

                        dimension.Positions.Add(new Dimension1Position<LorsaRa.Math.LinearAlgebra.Vector3>(position2, val));
                        dimensionsData.Add(dimension);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws one cylinder of length F for each fitting position. Heater fittings use the
        /// material from CreateModelAirOutletMaterial and cooler fittings the one from
        /// CreateModelAirInletMaterial, and every fitting node gets its full placement matrix as
        /// its transform.
        /// </summary>
        private static void GenerateWaterConnections(Specification specification, UniversalShapeDescription shape,
            GroupNode node, bool hasWaterHeater, bool hasCooler)
        {
            double height = shape["F"];
            // One cylinder geometry is passed to every fitting node; each node's own transform
            // positions it.
            var cylinder = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder(0.0256, height, true);

            LorsaRa.Math.LinearAlgebra.MatrixD3[] waterHeaterPositions;
            LorsaRa.Math.LinearAlgebra.MatrixD3[] waterCoolerPositions;

            // Either array can come back null, and the null checks below then skip that coil.
            // After a swap the materials follow the arrays, not the coil types.
            GenerateWaterConnectionPositions(specification, shape, out waterHeaterPositions, out waterCoolerPositions);

            SurfaceMaterial<LorsaRa.Math.LinearAlgebra.Vector3> heaterMaterial = Helper.CreateModelAirOutletMaterial(1.5, true);
            SurfaceMaterial<LorsaRa.Math.LinearAlgebra.Vector3> coolerMaterial = Helper.CreateModelAirInletMaterial(1.5, true);

            if (waterHeaterPositions != null)
            {
                foreach (LorsaRa.Math.LinearAlgebra.MatrixD3 position in waterHeaterPositions)
                {
                    var waterPortNode = Helper.Node3D(cylinder, heaterMaterial);
                    waterPortNode.Transform(position);
                    node.Children.Add(waterPortNode);
                }
            }

            if (waterCoolerPositions != null)
            {
                foreach (LorsaRa.Math.LinearAlgebra.MatrixD3 position in waterCoolerPositions)
                {
                    var waterPortNode = Helper.Node3D(cylinder, coolerMaterial);
                    waterPortNode.Transform(position);
                    node.Children.Add(waterPortNode);
                }
            }


        }

        /// <summary>
        /// Computes placement matrices for two fittings per water coil in three unit size bands.
        /// Each matrix combines a rotation that turns the cylinder axis off E2 with a translation.
        /// A coil that is absent leaves its array null.
        /// </summary>
        private static void GenerateWaterConnectionPositions(Specification specification, UniversalShapeDescription shape, out LorsaRa.Math.LinearAlgebra.MatrixD3[] waterHeaterPositions, out LorsaRa.Math.LinearAlgebra.MatrixD3[] waterCoolerPositions)
        {
            // The coil conditions are worked out again from the specification, so the callers'
            // flags do not change which arrays are filled.
            bool hasWaterHeater = specification.Data.Heater != null && specification.Data.Heater.Specification is AlvoNor.Products.G3.DuoventCompactDVTop2018.Heater.Water.Specification;
            bool hasCooler = specification.Data.Cooler is not null;
            double height = shape["F"];
            waterHeaterPositions = null;
            waterCoolerPositions = null;

            // fitting1Rotation turns E2 onto -E3, so fittings in the band up to 1000 point along
            // Z; fitting2Rotation turns E2 onto -E1 for the larger bands, so those fittings point
            // along X.
            var fitting1Rotation = MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, LorsaRa.Math.LinearAlgebra.Vector3.E3Negated);
            var fitting2Rotation = MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, LorsaRa.Math.LinearAlgebra.Vector3.E1Negated);
            // Left side is any configuration at or above L; in every band it flips the Z side of
            // the fittings.
            bool isLeftSide = specification.FlangeConfiguration >= TypeOfFlangeConfiguration.L;

            // Units of size 1000 or less put the fittings just 0.025 inside the -X edge and beyond
            // a Z face, their centre half the fitting length outside that face.
            if (specification.UnitSize <= 1000)
            {
                double x = -shape["A"] / 2 + 0.025;
                // Example: L = 0.9 and F = 0.1 give z = -0.45 - 0.05 = -0.5; the left side gives
                // +0.5.
                double z = -shape["L"] / 2 - height / 2;
                if (isLeftSide)
                {
                    z = shape["L"] / 2 + height / 2;
                }

                if (hasWaterHeater)
                {
                    // The heater's two fittings sit at a quarter of the height below the centre
                    // and 0.1 lower again, at the same X and Z.
                    double portY = -shape["B"] / 4;
                    waterHeaterPositions = new LorsaRa.Math.LinearAlgebra.MatrixD3[]{ fitting1Rotation * MatrixD3.Translation(x, portY, z),
                        fitting1Rotation * MatrixD3.Translation(x, portY - 0.1, z)};
                }
                int i = 0;
                if (hasCooler)
                {
                    double portY = i++;
                    waterCoolerPositions = new LorsaRa.Math.LinearAlgebra.MatrixD3[]{ fitting1Rotation * MatrixD3.Translation(x, portY, z),
                        fitting1Rotation * MatrixD3.Translation(x + 0.05, portY + 0.05, z)};
                }
            }
            else if (specification.UnitSize <= 3600)
            {
                // From 1000 to 3600 the fittings are centred half the fitting length beyond the -X
                // face, at Z positions a quarter of the depth from the centre.
                double x = -shape["A"] / 2 - height / 2;
                double heaterY = -2 * shape["B"] / 5;
                double coolerZ = -shape["L"] / 4;
                // Each coil gets one fitting at height heaterY and a second at coolerY, offset
                // 0.05 further along Z.
                double coolerY = -shape["B"] / 5;

                // The heater sits 0.125 further out in Z than the cooler. Example: L = 1.2 gives
                // coolerZ = -0.3 and heaterZ = -0.425; the left side gives +0.3 and +0.425.
                double heaterZ = coolerZ - 0.125;
                if (isLeftSide)
                {
                    coolerZ = shape["L"] / 4;
                    heaterZ = coolerZ + 0.125;
                }

                if (hasWaterHeater)
                {
                    waterHeaterPositions = new LorsaRa.Math.LinearAlgebra.MatrixD3[]{ fitting2Rotation * MatrixD3.Translation(x, heaterY, heaterZ),
                        fitting2Rotation * MatrixD3.Translation(x, coolerY, heaterZ + 0.05)};
                }

                if (hasCooler)
                {
                    waterCoolerPositions = new LorsaRa.Math.LinearAlgebra.MatrixD3[]{ fitting2Rotation * MatrixD3.Translation(x, heaterY, coolerZ),
                        fitting2Rotation * MatrixD3.Translation(x, coolerY, coolerZ + 0.05)};
                }
            }
            else
            {
                // Above 3600 the fittings stay beyond the -X face, but the low fitting sits 0.05
                // above the bottom face and the Z spacing uses depth divided by 3.6.
                double x = -shape["A"] / 2 - height / 2;
                double heaterY = -shape["B"] / 2 + 0.05;
                double coolerZ = -shape["L"] / 3.6;
                double coolerY = -shape["B"] / 5;

                // 0.125f converts to exactly 0.125 as a double, so it matches the 0.125 used in
                // the middle band.
                double heaterZ = coolerZ - 0.125f;
                if (isLeftSide)
                {
                    coolerZ = shape["L"] / 3.6;
                    heaterZ = coolerZ + 0.125f;
                }

                if (hasWaterHeater)
                {
                    waterHeaterPositions = new LorsaRa.Math.LinearAlgebra.MatrixD3[]{ fitting2Rotation * MatrixD3.Translation(x, heaterY, heaterZ),
                        fitting2Rotation * MatrixD3.Translation(x, coolerY, heaterZ + 0.05)};
                }

                if (hasCooler)
                {
                    waterCoolerPositions = new LorsaRa.Math.LinearAlgebra.MatrixD3[]{ fitting2Rotation * MatrixD3.Translation(x, heaterY, coolerZ),
                        fitting2Rotation * MatrixD3.Translation(x, coolerY, coolerZ + 0.05)};
                }
            }

            // When both coils exist and the helper reports the cooler coming before the heater,
            // the two arrays swap, so the heater takes the cooler's slots and the cooler the
            // heater's.
            if (waterHeaterPositions != null && waterCoolerPositions != null)
            {
                if (Helper.IsCoolerBeforeHeater(specification.Data))
                {
                    LorsaRa.Common.Helper.Swap(ref waterHeaterPositions, ref waterCoolerPositions);
                }
            }
        }

        /// <summary>
        /// Fills four flange positions and directions for one flange configuration, in the order
        /// inlet input, inlet output, exhaust input, exhaust output. Positions lie on or just
        /// outside a face of the centred box, and directions are ±E2 for top flanges and ±E3 for
        /// end flanges.
        /// </summary>
        private static void GenerateFlangeOrientations(TypeOfFlangeConfiguration flangeConfiguration,
            UniversalShapeDescription shape, bool smallSize,
            double width, double height, double depth, double flangeHeight,
            LorsaRa.Math.LinearAlgebra.Vector3[] flangePositions, LorsaRa.Math.LinearAlgebra.Vector3[] flangeDirections, bool miniSize)
        {
            double flange1A, flange1B, flange1C;
            double flange2A, flange3A, flange3B, flange4A, flange4B;

            // miniSize implies smallSize, so this test comes down to smallSize. Small units read
            // their offsets from measures a to h, with c2 used when present and a otherwise.
            if (smallSize || miniSize)
            {
                flange1A = shape["a"];
                flange1B = shape["b"];
                flange1C = shape["c"];
                flange2A = shape["d"];
                flange3A = shape["e"];
                flange3B = shape["f"];
                flange4A = shape["h"];
                flange4B = shape.Contains("c2") ? shape["c2"] : shape["a"];
            }
            else
            {
                // Big units use fixed offsets instead of shape measures.
                flange1A = 0.339;
                flange1B = 0.942;
                flange1C = 0.628;
                flange2A = 0.628;
                flange3A = 0.339;
                flange3B = 0;
                flange4A = 0;
                flange4B = 0.339;
            }

            // nd and up2 compute the same value, h/2 - flange4B, for end flanges; up lifts top
            // flanges by half the flange height above the top face. Example: h = 1.0 and flange
            // height 0.063 give up = 0.5315.
            double nd = height / 2 - flange4B;
            double up = (height + flangeHeight) / 2;

            double up2 = height / 2 - flange4B;

            bool flangeSymetric = false;
            // Values above 3 are handled as the value four lower and then mirrored. Example: value
            // 5 is laid out as value 1 and then turned half a turn.
            int type = (int)flangeConfiguration;

            if (type > 3)
            {
                flangeSymetric = true;
                type = type - 4;
            }

            switch ((TypeOfFlangeConfiguration)type)
            {
                // P puts all four flanges on the top face. Small units stack them along Z as a,
                // a+b+c, a+b and a+b+c+d from the -Z end; big units centre them in X.
                case TypeOfFlangeConfiguration.P:
                    if (miniSize || smallSize)
                    {
                        flangePositions[0] = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2 + flange3B, up, -depth / 2 + flange1A + flange1B + flange1C);
                        flangePositions[1] = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2 + flange3B, up, -depth / 2 + flange1A);
                        flangePositions[2] = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2 + flange4A, up, -depth / 2 + flange1A + flange1B + flange1C + flange2A);
                        flangePositions[3] = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2 + flange4A, up, -depth / 2 + flange1A + flange1B);
                    }
                    else
                    {
                        flangePositions[0] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up, -depth / 2 + flange1A + flange1B + flange1C);
                        flangePositions[1] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up, -depth / 2 + flange1A);
                        flangePositions[2] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up, -depth / 2 + flange1A + flange1B);
                        flangePositions[3] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up, depth / 2 - flange3A);
                    }

                    flangeDirections[0] = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                    flangeDirections[1] = LorsaRa.Math.LinearAlgebra.Vector3.E2;
                    flangeDirections[2] = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                    flangeDirections[3] = LorsaRa.Math.LinearAlgebra.Vector3.E2;
                    break;

                // PB turns two flanges onto the Z ends: small units put both ends at the up2
                // height facing E3Negated, big units face the -Z end along E3Negated and the +Z
                // end along E3.
                case TypeOfFlangeConfiguration.PB:
                    if (smallSize)
                    {
                        flangePositions[0] = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2 + flange4A, up, -depth / 2 + flange1A + flange1B + flange1C);
                        flangePositions[1] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up2, -(depth + flangeHeight) / 2);
                        flangePositions[2] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up2, (depth + flangeHeight) / 2);
                        flangePositions[3] = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2 + flange3B, up, -depth / 2 + flange1A + flange1B);
                        flangeDirections[0] = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                        flangeDirections[1] = LorsaRa.Math.LinearAlgebra.Vector3.E3Negated;
                        flangeDirections[2] = LorsaRa.Math.LinearAlgebra.Vector3.E3Negated;
                        flangeDirections[3] = LorsaRa.Math.LinearAlgebra.Vector3.E2;
                    }
                    else
                    {
                        flangePositions[0] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up, -depth / 2 + flange1A + flange1B + flange1C);
                        flangePositions[1] = new LorsaRa.Math.LinearAlgebra.Vector3(0, nd, -(depth + flangeHeight) / 2);
                        flangePositions[2] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up, -depth / 2 + flange1A + flange1B);
                        flangePositions[3] = new LorsaRa.Math.LinearAlgebra.Vector3(0, nd, (depth + flangeHeight) / 2);
                        flangeDirections[0] = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                        flangeDirections[1] = LorsaRa.Math.LinearAlgebra.Vector3.E3Negated;
                        flangeDirections[2] = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                        flangeDirections[3] = LorsaRa.Math.LinearAlgebra.Vector3.E3;
                    }
                    break;

                // PBP moves only the inlet output onto the -Z end and keeps the other three on
                // top.
                case TypeOfFlangeConfiguration.PBP:
                    if (smallSize)
                    {
                        flangePositions[0] = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2 + flange4A, up, -depth / 2 + flange1A + flange1B + flange1C);
                        flangePositions[1] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up2, -(depth + flangeHeight) / 2);
                        flangePositions[2] = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2 + flange3B, up, -depth / 2 + flange1A + flange1B + flange1C + flange2A);
                        flangePositions[3] = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2 + flange3B, up, -depth / 2 + flange1A + flange1B);
                        flangeDirections[0] = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                        flangeDirections[1] = LorsaRa.Math.LinearAlgebra.Vector3.E3Negated;
                        flangeDirections[2] = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                        flangeDirections[3] = LorsaRa.Math.LinearAlgebra.Vector3.E2;
                    }
                    else
                    {
                        flangePositions[0] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up, -depth / 2 + flange1A + flange1B + flange1C);
                        flangePositions[1] = new LorsaRa.Math.LinearAlgebra.Vector3(0, nd, -(depth + flangeHeight) / 2);
                        flangePositions[2] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up, -depth / 2 + flange1A + flange1B);
                        flangePositions[3] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up, depth / 2 - flange3A);
                        flangeDirections[0] = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                        flangeDirections[1] = LorsaRa.Math.LinearAlgebra.Vector3.E3Negated;
                        flangeDirections[2] = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                        flangeDirections[3] = LorsaRa.Math.LinearAlgebra.Vector3.E2;
                    }
                    break;

                // PBO moves only the exhaust output onto the +Z end and keeps the other three on
                // top.
                case TypeOfFlangeConfiguration.PBO:
                    if (smallSize)
                    {
                        flangePositions[0] = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2 + flange4A, up, -depth / 2 + flange1A + flange1B + flange1C);
                        flangePositions[1] = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2 + flange4A, up, -depth / 2 + flange1A);
                        flangePositions[2] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up2, (depth + flangeHeight) / 2);
                        flangePositions[3] = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2 + flange3B, up, -depth / 2 + flange1A + flange1B);
                        flangeDirections[0] = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                        flangeDirections[1] = LorsaRa.Math.LinearAlgebra.Vector3.E2;
                        flangeDirections[2] = LorsaRa.Math.LinearAlgebra.Vector3.E3Negated;
                        flangeDirections[3] = LorsaRa.Math.LinearAlgebra.Vector3.E2;
                    }
                    else
                    {
                        flangePositions[0] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up, -depth / 2 + flange1A + flange1B + flange1C);
                        flangePositions[1] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up, -depth / 2 + flange1A);
                        flangePositions[2] = new LorsaRa.Math.LinearAlgebra.Vector3(0, up, -depth / 2 + flange1A + flange1B);
                        flangePositions[3] = new LorsaRa.Math.LinearAlgebra.Vector3(0, nd, (depth + flangeHeight) / 2);
                        flangeDirections[0] = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                        flangeDirections[1] = LorsaRa.Math.LinearAlgebra.Vector3.E2;
                        flangeDirections[2] = LorsaRa.Math.LinearAlgebra.Vector3.E2Negated;
                        flangeDirections[3] = LorsaRa.Math.LinearAlgebra.Vector3.E3;
                    }
                    break;

                default:
                    // Any other value after the mirror reduction throws, so configurations outside
                    // these four layouts and their mirrored forms cannot be built.
                    throw new InvalidOperationException();
            }

            // The mirror turns positions and directions half a turn about E2, mapping (x, y, z) to
            // (-x, y, -z). Example: a top flange at (0, up, -0.3) goes to (0, up, 0.3), and E3
            // becomes E3Negated.
            if (flangeSymetric)
            {
                MatrixD3 m = MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI);
                m.TransformPoints(flangePositions);
                Helper.TransformVectors(flangeDirections, m);
            }
        }

        /// <summary>
        /// Adds the front clearance box beyond the -X face and, when the ratio is non-zero, a side
        /// clearance box. The box height comes from MH and its depth along Z from L.
        /// </summary>
        private static void AddManipulationSpaceNodes(UniversalShapeDescription shape,
            double width, double depth, GroupNode node,
            FilterAccess filterAccess,
            double sideSpaceDepthRatio)
        {
            double height = shape["MH"];
            // The clearance depth is MF when filter access is None and MF2 for any other access
            // value.
            double frontClearance = (filterAccess == FilterAccess.None) ? shape["MF"] : shape["MF2"];

            LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid cuboid = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(frontClearance, height, shape["L"]);
            // Moves the box out so its inner face touches the -X face. Example: width 1.0 and
            // clearance 0.8 give centre X = -0.9, so the box spans -1.3 to -0.5.
            cuboid.Transform(MatrixD3.Translation(-(width + frontClearance) / 2, 0, 0));

            GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid> manipulationSpace = Helper.Node3D(cuboid, Helper.CreateManipulationSpaceMaterial());
            Helper.SetBoundingBoxDimesionsGroup(manipulationSpace, Helper.ManipulationSpaceGroup);
            manipulationSpace.Layer = Helper.CreateManipulationSpaceLayer();
            node.Children.Add(manipulationSpace);

            // A ratio of 0 means no side space; CreateNode sets ±1 only for units of size 1000 or
            // less with water coils.
            if (sideSpaceDepthRatio != 0)
            {
                AddSideManipulationSpace(shape, node, width, height, depth, sideSpaceDepthRatio);
            }
        }

        /// <summary>
        /// The first drain outlet sits at X2 from the -X face and X1 from the -Z face, at
        /// _condensationDrainoutHeight below the bottom face.
        /// </summary>
        private static LorsaRa.Math.LinearAlgebra.Vector3 GetCondensationDrainoutPosition(UniversalShapeDescription shape)
        {
            return new LorsaRa.Math.LinearAlgebra.Vector3(-shape["A"] / 2 + shape["X2"], -_condensationDrainoutHeight - shape["B"] / 2, -shape["L"] / 2 + shape["X1"]);
        }

        /// <summary>
        /// Mirror of the first drain along Z, measured from the +Z face; X3 replaces X1 as the
        /// distance when the shape has it.
        /// </summary>
        private static LorsaRa.Math.LinearAlgebra.Vector3 GetCondensationDrainoutPosition2(UniversalShapeDescription shape)
        {
            double x1 = shape["X1"];
            if (shape.Contains("X3"))
            {
                x1 = shape["X3"];
            }
            return new LorsaRa.Math.LinearAlgebra.Vector3(-shape["A"] / 2 + shape["X2"], -_condensationDrainoutHeight - shape["B"] / 2, +shape["L"] / 2 - x1);
        }

        /// <summary>
        /// Decorates big units with a black line pattern on the -X face, two text labels on a
        /// coloured band near the bottom and border frames on both X faces. xsign mirrors the Z
        /// offsets of the labels and stripes.
        /// </summary>
        private void GenerateDecorsForBigUnits(UniversalShapeDescription shape,
            double width, double height, double depth, GroupNode node, TypeOfFlangeConfiguration flangeOrientation)
        {
            // xsign is +1 only when the configuration equals L exactly; every other value gives
            // -1.
            double xsign = flangeOrientation == TypeOfFlangeConfiguration.L ? 1.0 : -1.0;
            CurveMaterial<LorsaRa.Math.LinearAlgebra.Vector3> material = Helper.CreateCurveMaterial(LorsaRa.Common.Colors.Colors.Black);

            // The helper adds the front and back rectangle pattern; the row mode here is
            // LeftRight, while the medium and mini layouts pass RightLeft.
            Helper.GenerateRectanglesFrontBack(width, height, depth, node, material, (int)Helper.FrontBackRectRows.LeftRight);

            // The text nodes are turned a quarter turn about E2 to lie in the -X face, and placed
            // 0.3 and 0.275 above the bottom face.
            TextNode textNode = new TextNode("DUOVENT", Helper.CreateTextMaterial(150.0, LorsaRa.Common.Colors.Colors.White, RelativePositions.Right, FontWeights.Bold));
            textNode.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -Math.PI / 2.0));
            textNode.Transform(MatrixD3.Translation(-width / 2.0, -height / 2.0 + 0.3, xsign * -0.05));
            node.Children.Add(textNode);

            textNode = new TextNode("COMPACT DV TOP", Helper.CreateTextMaterial(150.0, LorsaRa.Common.Colors.Colors.White, RelativePositions.Center, FontWeights.Normal));
            textNode.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -Math.PI / 2.0));
            textNode.Transform(MatrixD3.Translation(-width / 2.0, -height / 2.0 + 0.275, xsign * -0.05));
            node.Children.Add(textNode);

            // The coloured band is (depth - 0.15)/2 wide and six times the second label's half
            // height tall, so it scales with the text size.
            var decorRect = Helper.Node3D(new Rectangle((depth - 0.15) / 2.0, textNode.BoundingBox.HalfSize.X2 * 6, OriginLocation.AlignCenter), Helper.CreateSurfaceMaterial(new LorsaRa.Common.Colors.ColorSRGB(143, 2, 2)));
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            // The band is 0.001 outside the -X face, so it is not drawn in the same plane as the
            // box face.
            decorRect.Transform(MatrixD3.Translation(-width / 2.0 - 0.001, -height / 2.0 + 0.3, xsign * (-depth / 4 + 0.0125)));
            node.Children.Add(decorRect);

            // A vertical stripe 0.05 wide and height - 0.1 tall runs down the middle of the -X
            // face.
            decorRect = Helper.Node3D(new Rectangle(0.05, height - 0.1, OriginLocation.AlignCenter), material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, 0, 0));
            node.Children.Add(decorRect);

            // Two horizontal stripes at mid height fill each half of the depth. Example: depth 1.2
            // gives width 0.525 centred at ±((1.1)/4 + 0.0125) = ±0.2875.
            decorRect = Helper.Node3D(new Rectangle(depth / 2.0 - 0.05 - 0.025, 0.05, OriginLocation.AlignCenter), material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, 0.0, xsign * ((depth - 0.1) / 4 + 0.0125)));
            node.Children.Add(decorRect);
            decorRect = Helper.Node3D(new Rectangle(depth / 2.0 - 0.05 - 0.025, 0.05, OriginLocation.AlignCenter), material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, 0.0, -xsign * ((depth - 0.1) / 4 + 0.0125)));
            node.Children.Add(decorRect);

            // Three vertical half-height stripes split the quarters above and below the middle,
            // placed at ±(height - 0.1)/4 + 0.0125 in Y; only big units get these.
            decorRect = Helper.Node3D(new Rectangle(0.05, (height - 0.1 - 0.05) / 2.0, OriginLocation.AlignCenter), material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, (height - 0.1) / 4 + 0.0125, xsign * ((depth - 0.1) / 4)));
            node.Children.Add(decorRect);
            decorRect = Helper.Node3D(new Rectangle(0.05, (height - 0.1 - 0.05) / 2.0, OriginLocation.AlignCenter), material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, -((height - 0.1) / 4 + 0.0125), xsign * ((depth - 0.1) / 4)));
            node.Children.Add(decorRect);
            decorRect = Helper.Node3D(new Rectangle(0.05, (height - 0.1 - 0.05) / 2.0, OriginLocation.AlignCenter), material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, (height - 0.1) / 4 + 0.0125, -xsign * ((depth - 0.1) / 4)));
            node.Children.Add(decorRect);

            // Border frames inset 0.05 from each edge are added on both X faces. Example: depth
            // 1.2 and height 2.0 give a 1.1 by 1.9 frame.
            decorRect = Helper.Node3D(new Rectangle(depth - 0.1, height - 0.1) { Mode = GeometryWithBorderModes.Border }, material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, 0, 0));
            node.Children.Add(decorRect);
            decorRect = Helper.Node3D(new Rectangle(depth - 0.1, height - 0.1) { Mode = GeometryWithBorderModes.Border }, material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(width / 2.0, 0, 0));
            node.Children.Add(decorRect);
        }

        /// <summary>
        /// Same layout as big units without the three extra vertical half stripes, and with the
        /// RightLeft row mode for the front and back pattern.
        /// </summary>
        private void GenerateDecorsForMediumUnits(UniversalShapeDescription shape,
            double width, double height, double depth, GroupNode node, TypeOfFlangeConfiguration flangeOrientation)
        {
            double xsign = flangeOrientation == TypeOfFlangeConfiguration.L ? 1.0 : -1.0;
            CurveMaterial<LorsaRa.Math.LinearAlgebra.Vector3> material = Helper.CreateCurveMaterial(LorsaRa.Common.Colors.Colors.Black);

            Helper.GenerateRectanglesFrontBack(width, height, depth, node, material, (int)Helper.FrontBackRectRows.RightLeft);

            TextNode textNode = new TextNode("DUOVENT", Helper.CreateTextMaterial(150.0, LorsaRa.Common.Colors.Colors.White, RelativePositions.Right, FontWeights.Bold));
            textNode.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -Math.PI / 2.0));
            textNode.Transform(MatrixD3.Translation(-width / 2.0, -height / 2.0 + 0.3, xsign * -0.05));
            node.Children.Add(textNode);

            textNode = new TextNode("COMPACT DV TOP", Helper.CreateTextMaterial(150.0, LorsaRa.Common.Colors.Colors.White, RelativePositions.Center, FontWeights.Normal));
            textNode.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -Math.PI / 2.0));
            textNode.Transform(MatrixD3.Translation(-width / 2.0, -height / 2.0 + 0.275, xsign * -0.05));
            node.Children.Add(textNode);

            var decorRect = Helper.Node3D(new Rectangle((depth - 0.15) / 2.0, textNode.BoundingBox.HalfSize.X2 * 6, OriginLocation.AlignCenter), Helper.CreateSurfaceMaterial(new LorsaRa.Common.Colors.ColorSRGB(143, 2, 2)));
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0 - 0.001, -height / 2.0 + 0.3, xsign * (-depth / 4 + 0.0125)));
            node.Children.Add(decorRect);

            decorRect = Helper.Node3D(new Rectangle(0.05, height - 0.1, OriginLocation.AlignCenter), material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, 0, 0));
            node.Children.Add(decorRect);

            decorRect = Helper.Node3D(new Rectangle(depth / 2.0 - 0.05 - 0.025, 0.05, OriginLocation.AlignCenter), material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, 0.0, xsign * ((depth - 0.1) / 4 + 0.0125)));
            node.Children.Add(decorRect);
            decorRect = Helper.Node3D(new Rectangle(depth / 2.0 - 0.05 - 0.025, 0.05, OriginLocation.AlignCenter), material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, 0.0, -xsign * ((depth - 0.1) / 4 + 0.0125)));
            node.Children.Add(decorRect);

            decorRect = Helper.Node3D(new Rectangle(depth - 0.1, height - 0.1) { Mode = GeometryWithBorderModes.Border }, material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, 0, 0));
            node.Children.Add(decorRect);
            decorRect = Helper.Node3D(new Rectangle(depth - 0.1, height - 0.1) { Mode = GeometryWithBorderModes.Border }, material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(width / 2.0, 0, 0));
            node.Children.Add(decorRect);
        }


        /// <summary>
        /// Mini units let a helper draw the two labels and keep only the middle vertical stripe and
        /// the two border frames.
        /// </summary>
        private void GenerateDecorsForMiniUnits(UniversalShapeDescription shape,
            double width, double height, double depth, GroupNode node, TypeOfFlangeConfiguration flangeOrientation)
        {
            double xsign = flangeOrientation == TypeOfFlangeConfiguration.L ? 1.0 : -1;
            CurveMaterial<LorsaRa.Math.LinearAlgebra.Vector3> material = Helper.CreateCurveMaterial(LorsaRa.Common.Colors.Colors.Black);

            Helper.GenerateRectanglesFrontBack(width, height, depth, node, material, (int)Helper.FrontBackRectRows.RightLeft);
            // The numeric arguments 0.1, 150.0 and 0.25 are passed to the label helper unchanged.
            Helper.GenerateRedTextLabelVertical("DUOVENT", "COMPACT DV TOP", width, height, depth, node, xsign, 0.1,150.0,0.25);

            var decorRect = Helper.Node3D(new Rectangle(0.05, height - 0.1, OriginLocation.AlignCenter), material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, 0, 0));
            node.Children.Add(decorRect);

            decorRect = Helper.Node3D(new Rectangle(depth - 0.1, height - 0.1) { Mode = GeometryWithBorderModes.Border }, material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(-width / 2.0, 0, 0));
            node.Children.Add(decorRect);
            decorRect = Helper.Node3D(new Rectangle(depth - 0.1, height - 0.1) { Mode = GeometryWithBorderModes.Border }, material);
            decorRect.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2.0));
            decorRect.Transform(MatrixD3.Translation(width / 2.0, 0, 0));
            node.Children.Add(decorRect);
        }


        /// <summary>
        /// Places two or three copies of one feet mesh along Z at the bottom. The first copy is at
        /// the -Z end, an optional middle copy at middlePartOffset, and a third at the +Z end
        /// rotated by π about E2 with the offset as the rotation's third argument.
        /// </summary>
        public static void AddFeetNodesForBigUnit(double depth, double width, double height,
            double middlePartOffset, GroupNode node)
        {
            double thick = 0.02;
            double w = 0.15;
            double d = 0.15;

            // One mesh, cached by width, is shared by every foot node here; each node gets its own
            // transform.
            var mesh = CreateFeetGeometry(width, thick, w, d);
            var node1 = Helper.Node3D(mesh, null);
            node1.Transform(MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(width / 2, -height / 2, -depth / 2)));

            Helper.AddFeetNode(node, node1);
            // NaN disables the middle foot; CreateNode passes d/20 for big units.
            if (!double.IsNaN(middlePartOffset))
            {
                node1 = Helper.Node3D(mesh, null);
                node1.Transform(MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(width / 2, -height / 2, middlePartOffset)));
                Helper.AddFeetNode(node, node1);
            }

            node1 = Helper.Node3D(mesh, null);
            var offset = new LorsaRa.Math.LinearAlgebra.Vector3(-width / 2, -height / 2, depth / 2);
            node1.Transform(MatrixD3.Translation(offset));
            node1.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI, offset));

            Helper.AddFeetNode(node, node1);
        }

        /// <summary>
        /// Adds four corner feet, and two middle feet when middlePartOffset is a number. Every foot
        /// uses one mesh, turned in quarter turns about E2 so each corner piece faces the right
        /// way.
        /// </summary>
        public static void AddFeetNodes(double depth, double width, double height, double middlePartOffset, GroupNode node)
        {
            // These three sizes are fixed in this method, so width is the only input that changes
            // the mesh and the only value hashed into the cache key.
            double thick = 0.15;
            double w = 0.08;
            double d = 0.05;

            // The key combines the factory type, a fixed ASCII tag, the width's bytes, the surface
            // mesh parameter hash and the mesh type, so meshes of different widths never share an
            // entry.
            GeometryValueHash hashCode = new GeometryValueHash(typeof(Model3DFactory));
            LorsaRa.Common.Collections.Helper.CopyTo(System.Text.Encoding.ASCII.GetBytes("DuoventCompactDVTop2018_Feet"), hashCode.ValueHashCodes);
            LorsaRa.Common.Collections.Helper.CopyTo(BitConverter.GetBytes(width), hashCode.ValueHashCodes);
            GeometryValueHashCacheKey cacheKey =
                new GeometryValueHashCacheKey(hashCode, Helper.SurfaceMeshParametes.ValueHash, typeof(PolygonMesh));

            PolygonMesh cachedMesh = MeshCache<PolygonMesh>.Instance.GetCachedMesh(cacheKey);
            // The null-conditional call leaves mesh null when nothing is cached; a null from
            // CloneOrDefault also leads to a rebuild.
            PolygonMesh mesh = cachedMesh?.CloneOrDefault();

            if (mesh == null)
            {
                mesh = Helper.CreateFeetGeometry4(width, thick, w, d);
                MeshCache<PolygonMesh>.Instance.Add(cacheKey, mesh);
            }

            var node1 = Helper.Node3D(mesh, null);
            // Corner offsets bring the foot's own width and depth in from the span. Example: width
            // 1.158 and w = 0.08 give X = ∓0.539; depth 1.158 and d = 0.05 give Z = ∓0.554.
            node1.Transform(MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3((width - w) / -2, height / -2, (depth - d) / -2)));

            // Each corner foot is turned before it is moved: 0, -90°, -180° and +90° about E2 for
            // the four corners.
            MatrixD3 matrix3d = MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -Math.PI / 2);
            matrix3d.Append(MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3((width - w) / 2, height / -2, (depth - d) / -2)));
            var node2 = Helper.Node3D(mesh, null);
            node2.Transform(matrix3d);

            matrix3d = MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -Math.PI);
            matrix3d.Append(MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3((width - w) / 2, height / -2, (depth - d) / 2)));
            var node3 = Helper.Node3D(mesh, null);
            node3.Transform(matrix3d);

            matrix3d = MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2);
            matrix3d.Append(MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3((width - w) / -2, height / -2, (depth - d) / 2)));
            var node4 = Helper.Node3D(mesh, null);
            node4.Transform(matrix3d);

            node.Children.Add(node2);
            node.Children.Add(node4);

            node.Children.Add(node3);
            node.Children.Add(node1);

            // The middle feet are placed on both X sides at the same Z, using the -180° and +90°
            // turns of the +X and -X corner feet.
            if (!double.IsNaN(middlePartOffset))
            {
                var mesh2Node = Helper.Node3D(mesh, null);
                matrix3d = MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, -Math.PI);
                matrix3d.Append(MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3((width - w) / 2, height / -2, middlePartOffset)));
                mesh2Node.Transform(matrix3d);
                node.Children.Add(mesh2Node);

                mesh2Node = Helper.Node3D(mesh, null);
                matrix3d = MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, Math.PI / 2);
                matrix3d.Append(MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3((width - w) / -2, height / -2, middlePartOffset)));
                mesh2Node.Transform(matrix3d);
                node.Children.Add(mesh2Node);
            }
        }

        /// <summary>
        /// Builds a feet rail mesh cached by width, or returns the cached mesh. An extruded profile
        /// is turned into polygons, a cylindrical hole is cut through it along X, and the result is
        /// optimised and cached.
        /// </summary>
        public static PolygonMesh CreateFeetGeometry(double width, double plateWidth, double feetHeight, double feetDepth)
        {
            // Uses a different ASCII tag from AddFeetNodes, so the two feet meshes never share a
            // cache entry even at the same width.
            GeometryValueHash hashCode = new GeometryValueHash(typeof(Model3DFactory));
            LorsaRa.Common.Collections.Helper.CopyTo(System.Text.Encoding.ASCII.GetBytes("DuoventCompactDVTop2018_Feet2"), hashCode.ValueHashCodes);
            LorsaRa.Common.Collections.Helper.CopyTo(BitConverter.GetBytes(width), hashCode.ValueHashCodes);

            GeometryValueHashCacheKey cacheKey =
                new GeometryValueHashCacheKey(hashCode, Helper.SurfaceMeshParametes.ValueHash, typeof(PolygonMesh));

            PolygonMesh cachedMesh = MeshCache<PolygonMesh>.Instance.GetCachedMesh(cacheKey);
            PolygonMesh mesh = cachedMesh?.CloneOrDefault();

            // A cache hit returns at once; the geometry steps below run only when nothing usable
            // is cached.
            if (mesh != null)
            {
                return mesh;
            }

            ExtrudedGeometryVector feetUpper = Helper.CreateFeetGeometry3(width, feetHeight, feetDepth, plateWidth);
            // The hole cylinder is 1.1 times the width long, so it reaches past both ends of the
            // rail before the subtraction.
            Cylinder planksHole = new Cylinder(0.1, width * 1.1, true);
            // A quarter turn about E3 lays the cylinder's axis along X, then the translation
            // centres it inside the profile.
            planksHole.Transform(MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E3, Math.PI / 2f));
            planksHole.Transform(MatrixD3.Translation(-width / 2f, -feetHeight / 2f, feetHeight / 2f));

            var feetUpperMesh = LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.ToPolygons(feetUpper, Helper.SurfaceMeshParametes);
            var holeMesh = LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.ToPolygons(planksHole, Helper.SurfaceMeshParametes);

            // The rail and hole meshes are intersected first and the hole is then subtracted from
            // the rail mesh. Optimisation follows with the tolerances given.
            feetUpperMesh.IntersectPolygonPolygon(holeMesh);
            feetUpperMesh.DoSubtract(planksHole.CreateIntersectable());
            feetUpperMesh.Optimize(new SurfaceMeshOptimizationParameters(true, true, new Tolerances(0.001, 1E-06, 0.0), false));

            // The finished mesh is cached and then returned.
            MeshCache<PolygonMesh>.Instance.Add(cacheKey, feetUpperMesh);

            return feetUpperMesh;
        }

        #region Constants

        /// <summary>
        /// Drain stub height, used both to size the drain cylinders and to place the drain points
        /// that far below the bottom face, so the two always agree.
        /// </summary>
        private static double _condensationDrainoutHeight = 0.07;

        /// <summary>
        /// Inset applied on each side of depth and width before the feet are placed.
        /// </summary>
        private const double sideVerticalOffset = 0.021;

        #endregion

        /// <summary>
        /// Regulator box modes returned by GetMARBoxMode: vertical, upper or lower on a Z face, or
        /// at the front beyond the -X face.
        /// </summary>
        public enum MarBoxPosition
        {
            SideVertical,
            SideUp,
            SideDown,
            Front
        }

    }
}
