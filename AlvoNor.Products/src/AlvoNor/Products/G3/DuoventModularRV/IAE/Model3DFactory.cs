/*
 * Builds the coupling's 3D model as an open box between two flanges, and adds its dimension data.
 * CreateNode first writes the port orientations into the shared Data. It then sizes the box with
 * the same "A", "B", "D" formula as Data.UpdatePortRegions, tags every part for bounding-box
 * dimensions and sets branch-line points on the group. AddDimensionsData later reads those air
 * ports and the tagged bounding box to build the port and overall dimensions.
 */
using LorsaRa.Common.XML;

using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;

using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;

using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using System.Collections.Generic;

namespace AlvoNor.Products.G3.DuoventModularRV.IAE
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        #region Constructors

        public Model3DFactory(Specification specification) : base(specification, true)
        {
        }

        #endregion

        #region Methods

        protected override ISceneNode<Vector3> CreateNode()
        {
            // Expects the specification to carry this folder's Data type; the shape lookups below
            // depend on it.
            Data data = Specification.Data as Data;

            UniversalShapeDescription sd = data.ShapeDescription;

            double flangeThickness = 5d / 1000d;

            // Shifts each flange by (0.14 - 0.005) / 2 = 0.0675 along z. That is half a flange
            // thickness short of the ±0.07 port planes.
            double casingExtrusion = (0.14d - flangeThickness) / 2d;


            // The ports sit at z = -0.07 and +0.07, the two faces of the fixed 0.14 depth. Both
            // point along +E3 with E2 as up, so flow runs from the input at -z to the output at
            // +z.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0d, 0d, -0.07d), Vector3.E3, Vector3.E2);
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0d, 0d, 0.07d), Vector3.E3, Vector3.E2);

            double offset = sd["D"] - sd["B"];

            double width = sd["A"] - offset;
            double height = sd["B"] - offset;

            // Half-extents of width/2, height/2 and 0.07 give a box spanning the full opening and
            // the whole 0.14 depth.
            GeometryNode<PolygonMesh> casingNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<PolygonMesh>(Helper.CreateOpenBoxNode(new Size3(width / 2d, height / 2d, 0.07d),
                                                                                                       0.02), null);

            // One flange geometry is shared by both flange nodes; only their translations differ.
            IGeometry node = Helper.CreateFlangeNode(width, height, offset, flangeThickness);
            GeometryNode<IGeometry> flangeNode1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<IGeometry>(node, null);
            flangeNode1.Transform(MatrixD3.Translation(new Vector3(0d, 0d, -casingExtrusion)));

            GeometryNode<IGeometry> flangeNode2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<IGeometry>(node, null);
            flangeNode2.Transform(MatrixD3.Translation(new Vector3(0d, 0d, casingExtrusion)));

            // Tagging all three parts puts them in the group that
            // GenerateAllBoundingBoxDimensionData measures in AddDimensionsData.
            Helper.SetBoundingBoxDimesionsGroup(casingNode, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(flangeNode1, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(flangeNode2, Helper.BoundingBoxGroup);

            GroupNode groupNode = new GroupNode(casingNode, flangeNode1, flangeNode2);

            Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, groupNode);

            return groupNode;
        }

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);

            Data productData = Specification.Data as Data;

            List<IDimensionData<Vector3>> dimensionData = new List<IDimensionData<Vector3>>();

            PortDimensionData[] portDimensionData = Helper.CreatePortDimensionData(productData.Air);

            Helper.AddPortsDimensionsData(dimensionData, portDimensionData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, null);

            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionData, true, true, true);

            sceneNode.SetDimensionData(dimensionData);
        }
        #endregion
    }
}
