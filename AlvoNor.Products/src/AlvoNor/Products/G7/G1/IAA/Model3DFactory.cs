/*
 * Builds the silencer's 3D scene from its A, B and E dimensions: an open box of length A with a
 * flange at each end. It also sets port orientations at both end faces and branch line points
 * along the z axis. AddDimensionsData then adds port and bounding-box dimensions to the scene
 * node.
 */
using System.Collections.Generic;

using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Common.Collections;
using PolygonMesh = LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh;

namespace AlvoNor.Products.G7.G1.IAA
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification) { }

        protected override ISceneNode<Vector3> CreateNode()
        {
            Data data = (Specification.Data as Data);
            Data.Shape shapeDescription = data.ShapeDescription;
            // Flange thickness, used to pull each flange inward by half its thickness from the end
            // face.
            double flangeTh = 0.005;

            //Set TCD branch ports
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(0, 0, -shapeDescription.A / 2), Vector3.E3);
            // Mirrors the input port at the opposite end face, with both facing along E3. With A =
            // 1 the ports sit at z = -0.5 and z = 0.5.
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(0, 0, shapeDescription.A / 2), Vector3.E3);

            // The box half-extents are B/2, E/2 and A/2. The same flange geometry object is then
            // reused by both flange nodes.
            GeometryNode<PolygonMesh> box = Helper.Node3D(Helper.CreateOpenBoxNode(new Size3(shapeDescription.B / 2, shapeDescription.E / 2, shapeDescription.A / 2), 0.02));
            IGeometry flange = Helper.CreateFlangeNode(shapeDescription.B, shapeDescription.E, 0.02, flangeTh);

            //Flanges
            GeometryNode<IGeometry> flange1 = Helper.Node3D(flange);
            // The flange centre is at (A - 0.005)/2. With A = 1 that is 0.4975, half a flange
            // thickness inside the end face.
            flange1.Transform(MatrixD3.Translation(new Vector3(0, 0, (shapeDescription.A - flangeTh) / 2)));

            GeometryNode<IGeometry> flange2 = Helper.Node3D(flange);
            flange2.Transform(MatrixD3.Translation(new Vector3(0, 0, -(shapeDescription.A - flangeTh) / 2)));

            //Join
            GroupNode node = new GroupNode();
            node.Children.Add(box);

            node.Children.Add(flange1);
            node.Children.Add(flange2);

            // Only the group node, not its children, is tagged with the bounding-box group here.
            node.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);

            //Set branch line points
            Helper.SetBranchLinePoints(node, new Vector3[] { new Vector3(0, 0, -shapeDescription.A / 2), new Vector3(0, 0, shapeDescription.A / 2) });

            return node;
        }

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);
            Data data = (Specification.Data as Data);

            List<IDimensionData<Vector3>> list = new List<IDimensionData<Vector3>>();
            var ports = Helper.CreatePortDimensionData(data.Air);

            // Port dimensions are collected first, then bounding-box dimensions on all three axes.
            // The whole list is attached to the scene node last.
            Helper.AddPortsDimensionsData(list, ports, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, list, true, true, true);
            sceneNode.SetDimensionData(list);
        }
    }
}
