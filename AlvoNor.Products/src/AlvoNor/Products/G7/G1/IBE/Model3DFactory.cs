/*
 * Builds the electric heater's 3D scene: an open box, two end flanges whose height comes from the
 * difference between V and H, and two cuboids named leftBait and rightBait. Both cuboids sit
 * beside the box on the negative x side. Port orientations use E3 as direction and E2 as a second
 * vector, and the flanges sit at plus and minus Depth/2. AddDimensionsData adds port and
 * bounding-box dimensions in the same order as the silencer factory.
 */
using System.Collections.Generic;

using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Data;
using LorsaRa.Products.HVAC.Components.Silencer;
using PolygonMesh = LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh;

namespace AlvoNor.Products.G7.G1.IBE
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {

        public Model3DFactory(Specification specification) : base(specification) { }

        protected override ISceneNode<Vector3> CreateNode()
        {
            Data data = Specification.Data as Data;
            Data.Shape shapeDescription = data.ShapeDescription;
            double depth = data.Depth,
                flangeTh = 0.005;

            //Set TCD branch ports
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(0, 0, -depth / 2), Vector3.E3, Vector3.E2);
            // Both ports lie on the z axis at plus and minus Depth/2, each with E3 and E2 as
            // orientation vectors.
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(0, 0, depth / 2), Vector3.E3, Vector3.E2);

                
            // Flange height is half the difference of V and H. With V = 0.5 and H = 0.3 it is 0.1.
            var flangeH = (shapeDescription.V - shapeDescription.H)/2;

            // The box length is fixed at 0.37 minus two flange thicknesses, 0.36, and halved
            // together with B and H. It does not follow Depth.
            PolygonMesh polygonMesh = Helper.CreateOpenBoxNode(new Size3(shapeDescription.B, shapeDescription.H, 0.37-flangeTh*2) / 2, 0.02);
            IGeometry flange = Helper.CreateFlangeNode(shapeDescription.B, shapeDescription.H, flangeH, flangeTh);

            //Flanges
            GeometryNode<IGeometry> flange1 = Helper.Node3D(flange);
            flange1.Transform(MatrixD3.Translation(0, 0, -depth / 2));

            GeometryNode<IGeometry> flange2 = Helper.Node3D(flange);
            flange2.Transform(MatrixD3.Translation(0, 0, depth / 2));

            // Both cuboids are moved only along x. With B = 0.4, leftBait's offset is (-0.1 -
            // 0.005 - 0.4)/2 = -0.2525 and rightBait's is -0.1 - 0.0025 - 0.2 = -0.3025.
            var baitWidth = 0.1;
            GeometryNode<Cuboid> leftBait = Helper.Node3D(new Cuboid(baitWidth-flangeTh, shapeDescription.H, 0.3));
            leftBait.Transform(MatrixD3.Translation((-baitWidth - flangeTh - shapeDescription.B) / 2, 0, 0));
            GeometryNode<Cuboid> rightBait = Helper.Node3D(new Cuboid(flangeTh, shapeDescription.V, 0.3+flangeH));
            rightBait.Transform(MatrixD3.Translation((-baitWidth - flangeTh/2- shapeDescription.B / 2), 0, 0));


            //Join
            GroupNode node = new GroupNode();
            node.Children.Add(Helper.Node3D(polygonMesh));

            node.Children.Add(flange1);
            node.Children.Add(flange2);
            node.Children.Add(leftBait);
            node.Children.Add(rightBait);

            // Each child, rather than the group node, is tagged with the bounding-box group.
            foreach (var child in node.Children)
            {
                child.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);
            }

            //Set branch line points
            Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, node);

            return node;
        }

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);
            Data cd = Specification.Data as Data;

            var dimensions = new List<IDimensionData<Vector3>>();
            var ports = Helper.CreatePortDimensionData(cd.Air);

            // Port dimensions come first, then bounding-box dimensions on all three axes. The list
            // is attached to the scene node last.
            Helper.AddPortsDimensionsData(dimensions, ports, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensions, true, true, true);
            sceneNode.SetDimensionData(dimensions);
        }
    }
}
