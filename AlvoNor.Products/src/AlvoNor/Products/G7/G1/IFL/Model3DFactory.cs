/*
 * Builds the IFL filter's 3D scene: an open box between two thin flanges, a manipulation-space
 * block above it, and the positions of the air ports on the end faces. CreateNode reads the shape
 * from the specification's data without null checks, so it needs IFL data with both air ports
 * present. AddDimensionsData then adds port and bounding-box dimensions to the node that
 * CreateNode built.
 */
using System.Collections.Generic;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using IFLData = AlvoNor.Products.G7.G1.IFL.Data;

namespace AlvoNor.Products.G7.G1.IFL;
public class Model3DFactory(Specification specification)
    : LorsaRa.Products.Model3DFactory(specification, true)
{
    #region creation

    protected override ISceneNode<Vector3> CreateNode()
    {
        IFLData data = Specification.Data as IFLData;
        var shape = data.ShapeDescription;
        double flangeHeight = .005;

        // Distance from the centre to each flange, C/2 minus half the 0.005 flange height; the
        // default C = 0.503 gives 0.249.
        var flangeFillHeight = (shape.C - flangeHeight) / 2;

        // The inlet sits on the face at z = -C/2 and the outlet at +C/2, and both use E3 and E2 as
        // their orientation vectors.
        data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -shape.C / 2), Vector3.E3, Vector3.E2, true);

        data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, shape.C / 2), Vector3.E3, Vector3.E2, true);

        // Computed as A/2 - 0.02, B/2 - 0.02 and C/2 - 0.005; the defaults give 0.20, 0.10 and
        // 0.2465.
        var boxSize = new Size3(shape.A / 2 - .02, shape.B / 2 - .02, shape.C / 2 - flangeHeight);

        // meshes
        GeometryNode<PolygonMesh> boxNode = new(Helper.CreateOpenBoxNode(boxSize, 0.02), null);

        // One flange geometry is shared by both nodes, and each node is moved to its own end.
        IGeometry flangeNode = Helper.CreateFlangeNode(shape.A - 0.04, shape.B - 0.04, 0.02, flangeHeight);

        GeometryNode<IGeometry> flangeFill1 = new(flangeNode, null);
        flangeFill1.Transform(MatrixD3.Translation(new(0, 0, -flangeFillHeight)));

        GeometryNode<IGeometry> flangeFill2 = new(flangeNode, null);
        flangeFill2.Transform(MatrixD3.Translation(new(0, 0, flangeFillHeight)));

        // An A by D by C block raised by B/2 + D/2, which is 0.32 for the defaults, so that it
        // lies above the box.
        GeometryNode<Cuboid> manipulationSpaceNode = new(new Cuboid(shape.A, shape.D, shape.C), Helper.CreateManipulationSpaceMaterial());
        manipulationSpaceNode.Transform(MatrixD3.Translation(0, shape.B / 2 + shape.D / 2, 0));
        manipulationSpaceNode.Layer = Helper.CreateManipulationSpaceLayer();

        // The manipulation space is left out of this group.
        Helper.SetBoundingBoxDimesionsGroup(boxNode, Helper.BoundingBoxGroup);
        Helper.SetBoundingBoxDimesionsGroup(flangeFill1, Helper.BoundingBoxGroup);
        Helper.SetBoundingBoxDimesionsGroup(flangeFill2, Helper.BoundingBoxGroup);

        GroupNode groupNode = new(boxNode, flangeFill1, flangeFill2, manipulationSpaceNode);

        Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, groupNode);

        return groupNode;
    }

    public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
    {
        base.AddDimensionsData(sceneNode);

        IFLData data = Specification.Data as IFLData;
        var dim = new List<IDimensionData<Vector3>>();

        var portData = Helper.CreatePortDimensionData(data.Air);
        Helper.AddPortsDimensionsData(dim, portData,
            Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);

        Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dim, true, true, true);

        sceneNode.SetDimensionData(dim);
    }
    #endregion creation
}
