/*
 * Builds the 3D model of a straight air section and its dimension labels. CreateNode makes a
 * 0.14-long open box sized from shape A and B, adds a flange at each end, and writes 3D
 * orientations onto the air input and output ports. AddDimensionsData then makes labels for those
 * ports and for the bounding box and attaches them to the scene node.
 */
using LorsaRa.Products;
using System;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.IAE
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification, true)
        {

        }

        protected override LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> CreateNode()
        {
            var data = Specification.Data as Data;
            var dim = data.ShapeDescription;
            double thickness = 0.005;
            // Places each flange of thickness 0.005 flush with the ends of the 0.14 body: (0.14 -
            // 0.005) / 2 = 0.0675.
            double flangeOffset = (0.14 - thickness) / 2;

            // The input sits at z = -0.07 and the output at z = +0.07, which are the two ends of
            // the 0.14 body; both are oriented along +Z.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, -0.07), LorsaRa.Math.LinearAlgebra.Vector3.E3, LorsaRa.Math.LinearAlgebra.Vector3.E2);
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, 0.07), LorsaRa.Math.LinearAlgebra.Vector3.E3, LorsaRa.Math.LinearAlgebra.Vector3.E2);

            // The box is 0.02 smaller than A and B, e.g. A = 0.5 gives 0.48. Half sizes go to the
            // open-box helper, so the half depth of 0.07 matches the 0.14 body.
            var height2 = (dim["A"]) - 0.02;
            var width2 = (dim["B"]) - 0.02;
            var node = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(Helper.CreateOpenBoxNode(new LorsaRa.Math.LinearAlgebra.Size3(height2 / 2, width2 / 2, 0.07), 0.02));
            // The flange rim width is D - B, and one shape instance is shared by both flange
            // nodes, each moved to its own end.
            LorsaRa.Math.LinearAlgebra.Geometry.D3.IGeometry flangeShape = Helper.CreateFlangeNode(height2, width2, dim["D"] - dim["B"], thickness);
            var node1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flangeShape);
            node1.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0d, 0d, -flangeOffset)));
            var node2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flangeShape);
            node2.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0d, 0d, flangeOffset)));

            // All three parts get the same bounding box group, so the bounding box dimensions
            // cover the body and both flanges.
            node.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);
            node1.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);
            node2.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);

            var group = new LorsaRa.Modelling.Scene.Nodes.D3.GroupNode(node, node1, node2);

            // Branch line points are set after the group is built so they refer to the final node.
            Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, group);
            return group;
        }

        public override void AddDimensionsData(LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> sceneNode)
        {
            // The base labels come first; the port and bounding box labels built below are then
            // set on the node in one call at the end.
            base.AddDimensionsData(sceneNode);

            var data = Specification.Data as Data;
            var dimensionsData = new System.Collections.Generic.List<LorsaRa.Modelling.Dimensions.IDimensionData<LorsaRa.Math.LinearAlgebra.Vector3>>();

            // Port labels are built from the same two air ports that CreateNode oriented.
            PortDimensionData[] portData = Helper.CreatePortDimensionData(data.Air);

            Helper.AddPortsDimensionsData(dimensionsData, portData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData, true, true, true);

            LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData(sceneNode, dimensionsData);
        }
    }
}
