/*
 * Builds the 3D scene for an MFL filter from its shape dimensions and records the matching
 * dimension data. CreateNode places the air ports on the Z axis at ±D/2. It stacks a body cuboid
 * and a thin plate, adds a cylindrical spigot at each Z end and puts a manipulation-space proxy
 * above. Only the visible parts join the bounding-box group. AddDimensionsData then collects
 * air-port dimensions and bounding-box dimensions into one list and sets it on the node.
 */
using System.Collections.Generic;

using LorsaRa.Common.Collections;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.MFL
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification)
            : base(specification, true) { }

        protected override ISceneNode<Vector3> CreateNode()
        {
            Data data = (Specification.Data as Data);

            Data.Shape shape = data.ShapeDescription;

            // The thickness r is the plate height and is also taken off the body height.
            double r = 0.005;

            // The input port sits at z = -D/2 and the output at +D/2, both along E3, so the ports
            // span the full length D.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                new PortOrientation<Vector3>(new Vector3(0, 0, -shape.D / 2), Vector3.E3);
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                new PortOrientation<Vector3>(new Vector3(0, 0, shape.D / 2), Vector3.E3);

            // The body is C - r high and shifted down by r/2, while the plate of height r sits at
            // (C - r)/2. If both are centred on their origin they meet at C/2 - r and together
            // span -C/2 to C/2.
            Cuboid g1 = new Cuboid(shape.B, shape.C - r,  shape.E);
            GeometryNode<Cuboid> n1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(g1);
            n1.Transform(MatrixD3.Translation(new Vector3(0, -r / 2, 0)));

            // The plate overhangs the body by r in width and depth.
            Cuboid g2 = new Cuboid(shape.B + r, r, shape.E + r);
            GeometryNode<Cuboid> n2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(g2);
            n2.Transform(MatrixD3.Translation(new Vector3(0, (shape.C - r) / 2, 0)));

            // The term de is the length of each spigot, the gap between depth E and length D. For
            // example, D = 0.6 and E = 0.5 give de = 0.05 and centres at ±0.275, so each spigot
            // runs from ±0.25 to ±0.30, ending at the ports.
            double de = (shape.D - shape.E) / 2;
            Cylinder c = new Cylinder(new Size2(shape.A, shape.A), de, true);
            // The rotation about E1 turns the cylinder to lie along Z with an A by A section.
            c.Transform(MatrixD3.Rotation(Vector3.E1, System.Math.PI / 2));

            GeometryNode<Cylinder> n3 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(c);
            n3.Transform(MatrixD3.Translation(new Vector3(0, 0, (shape.E + de) / 2)));
            // Both spigot nodes share the cylinder c, and only their node translations differ.
            GeometryNode<Cylinder> n4 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(c);
            n4.Transform(MatrixD3.Translation(new Vector3(0, 0, (-shape.E - de) / 2)));

            // Manipulation space proxy
            GeometryNode<Cuboid> n5 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(g1, Helper.CreateManipulationSpaceMaterial());
            // The proxy reuses the body geometry and is lifted by (C - r) + r = C, the full stack
            // height.
            n5.Transform(MatrixD3.Translation(new Vector3(0, g1.HalfSize.Height * 2 + g2.HalfSize.Height * 2, 0)));
            n5.Layer = Helper.CreateManipulationSpaceLayer();

            // The proxy n5 is left out of the bounding-box group, so it does not enlarge the
            // generated bounding-box dimensions.
            Helper.SetBoundingBoxDimesionsGroup(n1, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(n2, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(n3, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(n4, Helper.BoundingBoxGroup);


            GroupNode result = new GroupNode(n1, n2, n3, n4, n5);
            Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, result);

            return result;
        }

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);

            Data data = (Specification.Data as Data);
            List<IDimensionData<Vector3>> dimensionDatas = new List<IDimensionData<Vector3>>();

            // Only the air ports get port dimensions.
            PortDimensionData[] portDimensionDatas = Helper.CreatePortDimensionData(data.Air);
            Helper.AddPortsDimensionsData(dimensionDatas, portDimensionDatas,
                Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);

            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionDatas, true, true, true);

            sceneNode.SetDimensionData(dimensionDatas);
        }
    }
}
