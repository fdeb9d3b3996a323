/*
 * Builds the silencer's 3D scene from three cylinders: a body D across and A long, and two end
 * stubs C across and B long. The two stubs share one geometry and are shifted to either end along
 * z. It stores the port orientations for the 3D appearance and marks the body as the bounding-box
 * source. AddDimensionsData later turns that box plus the port data into dimension data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;

namespace AlvoNor.Products.G7.G1.MAA {
    public class Model3DFactory : LorsaRa.Products.Model3DFactory {
        public Model3DFactory(Specification specification) : base(specification, true) {
        }

        protected override ISceneNode<Vector3> CreateNode() {
            var data = this.Specification.Data as Data;
            var shape = data.ShapeDescription;

            // This is half the full length: with A = 0.600 and B = 0.040, the ports sit at z =
            // -0.340 and z = 0.340.
            double dd = (shape.A + 2.0 * shape.B) / 2.0;

            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -dd), Vector3.E3);
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, dd), Vector3.E3);

            var geometry1 = new Cylinder(data: new Size2(shape.D, shape.D), height: shape.A, capped: true);
            // Both geometries get the quarter turn about E1 before any node translation, so the
            // later shifts along z act on the rotated shapes.
            geometry1.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));

            var geometry2 = new Cylinder(new Size2(shape.C, shape.C), height: shape.B, capped: true);
            geometry2.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));

            var node_1 = new GeometryNode<Cylinder>(geometry1);
            var node_2 = new GeometryNode<Cylinder>(geometry2);
            // Stub centres sit at ±(A + B)/2, which is ±0.320 with the defaults, B/2 short of the
            // port positions.
            node_2.Transform(MatrixD3.Translation(new Vector3(0, 0, (shape.A + shape.B) / 2)));
            // node_3 reuses the same geometry object as node_2; only its node transform differs.
            var node_3 = new GeometryNode<Cylinder>(geometry2);
            node_3.Transform(MatrixD3.Translation(new Vector3(0, 0, -(shape.A + shape.B) / 2)));

            var node = new GroupNode();
            node.Children.Add(node_1);
            node.Children.Add(node_2);
            node.Children.Add(node_3);

            // Only the body is tagged, so the bounding box gathered in AddDimensionsData leaves
            // out the stubs.
            Helper.SetBoundingBoxDimesionsGroup(node_1, Helper.BoundingBoxGroup);
            Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, node);

            return node;
        }

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode) {
            base.AddDimensionsData(sceneNode);
            var data = this.Specification.Data as Data;
            var dimensionsData = new List<IDimensionData<Vector3>>();

            var portsDimensionData = Helper.CreatePortDimensionData(data.Air);

            Helper.AddPortsDimensionsData(
                dimensionsData,
                portsDimensionData,
                Helper.ValueDelegate,
                Helper.EllipseValueDelegate,
                Helper.ValueDelegate,
                null
            );

            var treeArray = sceneNode.ThisAndAllChildren().ToArray();
            BoundingBox boundingBox = null;
            // The foreach casts each tagged node to SceneNode<Vector3>, which throws for any other
            // node type.
            foreach (SceneNode<Vector3> node in treeArray
                .Where(n => string.Equals(Helper.BoundingBoxGroup, Helper.BoundingBoxDimesionsGroup(n)))) {
                var nodeBoundingBox = node.BoundingBox;
                if (nodeBoundingBox != null) {
                    // Boxes of transformed nodes are mapped through the inverse transformation
                    // before merging.
                    if (node.Transformation != null)
                        nodeBoundingBox = nodeBoundingBox.TransformClone(node.InverseTransformation);
                    if (boundingBox == null)
                        boundingBox = nodeBoundingBox.Clone() as BoundingBox;
                    else
                        boundingBox.Include(nodeBoundingBox);
                }
            }

            // If no tagged node has a bounding box, boundingBox is still null when passed on here.
            Helper.AddCylinderDimensionData(dimensionsData, boundingBox, Helper.BoundingBoxGroup);

            sceneNode.SetDimensionData(dimensionsData);
        }
    }
}
