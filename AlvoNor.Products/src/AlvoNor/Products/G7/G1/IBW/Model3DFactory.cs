/*
 * Builds the water heater's 3D scene from the shape held in the specification's data. The scene
 * combines an open box of B by H, a 0.105-wide cuboid to one side, and two copies of one flange at
 * the ends of a 0.190 section along Z. Before creating geometry, it stores orientations facing
 * along E3 on the air input and output ports at those two ends. AddDimensionsData first refreshes
 * port regions through Data.UpdatePortRegions, then gathers port and bounding-box dimension data
 * and stores it on the node.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using Rectangle = LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle;
using Cuboid = LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid;
using IGeometry = LorsaRa.Math.LinearAlgebra.Geometry.D3.IGeometry;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Materials;

namespace AlvoNor.Products.G7.G1.IBW
{
    /// <summary>
    /// Továrna pro vytvoření 3D modelu výrobku.
    /// </summary>
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        /// <summary>
        /// Inicializuje novou instanci třídy <see cref="Model3DFactory"/>
        /// </summary>
        public Model3DFactory(Specification specification) : base(specification, true) { }

        /// <summary>
        /// Vytvoří 3D model.
        /// </summary>
        protected override ISceneNode<Vector3> CreateNode()
        {
            // The result of the cast is used without a null check, so the specification must hold
            // this Data with a Shape and air port data set.
            Data data = Specification.Data as Data;
            var shapeDescription = data.ShapeDescription;
            var length = 0.190;
            var wall = 0.005;

            // The input port sits at z = -0.095 and the output port at z = +0.095, which are the
            // two ends of the 0.190 section.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(
                new Vector3(0, 0, -length / 2),
                Vector3.E3,
                Vector3.E2, true);

            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(
                new Vector3(0, 0, length / 2),
                Vector3.E3,
                Vector3.E2, true);

            // The box depth leaves room for both flange walls: 0.190 - 2 × 0.005 = 0.180. The
            // whole size is halved before being passed on.
            GeometryNode<PolygonMesh> openBox = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<PolygonMesh>(Helper.CreateOpenBoxNode(new Size3(shapeDescription.B, shapeDescription.H, length - (wall * 2)) / 2, 0.02, true), null);

            GeometryNode<Cuboid> firstRectangle = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<Cuboid>(new Cuboid(new Size3(0.105, shapeDescription.H + 0.038, length - (wall * 2))), null);
            // The cuboid height H + 0.038 matches Data.Height. Its x offset is -(B + 0.105) / 2,
            // which is -0.2525 with the default B = 0.40.
            firstRectangle.Transform(MatrixD3.Translation(new Vector3(-(shapeDescription.B + 0.105 ) / 2, 0, 0)));

            var flange = Helper.CreateFlangeNode(shapeDescription.B, shapeDescription.H, 0.02, wall);

            GeometryNode<IGeometry> firstFlangeNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<IGeometry>(flange, null);
            // The same flange object feeds both nodes and is placed at z = ±(0.190 - 0.005) / 2 =
            // ±0.0925.
            firstFlangeNode.Transform(MatrixD3.Translation(new Vector3(0, 0, (length - wall) / 2)));

            GeometryNode<IGeometry> secondFlangeNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<IGeometry>(flange, null);
            secondFlangeNode.Transform(MatrixD3.Translation(new Vector3(0, 0, (-length + wall) / 2)));

            GroupNode group = new GroupNode();

            group.Children.Add(openBox);
            group.Children.Add(firstRectangle);
            group.Children.Add(firstFlangeNode);
            group.Children.Add(secondFlangeNode);

            // Bounding-box dimensions are set only after all four children are in the group, so
            // they cover the whole assembly.
            Helper.SetBoundingBoxDimesionsGroup(group, Helper.BoundingBoxGroup);
            Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, group);

            return group;
        }

        /// <summary>
        /// Přidá dimension data do sceneNode.
        /// </summary>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);
            Data data = Specification.Data as Data;
            // Port regions are refreshed before CreatePortDimensionData reads them. Only the air
            // ports are passed on, so no dimension data is produced for the water ports.
            data.UpdatePortRegions(Specification as Specification);

            var dimensionData = new List<IDimensionData<Vector3>>();
            var ports = Helper.CreatePortDimensionData(data.Air);

            Helper.AddPortsDimensionsData(dimensionData, ports, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionData, true, true, true);

            sceneNode.SetDimensionData(dimensionData);
        }
    }
}
