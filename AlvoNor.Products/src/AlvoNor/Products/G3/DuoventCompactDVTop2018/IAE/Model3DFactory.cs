/*
 * Builds the 3D scene node for the anti-vibration coupling and attaches its dimension data.
 * CreateNode reads sizes A, B and D from the specification's shape description. It sets the
 * orientation of the air inlet and outlet ports, then groups an open box body with two flange
 * copies placed on either side of it along Z. AddDimensionsData runs the base step first, then
 * adds port and bounding-box dimensions built from the same air data.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using static LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.IAE
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        /// <summary>
        /// The factory registers itself as the specification's default appearance.
        /// </summary>
        public Model3DFactory(Specification specification) : base(specification, addAsDefault: true) { }

        protected override ISceneNode<Vector3> CreateNode()
        {
            // Requires Specification.Data to be this folder's Data type; otherwise data is null
            // and the next line throws.
            var data = Specification.Data as Data;
            var shapeDescription = data.ShapeDescription;

            double duct_thinkness = 0.005;
            double der = 0.14;
            // With der 0.14 and thickness 0.005, _Z is (0.14 - 0.005) / 2 = 0.0675, the Z offset
            // of each flange.
            double _Z = (der - duct_thinkness) / 2;

           
            // Both sizes are reduced by 0.02; for example, an A of 0.50 gives a width of 0.48.
            double width = shapeDescription["A"] - 0.02;
            double heigth = shapeDescription["B"] - 0.02;

            //add air ports orientation
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -0.07), Vector3.E3);
            // The inlet sits at z = -0.07 and the outlet at z = +0.07, both oriented along E3,
            // which matches the body's Z half-size of 0.07.
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, 0.07), Vector3.E3);

            //create body
            var body = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<PolygonMesh>(Helper.CreateOpenBoxNode(new Size3(width / 2, heigth / 2, 0.07), 0.02), null);
            // The flange uses D minus B as its third size, and one flange object is shared by both
            // nodes below.
            var flanga = Helper.CreateFlangeNode(width, heigth, shapeDescription["D"] - shapeDescription["B"], duct_thinkness);


            var node1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flanga, null);
            // Moves the first flange copy to z = -_Z and the second to z = +_Z, so the two sit
            // symmetrically about the body.
            node1.Transform(MatrixD3.Translation(new Vector3(0, 0, -_Z)));

            var node2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flanga, null);
            node2.Transform(MatrixD3.Translation(new Vector3(0,0,_Z)));

            // Putting all three nodes in the same bounding-box group lets them be measured as one
            // box later in AddDimensionsData.
            Helper.SetBoundingBoxDimesionsGroup(body, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(node1, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(node2, Helper.BoundingBoxGroup);
            GroupNode node = new GroupNode(body, node1, node2);
            // Branch line points are set between the air input and output ports on the finished
            // group.
            Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, node);

            return node;
        }

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            // The base dimension data is added first; the list built below is then handed to
            // SetDimensionData.
            base.AddDimensionsData(sceneNode);

            var data = Specification.Data as Data;
            var dimensionList = new List<IDimensionData<Vector3>>();
            var portDimensionDatas = Helper.CreatePortDimensionData(data.Air);
            // Helper.ValueDelegate is passed in the first and third positions and
            // EllipseValueDelegate in the second.
            Helper.AddPortsDimensionsData(dimensionList, portDimensionDatas, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionList, true, true, true);
            sceneNode.SetDimensionData(dimensionList);
        }
    }
}
