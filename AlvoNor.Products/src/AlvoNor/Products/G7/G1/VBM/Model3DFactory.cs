/*
 * Builds the 3D scene for the connector. It first gives both ports the same orientation, at the
 * origin along E3. The body is a ring made by subtracting a cylinder of diameter D from one of
 * Width, turned a quarter-turn about E1. A flat plate and two small cylinders sit off to one side,
 * and all four parts go into one group node. AddDimensionsData adds nothing.
 */
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.FlangeConnector;
using System;
using static LorsaRa.Modelling.Scene.Nodes.Helper;

namespace AlvoNor.Products.G7.G1.VBM
{
    public class Model3DFactory: LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification, true)
        {
        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            // Expects the specification's data to be this namespace's Data; the as cast gives null
            // otherwise.
            var data = Specification.Data as Data;
            var shape = data.ShapeDescription;

            data.ConnectionData.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, 0), Vector3.E3);
            data.ConnectionData.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, 0), Vector3.E3);

            var cyl1 = new Cylinder(data.Width, data.Depth, true);
            // The cutter is twice Depth so the subtraction passes fully through the ring; for
            // example, Depth 0.06 gives a cutter of 0.12.
            var cyl2 = new Cylinder(shape.D, data.Depth * 2.0, true);

            var csgF = new CSGeometry(cyl1, cyl2, CSGOperation.Difference);
            csgF.Transform(MatrixD3.Rotation(Vector3.E1, System.Math.PI / 2.0));

            var brochGeometry = new Cuboid(data.Depth / 2.0, data.Depth, 0.005);
            // Offset along X is (Width + Depth/2)/2; with defaults, (0.12 + 0.03)/2 = 0.075.
            brochGeometry.Transform(MatrixD3.Translation(new Vector3((data.Width + data.Depth / 2.0) / 2, 0, 0)));
            brochGeometry.Transform(MatrixD3.Rotation(Vector3.E1, System.Math.PI / 2.0)); 

            var brochGeometryNode = Node3D(brochGeometry);

            // One cylinder geometry is wrapped by both support nodes; with Depth 0.06 it uses
            // 0.012 and 0.06.
            var cyl3 = new Cylinder(data.Depth / 5, data.Depth, true);
            var support1 = Node3D(cyl3);
            // The supports sit at z = -Depth/4 and +Depth/4, which is ±0.015 by default.
            support1.Transform(MatrixD3.Translation(new Vector3((data.Width + data.Depth / 2.0) / 2, 0, -data.Depth / 4.0)));

            var support2 = Node3D(cyl3);
            support2.Transform(MatrixD3.Translation(new Vector3((data.Width + data.Depth / 2.0) / 2, 0, data.Depth / 4.0)));


            var csg = Node3D(csgF);
            // Only the ring node is put in the bounding-box group.
            Helper.SetBoundingBoxDimesionsGroup(csg, Helper.BoundingBoxGroup);
            var tp = new GroupNode();
            tp.Children.Add(csg);
            tp.Children.Add(brochGeometryNode);
            tp.Children.Add(support1);
            tp.Children.Add(support2);

            return tp;
        }

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
        }
    }
}
