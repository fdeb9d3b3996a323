/*
 * Builds the 3D model of the mount. It has one flange at one end of a casing mesh whose depth is
 * "H", width "E" and height "D". CreateNode writes port orientations into both air ports' data.
 * When InputOutputSwapped is set, the flange and casing are rotated 180° about E2, which moves the
 * flange to the opposite end. AddDimensionsData dimensions only the port at the flanged end and
 * the bounding box.
 */
using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Math.LinearAlgebra;

namespace AlvoNor.Products.G3.DuoventModularDV.Mount
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification)
            : base(specification, true)
        {
        }

        public override void AddDimensionsData(LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);

            Data data = this.Specification.Data as Data;

            List<LorsaRa.Modelling.Dimensions.IDimensionData<Vector3>> dimesionsData = new List<LorsaRa.Modelling.Dimensions.IDimensionData<Vector3>>();

            PortDimensionData[] portsDimensionData;
            // The flange starts next to the output port at -z, and the swap rotation moves it to
            // the input end at +z, so the dimensioned port follows the flange.
            if (data.InputOutputSwapped == true)
            {
                portsDimensionData = new PortDimensionData[]
                {
                    new PortDimensionData(data.Air.InputPortData.Region, Helper.PortOrientation(data.Air.InputPortData)),
                };
            }
            else
            {
                portsDimensionData = new PortDimensionData[]
                {
                    new PortDimensionData(data.Air.OutputPortData.Region, Helper.PortOrientation(data.Air.OutputPortData)),
                };
            }

            Helper.AddPortsDimensionsData(dimesionsData, portsDimensionData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
            // The flag pattern (false, false, true) differs from the IAE factory's all-true call.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimesionsData, false, false, true);
            LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData(sceneNode, dimesionsData);
        }


        protected override LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector3> CreateNode()
        {
            Data data = this.Specification.Data as Data;
            UniversalShapeDescription shapeDescription = data.ShapeDescription;

            // "H" is used along z as the casing depth and sets the port and flange offsets.
            double length = shapeDescription["H"];
            double diameter = shapeDescription["E"];
            double sideLength = shapeDescription["D"];
            double flangeLength = 5.0 / 1000.0;

            string typeName = this.Specification?.Owner?.Type?.Current;
            bool inputIsOutput = (typeName?.EndsWith("OUT") == true) || (typeName?.EndsWith("OUT-BV") == true);

            // Input sits at +length/2 and output at -length/2, both pointing along -E3. These
            // positions are written the same way whether or not InputOutputSwapped is set.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(
                new Vector3(0, 0, length / 2),
                Vector3.E3Negated,
                Vector3.E2,
                augmentPortData: true
                );

            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(
                new Vector3(0, 0, -length / 2),
                Vector3.E3Negated,
                Vector3.E2,
                augmentPortData: true
                );


            // The flange face is diameter by sideLength, matching the casing's width and height.
            var topLeftFlangeNodeGeometry = Helper.CreateFlangeNode(diameter, sideLength, 0.02, flangeLength);
            var topLeftFlangeNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(topLeftFlangeNodeGeometry, null);
            // Example: length 0.3 gives -(0.3+0.005)/2 = -0.1525. That puts the 5 mm flange just
            // outside the casing's -z face at -0.15.
            topLeftFlangeNode.Transform(MatrixD3.Translation(0, 0, -(length + flangeLength) / 2));

            // The casing is centred on the origin, so it spans -length/2 to +length/2 along z.
            var pm = GenerateHorizontalCasing(diameter, sideLength, length);
            var casingNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(pm, null);
            casingNode.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);


            if (data.InputOutputSwapped == true)
            {
                // Rotating by π about E2 negates x and z. It is applied after the flange
                // translation, so the flange ends up at +0.1525 in the example above.
                var transformation = MatrixD3.Rotation(Vector3.E2, System.Math.PI);
                topLeftFlangeNode.Transform(transformation);
                casingNode.Transform(transformation);
            }

            return new LorsaRa.Modelling.Scene.Nodes.D3.GroupNode(
                new List<LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector3>>
                {
                    topLeftFlangeNode,
                    casingNode,
                }
                );
        }

        private static PolygonMesh GenerateVerticalCasing(double width, double height, double depth)
        {
            List<Vector3> points = new List<Vector3>();
            List<LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon> indexPolygons = new List<LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon>();

            points.Add(new Vector3(0, 0, 0));
            points.Add(new Vector3(0, height, 0));
            points.Add(new Vector3(0, height, depth));
            points.Add(new Vector3(0, 0, depth / 10));

            points.Add(new Vector3(-width, 0, 0));
            points.Add(new Vector3(-width, height, 0));
            points.Add(new Vector3(-width, height, depth));
            points.Add(new Vector3(-width, 0, depth / 10));


            indexPolygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(0, 1, 2, 3));
            indexPolygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(7, 6, 5, 4));
            indexPolygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(1, 2, 6, 5));
            indexPolygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(0, 3, 7, 4));

            var translation = MatrixD3.Translation(width / 2, -height / 2, -depth / 2);
            translation.TransformPoints(points);

            return  new PolygonMesh(points, indexPolygons);
        }

        /// <summary>
        /// Builds a prism from a six-point side profile drawn in the x=0 plane and repeated at
        /// x=-width. The profile has full height from z=0 to depth/2, slopes down to 0.65 and then
        /// 0.50 of the height at z=depth, and its bottom rises to depth/10 at z=0.
        /// </summary>
        private static PolygonMesh GenerateHorizontalCasing(double width, double height, double depth)
        {
            List<Vector3> points = new List<Vector3>();
            List<LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon> indexPolygons = new List<LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon>();

            points.Add(new Vector3(0, 0, 0));
            points.Add(new Vector3(0, height, 0));
            points.Add(new Vector3(0, height, depth / 2));
            points.Add(new Vector3(0, height * 0.65, depth));
            points.Add(new Vector3(0, height * 0.50, depth));
            // Example: height 0.4 and depth 0.3 give profile points (0,0), (0.4,0), (0.4,0.15),
            // (0.26,0.3), (0.2,0.3) and (0,0.03) as (y,z).
            points.Add(new Vector3(0, 0, depth / 10));

            points.Add(new Vector3(-width, 0, 0));
            points.Add(new Vector3(-width, height, 0));
            points.Add(new Vector3(-width, height, depth / 2));
            points.Add(new Vector3(-width, height * 0.65, depth));
            points.Add(new Vector3(-width, height * 0.50, depth));
            points.Add(new Vector3(-width, 0, depth / 10));


            // Indices 0-5 are one side and 6-11 the other, listed in reverse so the two sides have
            // opposite winding.
            indexPolygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(0, 1, 2, 3, 4, 5));
            indexPolygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(11, 10, 9, 8, 7, 6));
            indexPolygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(1, 2, 8, 7));
            indexPolygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(2, 3, 9, 8));
            indexPolygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(3, 4, 10, 9));
            // Only the top, the slope, the far end and the bottom are joined, so the z=0 end stays
            // open.
            indexPolygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(0, 5, 11, 6));

            // Shifts the box from x∈[-w,0], y∈[0,h], z∈[0,d] to be centred on the origin in all
            // three axes.
            var translation = MatrixD3.Translation(width / 2, -height / 2, -depth / 2);
            translation.TransformPoints(points);

            return new PolygonMesh(points, indexPolygons);
        }

    }
}
