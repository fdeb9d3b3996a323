/*
 * Builds the IFLK filter's 3D scene: an open box between two flanges as in IFL, plus a pleated
 * filter plate inside the box and a manipulation-space block above it. CreateNode needs IFLK data
 * with both air ports. It records the port orientations on the end faces, builds the meshes from
 * half sizes taken from the shape, and groups them. AddDimensionsData adds port and bounding-box
 * dimensions to that group.
 */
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
using System.Collections.Generic;
using IFLData = AlvoNor.Products.G7.G1.IFLK.Data;

namespace AlvoNor.Products.G7.G1.IFLK;
public class Model3DFactory(Specification specification)
    : LorsaRa.Products.Model3DFactory(specification, true)
{
    #region creation

    protected override ISceneNode<Vector3> CreateNode()
    {
        IFLData data = Specification.Data as IFLData;
        var shape = data.ShapeDescription;
        double flangeHeight = .005;
        // Centre-to-flange distance, C/2 minus half the flange height; the default C = 0.19 gives
        // 0.0925.
        var flangeFillHeight = (shape.C - flangeHeight) / 2;

        data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -shape.C / 2), Vector3.E3, Vector3.E2, true);

        data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, shape.C / 2), Vector3.E3, Vector3.E2, true);

        // Half sizes, reused by the plate and the manipulation space; the defaults give Width
        // 0.20, Height 0.10 and Depth 0.09.
        var boxSize = new Size3(shape.A / 2 - .02, shape.B / 2 - .02, shape.C / 2 - flangeHeight);

        // meshes
        GeometryNode<PolygonMesh> boxNode = new(Helper.CreateOpenBoxNode(boxSize, 0.02), null);

        IGeometry flangeNode = Helper.CreateFlangeNode(shape.A - 0.04, shape.B - 0.04, 0.02, flangeHeight);

        GeometryNode<IGeometry> flangeFill1 = new(flangeNode, null);
        flangeFill1.Transform(MatrixD3.Translation(new(0, 0, -flangeFillHeight)));

        GeometryNode<IGeometry> flangeFill2 = new(flangeNode, null);
        flangeFill2.Transform(MatrixD3.Translation(new(0, 0, flangeFillHeight)));

        // The plate crosses the full 2 × Width in six equal steps of Width/3, which is 0.0667 for
        // the defaults.
        double filterWidth = boxSize.Width / 3;
        // Pleat peaks and troughs sit at ±0.8 of the half depth, which is ±0.072 for the defaults.
        double zFilterOffset = boxSize.Depth * .8;

        // Seven top/bottom vertex pairs run from x = +Width to -Width. z is 0 at both end pairs
        // and alternates -offset, +offset, -offset, +offset, -offset across the five inner pairs.
        // With the defaults, x takes the values 0.2, 0.133, 0.067, 0, -0.067, -0.133 and -0.2.
        NotifyChangeList<Vector3> vertexex = new(16, false)
                                    {
                                        new Vector3(boxSize.Width, boxSize.Height, 0),
                                        new Vector3(boxSize.Width, -boxSize.Height, 0),
                                        new Vector3(boxSize.Width - filterWidth, -boxSize.Height, -zFilterOffset),
                                        new Vector3(boxSize.Width - filterWidth, boxSize.Height, -zFilterOffset),
                                        new Vector3(boxSize.Width - filterWidth * 2, boxSize.Height, zFilterOffset),
                                        new Vector3(boxSize.Width - filterWidth * 2, -boxSize.Height, zFilterOffset),
                                        new Vector3(boxSize.Width - filterWidth * 3, -boxSize.Height, -zFilterOffset),
                                        new Vector3(boxSize.Width - filterWidth * 3, boxSize.Height, -zFilterOffset),
                                        new Vector3(boxSize.Width - filterWidth * 4, boxSize.Height, zFilterOffset),
                                        new Vector3(boxSize.Width - filterWidth * 4, -boxSize.Height, zFilterOffset),
                                        new Vector3(boxSize.Width - filterWidth * 5, -boxSize.Height, -zFilterOffset),
                                        new Vector3(boxSize.Width - filterWidth * 5, boxSize.Height, -zFilterOffset),
                                        new Vector3(-boxSize.Width, boxSize.Height, 0),
                                        new Vector3(-boxSize.Width, -boxSize.Height, 0)
                                    };

        // Each quad joins two neighbouring vertex pairs, so consecutive quads share an edge and
        // the six form one continuous pleated sheet.
        NotifyChangeList<IndexPolygon> indexPolygon = new(6, false)
                {
                    { new IndexPolygon(0, 1, 2, 3) },
                    { new IndexPolygon(2, 3, 4, 5) },
                    { new IndexPolygon(4, 5, 6, 7) },
                    { new IndexPolygon(6, 7, 8, 9) },
                    { new IndexPolygon(8, 9, 10, 11) },
                    { new IndexPolygon(10, 11, 12, 13) }
                };

        GeometryNode<PolygonMesh> filterPlate = new(new PolygonMesh(vertexex, indexPolygon), null);
        // Shrinks the plate by 0.95, pulling it in from the box walls; for example, the end x of
        // 0.2 becomes 0.19.
        filterPlate.Transform(MatrixD3.Scaling(.95));


        // The filter plate and the manipulation space are not added to this group.
        Helper.SetBoundingBoxDimesionsGroup(boxNode, Helper.BoundingBoxGroup);
        Helper.SetBoundingBoxDimesionsGroup(flangeFill1, Helper.BoundingBoxGroup);
        Helper.SetBoundingBoxDimesionsGroup(flangeFill2, Helper.BoundingBoxGroup);


        // Unlike IFL, the block is the full box size, 0.40 × 0.20 × 0.18 by default. It is raised
        // by one box height (2 × Height, 0.20) and is not sized from a D value.
        GeometryNode<Cuboid> manipulationSpaceNode = new(new Cuboid(boxSize * 2), Helper.CreateManipulationSpaceMaterial());
        manipulationSpaceNode.Transform(MatrixD3.Translation(new Vector3(0, boxSize.Height * 2, 0)));
        manipulationSpaceNode.Layer = Helper.CreateManipulationSpaceLayer();

        GroupNode groupNode = new(boxNode, filterPlate, flangeFill1, flangeFill2, manipulationSpaceNode);

        Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, groupNode);

        return groupNode;
    }

    /// <summary>
    /// Calls the base first, then adds port dimensions and bounding-box dimensions and stores the
    /// list on the node.
    /// </summary>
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
