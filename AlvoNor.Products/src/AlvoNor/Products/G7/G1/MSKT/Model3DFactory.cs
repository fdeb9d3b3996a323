/*
 * Builds the 3D scene node for the damper from its Data: a box-shaped regulation part, a
 * full-depth cylinder sized by the shape's D1, a small shaft cylinder on top and a
 * manipulation-space cuboid, all grouped together. While building, it writes orientations for the
 * input, output and shaft ports into their additional port properties. Every part is placed
 * vertically from shaftYOffset, the height at which a chord of half-length grilleWidth meets a
 * circle of diameter D1. When no actuator is attached, an extra strip mesh is added above the
 * shaft. AddDimensionsData then derives port and bounding-box dimensions from the finished node.
 */
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.MSKT
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        /// <summary>
        /// Passes reverseShapeTriangleVertices: true to the base and keeps no state of its own.
        /// </summary>
        public Model3DFactory(Specification specification) : base(specification, reverseShapeTriangleVertices: true)
        {
        }


        protected override ISceneNode<Vector3> CreateNode()
        {
            // Specification.Data must be this namespace's Data, because the air ports and
            // ShaftPortData are all written through it.
            var productData = Specification.Data as Data;
            var shape = productData.ShapeDescription;
            // Half the depth places the input port at z = -Depth/2 and the output port at
            // +Depth/2, both oriented along +Z (E3).
            var depth = productData.Depth / 2;

            productData.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                new PortOrientation<Vector3>(new Vector3(0, 0, -depth), Vector3.E3);
            productData.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                new PortOrientation<Vector3>(new Vector3(0, 0, depth), Vector3.E3);
            // Half of 55% of D1. For example, D1 = 0.2 gives 0.055, and because CreateMesh treats
            // this as a half-width, the part is 0.11 wide.
            var grilleWidth = shape.D1 * 0.55 / 2;
            var grilleHeight = 0.0225;
            var grilleDepth = 0.05;

            var shaftRadius = shape.D1 / 2;
            // By Pythagoras, D1 = 0.2 gives radius 0.1 and sqrt(0.01 - 0.003025) ≈ 0.0835. Because
            // grilleWidth is always 0.275 of the radius, the root's argument stays positive for
            // any positive D1, and the result is about 0.961 of the radius.
            var shaftYOffset = System.Math.Sqrt(shaftRadius * shaftRadius - grilleWidth * grilleWidth);

            var regulationPartMesh = CreateMesh(grilleWidth, grilleHeight, grilleDepth);
            var handleWidth = grilleWidth / 5;
            var handleLength = grilleHeight * 2;
            var regulationShaft = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Cylinder(new Size2(handleWidth, handleWidth), handleLength, true));
            // Centres the shaft at shaftYOffset + 2·grilleHeight, the top face of the regulation
            // part; the shaft is 2·grilleHeight = 0.045 long.
            regulationShaft.Transform(MatrixD3.Translation(0, shaftYOffset + grilleHeight * 2, 0));
            var regulationPart = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(regulationPartMesh);
            // The part's half-height is grilleHeight, so centring it here makes it span from
            // shaftYOffset up to shaftYOffset + 2·grilleHeight; its depth is 2·0.05 = 0.1.
            regulationPart.Transform(MatrixD3.Translation(0, shaftYOffset + grilleHeight, 0));

            var regulationShaftCircle = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Cylinder(new Size2(shape.D1, shape.D1), productData.Depth),
                null);
            // Quarter turn about the X axis; this cylinder has a null material and is as long as
            // the full product depth.
            regulationShaftCircle.Transform(MatrixD3.Rotation(Vector3.E1, System.Math.PI / 2));

            // Only these three parts join the bounding-box group; the manipulation space is left
            // out, so it adds nothing to the bounding-box dimensions.
            Helper.SetBoundingBoxDimesionsGroup(regulationPart, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(regulationShaftCircle, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(regulationShaft, Helper.BoundingBoxGroup);

            // A cuboid as wide as the part, 0.045 high and 0.1 deep, centred at shaftYOffset +
            // 3·grilleHeight so it sits directly on the part's top face, and placed on its own
            // layer.
            var manipulationSpace = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Cuboid(grilleWidth * 2, grilleHeight * 2, 0.1),
                Helper.CreateManipulationSpaceMaterial());
            manipulationSpace.Transform(MatrixD3.Translation(
                new Vector3(0, shaftYOffset + grilleHeight * 3, 0)));
            manipulationSpace.Layer = Helper.CreateManipulationSpaceLayer();

            var damperNode = new GroupNode(regulationPart, regulationShaftCircle, regulationShaft, manipulationSpace);

            var actuator = (Specification as Specification).Actuator;
            // With no actuator attached, a stepped strip is added. It is 0.01 wider at its
            // half-width than the part and is raised 0.001 above the shaft's centre height.
            if (actuator == null)
            {
                var cutout = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(
                    CreateProfileStripMesh(
                        grilleWidth + 0.01,
                        grilleHeight,
                        grilleDepth / 4,
                        handleWidth),
                    material: null);
                cutout.Transform(MatrixD3.Translation(0,
                    shaftYOffset + grilleHeight * 2 + 0.001,
                    0));
                damperNode.Children.Add(cutout);
            }

            // Puts the shaft port at the part's top face, pointing +Y (E2), at the same height as
            // the shaft cylinder's centre.
            productData.ShaftPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                new PortOrientation<Vector3>(new Vector3(0, shaftYOffset + grilleHeight * 2, 0), Vector3.E2);

            // Runs after every child, including the optional cutout, has been added to the group.
            Helper.SetBranchLinePoints(productData.Air.InputPortData, productData.Air.OutputPortData, damperNode);
            return damperNode;
        }

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            // Adds the base dimension data first; the list built below is then set on the node.
            base.AddDimensionsData(sceneNode);

            var productData = Specification.Data as Data;
            var dimensionDatas = new List<IDimensionData<Vector3>>();

            var portDimensionDatas = Helper.CreatePortDimensionData(productData.Air);

            // Port dimensions go through the ellipse delegate in the middle slot; the bounding-box
            // dimensions come from the group set up in CreateNode.
            Helper.AddPortsDimensionsData(dimensionDatas, portDimensionDatas,
                Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionDatas);

            sceneNode.SetDimensionData(dimensionDatas);
        }

        /// <summary>
        /// Builds a stepped, open strip. At y = 0 it runs from x = -(smallCylinderDiameter + 0.01)
        /// to halfWidth, then rises to y = halfHeight at 1.5·halfWidth and continues to
        /// 2.5·halfWidth, extruded between ±halfDepth. From CreateNode with D1 = 0.2, x goes
        /// -0.021, 0.065, 0.0975, 0.1625, with heights 0 and 0.0225 and depth ±0.0125.
        /// </summary>
        internal static PolygonMesh CreateProfileStripMesh(double halfWidth, double halfHeight, double halfDepth, double smallCylinderDiameter)
        {
            var positions = new NotifyChangeList<Vector3>(8, false);

            var data = new NotifyChangeList<IndexPolygon>(3, false);

            positions.Add(new Vector3(-smallCylinderDiameter - 0.01, 0, +halfDepth));
            positions.Add(new Vector3(halfWidth, 0, +halfDepth));
            positions.Add(new Vector3(halfWidth * 1.5, halfHeight, +halfDepth));
            positions.Add(new Vector3(halfWidth * 2.5, halfHeight, +halfDepth));
            positions.Add(new Vector3(halfWidth * 2.5, halfHeight, -halfDepth));
            positions.Add(new Vector3(halfWidth * 1.5, halfHeight, -halfDepth));
            positions.Add(new Vector3(halfWidth, 0, -halfDepth));
            positions.Add(new Vector3(-smallCylinderDiameter - 0.01, 0, -halfDepth));

            // Each quad joins a front edge (indices 0 to 3) with the matching back edge (indices 7
            // to 4).
            data.Add(new IndexPolygon(0, 1, 6, 7));
            data.Add(new IndexPolygon(1, 2, 5, 6));
            data.Add(new IndexPolygon(2, 3, 4, 5));

            return new PolygonMesh(positions, data);
        }
        /// <summary>
        /// Makes the eight corners of a box centred on the origin from the given half sizes, but
        /// emits only three faces: x = -halfWidth, the top y = +halfHeight, and x = +halfWidth.
        /// </summary>
        internal static PolygonMesh CreateMesh(double halfWidth, double halfHeight, double halfDepth)
        {
            var positions = new NotifyChangeList<Vector3>(8, false);

            var data = new NotifyChangeList<IndexPolygon>(3, false);

            // Indices 0 to 3 are the front face at z = +halfDepth; indices 4 to 7 repeat the same
            // corners on the back face.
            positions.Add(new Vector3(-halfWidth, -halfHeight, +halfDepth));
            positions.Add(new Vector3(-halfWidth, halfHeight, +halfDepth));
            positions.Add(new Vector3(+halfWidth, halfHeight, +halfDepth));
            positions.Add(new Vector3(+halfWidth, -halfHeight, +halfDepth));

            positions.Add(new Vector3(-halfWidth, -halfHeight, -halfDepth));
            positions.Add(new Vector3(-halfWidth, halfHeight, -halfDepth));
            positions.Add(new Vector3(+halfWidth, halfHeight, -halfDepth));
            positions.Add(new Vector3(+halfWidth, -halfHeight, -halfDepth));

            data.Add(new IndexPolygon(4, 0, 1, 5));
            data.Add(new IndexPolygon(5, 1, 2, 6));
            data.Add(new IndexPolygon(3, 7, 6, 2));

            return new PolygonMesh(positions, data);
        }
    }
}
