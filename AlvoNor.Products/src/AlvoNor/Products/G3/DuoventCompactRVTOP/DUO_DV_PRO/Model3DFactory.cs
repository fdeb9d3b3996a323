/*
 * Builds the 3D scene for a piece that joins a round section to a rectangular one, and adds its
 * dimension annotations. CreateNode reads the shape sizes and records both air port positions on
 * the port data. It then groups three nodes: a rectangular flange, an extruded round piece and a
 * lofted casing mesh. GenerateCasing links an 80-point ellipse ring to an 80-point rectangle ring
 * with quads, and turns the rectangle ring so that both rings start at angle zero. When the data
 * is marked swapped, all three nodes are turned half a turn about X.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using ExtrudedSurface = LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector.ExtrudedSurface;


namespace AlvoNor.Products.G3.DuoventCompactRVTOP.DUO_DV_PRO
{
    [Serializable()]
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(AlvoNor.Products.G3.DuoventCompactRVTOP.DUO_DV_PRO.Specification specification)
            : base(specification, true)
        {
        }

        /// <summary>
        /// Base dimension data goes first. Then port dimensions are built from the air connection
        /// and bounding box dimensions are added, and the combined list is set on the node.
        /// </summary>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);

            // Expects Specification.Data to be this namespace's Data type, because data.Air is
            // read straight after the cast.
            Data data = Specification.Data as Data;
            List<LorsaRa.Modelling.Dimensions.IDimensionData<Vector3>> dimensionsData = new List<LorsaRa.Modelling.Dimensions.IDimensionData<Vector3>>();
            PortDimensionData[] portDimensionsData = Helper.CreatePortDimensionData(data.Air);

            Helper.AddPortsDimensionsData(dimensionsData, portDimensionsData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, null);
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData, false, false, true);

            LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData(sceneNode, dimensionsData);
        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            Data data = Specification.Data as Data;
            UniversalShapeDescription sd = data.ShapeDescription;
            // overall is the shape length plus 0.1, the depth of the extruded round piece, as in
            // Data.Depth; ports sit at ±overall/2 along Z.
            double overall = sd["L"] + 0.1;
            // D1 sizes the round end; E and D size the rectangular end and its flange.
            double outerDiameter = sd["D1"];
            double innerDiameter = sd["E"];
            double height = sd["D"];
            // Both end offsets below are (overall - flangeWidth)/2, half this width inside
            // ±overall/2; e.g. L = 0.4 gives overall 0.5 and offsets ±0.2475.
            const double flangeWidth = 0.005;

            // Both ports face +Z (E3), the input at -overall/2 and the output at +overall/2, so L
            // = 0.4 puts them at z = -0.25 and +0.25. These entries are rewritten on every
            // CreateNode call, and the swap rotation below does not change them.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -overall / 2), Vector3.E3);
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, overall / 2), Vector3.E3);

            // The flange is sized by the rectangular end, E by D, and is moved to the output end.
            GeometryNode<IGeometry> air = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<IGeometry>(Helper.CreateFlangeNode(innerDiameter, height, 0.020, flangeWidth));
            air.Transform(MatrixD3.Translation(0, 0, (overall - flangeWidth) / 2));

            // The round piece is an ellipse built from D1 and extruded 0.1 along Z, the same 0.1
            // that is added into overall.
            GeometryNode<ExtrudedSurface> piece = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(
                new ExtrudedSurface(
                    new LorsaRa.Math.LinearAlgebra.Geometry.D3.Ellipse(outerDiameter, GeometryWithBorderModes.FullBorder),
                    new Vector3(0, 0, 0.1)
                )
            );
            // Moved to the input end, the mirror of the flange offset.
            piece.Transform(MatrixD3.Translation(0, 0, -(overall - flangeWidth) / 2));

            // The casing depth overall - 0.1 equals L; the rectangular ring uses E by D and the
            // round ring uses D1.
            var content = GenerateCasing(innerDiameter, height, overall - 0.1, outerDiameter);
            var contentNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(content);
            // Shifts the casing +0.05 along Z, half the 0.1 extrusion, so for L = 0.4 it spans
            // -0.15 to 0.25 instead of -0.2 to 0.2.
            contentNode.Transform(MatrixD3.Translation(0, 0, 0.05));
            // Tags only the casing node with the bounding box group that the dimension helpers
            // use.
            Helper.SetBoundingBoxDimesionsGroup(contentNode, Helper.BoundingBoxGroup);

            if (data.InputOutputSwapped)
            {
                // A half turn about X maps (x, y, z) to (x, -y, -z), so the round and rectangular
                // ends trade sides.
                var t = MatrixD3.Rotation(Vector3.E1, Math.PI);

                air.Transform(t);
                piece.Transform(t);
                contentNode.Transform(t);
            }

            return new GroupNode(air, piece, contentNode);
        }

        /// <summary>
        /// Side wall only: indices 0 to 79 are the round ring at -depth/2 and 80 to 159 are the
        /// rectangular ring at +depth/2. No cap polygons are added, so both ends stay open.
        /// </summary>
        private static PolygonMesh GenerateCasing(double width, double height, double depth, double diameter)
        {
            List<Vector3> positions = new List<Vector3>();
            List<IndexPolygon> indexes = new List<IndexPolygon>();
            // Must be a multiple of 4, or GenerateRectanglePoints throws.
            int count = 80;
            GenerateEllipsePoints(diameter / 2, diameter / 2, -depth / 2, count, positions);
            GenerateRectanglePoints(width / 2, height / 2, depth / 2, count, positions);
            // Quad i joins points i and i+1 on the round ring to the matching points i+count and
            // i+1+count on the rectangular ring.
            for (int i = 0; i < count - 1; i++)
            {
                indexes.Add(new IndexPolygon(i, i + 1, i + 1 + count, i + count));
            }
            // The closing quad joins point 79 to 0 and point 80 to 159, which seals the seam.
            indexes.Add(new IndexPolygon(count - 1, 0, count, count + count - 1));

            return new PolygonMesh(positions, indexes);
        }

        private static void GenerateEllipsePoints(double halfWidth, double halfHeight, double z, int count, List<Vector3> positions)
        {
            double[] angles = new double[count];
            // With 80 points the step is 4.5°, and the ring starts at angle 0, where cos is 1 and
            // sin is 0.
            double angleBetweenPoints = 2 * Math.PI / count;
            for (int i = 0; i < count; i++)
            {
                angles[i] = i * angleBetweenPoints;
            }
            foreach (double alpha in angles)
            {
                positions.Add(new Vector3(Ellipse<Vector2>.PositionX1(halfWidth, Math.Cos(alpha)), Ellipse<Vector2>.PositionX2(halfHeight, Math.Sin(alpha)), z));
            }
        }

        private static void GenerateRectanglePoints(double halfWidth, double halfHeight, double z, int count, List<Vector3> positions)
        {
            // Each of the four sides needs the same point count; 80 gives 20 per side.
            if (count % 4 > 0)
            {
                throw new ArgumentException();
            }
            int linePointsCount = count / 4;
            // Marks where this ring starts in the shared list, so the reordering below leaves the
            // ellipse points untouched.
            int offset = positions.Count;

            // Corners run counterclockwise from bottom right, and the first corner is repeated so
            // that side i runs from corner i to corner i+1.
            Vector3[] cornerPoints = new Vector3[] {new Vector3(halfWidth, -halfHeight, z), new Vector3(halfWidth, +halfHeight, z), new Vector3(-halfWidth, +halfHeight, z), new Vector3(-halfWidth, -halfHeight, z), new Vector3(halfWidth, -halfHeight, z) };
            double[] ranges = new double[linePointsCount];
            for (int i = 0; i < linePointsCount; i++)
            {
                // Gives fractions 0, 0.05, ..., 0.95 for 20 points; 1 is left out so that no
                // corner is emitted twice.
                ranges[i] = i * (1d / linePointsCount);
            }

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < linePointsCount; j++)
                {
                    positions.Add(LorsaRa.Math.LinearAlgebra.Geometry.Helper.LinePoint(ranges[j], cornerPoints[i], cornerPoints[i + 1] - cornerPoints[i]));
                }
            }
            // Moves the first half side to the end, so the ring starts halfway up the right side
            // at (halfWidth, 0, z). This lines it up with the ellipse's angle-0 point, and index
            // 10 lands on the top-right corner, matching the ellipse's 45° point.
            for (int i = 0; i < linePointsCount / 2; i++)
            {
                positions.Add(positions[i + offset]);
            }
            // Removing after the appends keeps offset valid while copying.
            positions.RemoveRange(offset, linePointsCount / 2);
        }
    }
}
