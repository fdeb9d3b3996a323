/*
 * Builds the mount's 3D model, a sloped casing with a flange on one end, and its dimension data.
 * CreateNode records the port orientations in the shared Data and places the flange at the -z end.
 * When the Data's swap flag is set, it turns both parts half a turn about E2. AddDimensionsData
 * dimensions just one port, chosen by the same flag, plus the bounding box of the tagged casing.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;

using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;

using LorsaRa.Products;
using LorsaRa.Products.Specifications;

using AlvoNor.Service.Common;

namespace AlvoNor.Products.G3.DuoventModularRV.Mount
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        #region Constructors

        public Model3DFactory(Specification specification) : base(specification, true)
        {
        }

        #endregion

        #region Methods

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);

            Data data = Specification.Data as Data;

            List<IDimensionData<Vector3>> dimensionData = new List<IDimensionData<Vector3>>();

            // When swapped, the input port is dimensioned; otherwise the output port is. The other
            // port gets no port dimensions.
            PortDimensionData[] portDimensionData = data.InputOutputSwapped ? new PortDimensionData[]{new PortDimensionData(data.Air.InputPortData.Region,
                                                                                                                  Helper.PortOrientation(data.Air.InputPortData),
                                                                                                                  false)}
                                                                           : new PortDimensionData[]{new PortDimensionData(data.Air.OutputPortData.Region,
                                                                                                                  Helper.PortOrientation(data.Air.OutputPortData),
                                                                                                                  false)};

            Helper.AddPortsDimensionsData(dimensionData, portDimensionData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, null);

            // Only the third bounding-box flag is enabled here, while the IAE factory passes all
            // three as true.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionData, false, false, true);

            sceneNode.SetDimensionData(dimensionData);
        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            Data data = Specification.Data as Data;

            UniversalShapeDescription sd = data.ShapeDescription;

            // H runs along z between the two ports, E along x and D along y. This follows from the
            // argument order passed to GenerateHorizontalCasing below.
            double height = sd["H"];
            double width = sd["E"];
            double depth = sd["D"];

            double flangeThickness = 5d / 1000d;

            // The input sits at z = +H/2 and the output at -H/2. Both face -E3, so flow runs
            // toward the flange end at -z.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
            new PortOrientation<Vector3>(new Vector3(0d, 0d, height / 2d), Vector3.E3Negated, Vector3.E2);

            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
            new PortOrientation<Vector3>(new Vector3(0d, 0d, -height / 2d), Vector3.E3Negated, Vector3.E2);

            GeometryNode<IGeometry> flangeNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<IGeometry>(Helper.CreateFlangeNode(width, depth, 0.02, flangeThickness), null);
            // Moves the flange to z = -(H + 0.005)/2. For H = 0.3 that is -0.1525, half a flange
            // thickness past the casing end at -0.15.
            flangeNode.Transform(MatrixD3.Translation(0d, 0d, -(height + flangeThickness) / 2d));

            // The casing's height parameter receives D and its depth parameter receives H, so the
            // profile depth lies along the port axis. Only the casing joins the bounding-box
            // group.
            GeometryNode<PolygonMesh> casingNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<PolygonMesh>(GenerateHorizontalCasing(width, depth, height), null);
            Helper.SetBoundingBoxDimesionsGroup(casingNode, Helper.BoundingBoxGroup);

            if(data.InputOutputSwapped)
            { 
                // A half turn about E2 maps (x, y, z) to (-x, y, -z), which moves the flange to
                // +z. The port orientations written above are not transformed.
                MatrixD3 rotationMatrix = MatrixD3.Rotation(Vector3.E2, Math.PI);
                flangeNode.Transform(rotationMatrix);
                casingNode.Transform(rotationMatrix);
            }

            return new GroupNode(flangeNode, casingNode);
        }

        private static PolygonMesh GenerateVerticalCasing(double width, double height, double depth)
        {
            List<Vector3> points = new List<Vector3>();
            List<IndexPolygon> faces = new List<IndexPolygon>();

            points.Add(new Vector3(0d, 0d, 0d));
            points.Add(new Vector3(0d, height, 0d));
            points.Add(new Vector3(0d, height, depth));
            points.Add(new Vector3(0d, 0d, depth / 10d));

            points.Add(new Vector3(-width, 0d, 0d));
            points.Add(new Vector3(-width, height, 0d));
            points.Add(new Vector3(-width, height, depth));
            points.Add(new Vector3(-width, 0d, depth / 10d));

            faces.Add(new IndexPolygon(0, 1, 2, 3));
            faces.Add(new IndexPolygon(7, 6, 5, 4));
            faces.Add(new IndexPolygon(1, 2, 6, 5));
            faces.Add(new IndexPolygon(0, 3, 7, 4));

            MatrixD3 translationMatrix = MatrixD3.Translation(width / 2d, -height / 2d, -depth / 2d);
            translationMatrix.TransformPoints(points);

            return new PolygonMesh(points, faces);
        }

        /// <summary>
        /// Extrudes a six-point side profile in the y-z plane along -x by width, then centres it.
        /// Example with height 0.4 and depth 0.3: the (y, z) points are (0,0), (0.4,0), (0.4,0.15),
        /// (0.26,0.3), (0.2,0.3) and (0,0.03).
        /// </summary>
        private static PolygonMesh GenerateHorizontalCasing(double width,  double height, double depth)
        {
            List<Vector3> points = new List<Vector3>();
            List<IndexPolygon> faces = new List<IndexPolygon>();

            points.Add(new Vector3(0d, 0d, 0d));
            points.Add(new Vector3(0d, height, 0d));
            points.Add(new Vector3(0d, height, depth / 2d));
            points.Add(new Vector3(0d, height * 0.65, depth));
            points.Add(new Vector3(0d, height * 0.5, depth));
            points.Add(new Vector3(0d, 0d, depth / 10d));

            points.Add(new Vector3(-width, 0d, 0d));
            points.Add(new Vector3(-width, height, 0d));
            points.Add(new Vector3(-width, height, depth / 2d));
            points.Add(new Vector3(-width, height * 0.65, depth));
            points.Add(new Vector3(-width, height * 0.5, depth));
            points.Add(new Vector3(-width, 0d, depth / 10d));

            // The two end caps list their vertices in reverse order, so their normals face
            // opposite ways. Four strips join edges 1-2, 2-3, 3-4 and 0-5, so edges 0-1 and 4-5
            // have no face and the shell stays open there.
            faces.Add(new IndexPolygon(0, 1, 2, 3, 4, 5));
            faces.Add(new IndexPolygon(11, 10, 9, 8, 7, 6));
            faces.Add(new IndexPolygon(1, 2, 8, 7));
            faces.Add(new IndexPolygon(2, 3, 9, 8));
            faces.Add(new IndexPolygon(3, 4, 10, 9));
            faces.Add(new IndexPolygon(0, 5, 11, 6));

            // Shifts x from [-width, 0] to ±width/2, and y and z from [0, height] and [0, depth]
            // to ± half those sizes. This centres the mesh on the origin.
            MatrixD3 translationMatrix = MatrixD3.Translation(width / 2d, -height / 2d, -depth / 2d);
            translationMatrix.TransformPoints(points);

            return new PolygonMesh(points, faces);
        }
        #endregion
    }
}
