/*
 * Builds the 3D model of the DuoVent PRO piece from the shape description in its Data. The model
 * has a rectangular flange at one end, a short elliptical collar at the other, and a casing that
 * joins the ellipse to the rectangle. CreateNode also writes each air port's 3D position and
 * direction into the port data, so port placement and geometry have to be changed together. When
 * InputOutputSwapped is set, the ports are placed for the swapped layout and all three parts are
 * turned half a turn about E1. AddDimensionsData then builds port and bounding-box dimension data
 * for the node.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Collections;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.HVAC;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra;
using static LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products.Specifications.Flows;

namespace AlvoNor.Products.G3.DuoventCompact2018.DUO_DV_PRO
{
    /// <summary>
    /// Class for auto-generated of Appearance 3D
    /// </summary>
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        /// <summary>
        /// Constructor of auto-generated of Appearance 3D class
        /// </summary>
        /// <param name="specification"></param>
        public Model3DFactory(Specification specification) : base(specification, useBoundingBoxSize: true) { }

        /// <inheritdoc />
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);

            Data data = (Specification.Data as Data);
            List<IDimensionData<Vector3>> dataList = new List<IDimensionData<Vector3>>();

            // Only the Air flow's ports are measured here. The ellipse delegate sits in the middle
            // slot of the three value delegates.
            var portDimensionData = Helper.CreatePortDimensionData(data.Air);

            Helper.AddPortsDimensionsData(dataList, portDimensionData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
            // In CreateNode, the casing is the only part marked with Helper.BoundingBoxGroup.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dataList, false, false, true);

            sceneNode.SetDimensionData(dataList);
        }

        /// <inheritdoc />
        protected override ISceneNode<Vector3> CreateNode()
        {
            Data data = (Specification.Data as Data);
            UniversalShapeDescription sh = data.ShapeDescription;
            // The duct is 0.1 longer than L because a 0.1 elliptical collar sits in front of the
            // casing, which keeps length L. For example, L = 0.5 gives 0.6, a casing from -0.2 to
            // 0.3, and ports at -0.3 and 0.3.
            double airDuctLength = sh["L"] + 0.1;
            double rectWidth = sh["E"];
            double rectHeight = sh["D"];
            double ellipseDiameter = sh["D1"];
            // 5 / 1000 gives 0.005. The flange is moved to (airDuctLength - flangeThickness) / 2,
            // half a thickness inside the +z end.
            double flangeThickness = 5 / 1000d;
            Vector3 ortInlet = Vector3.Zero;
            Vector3 ortOutlet = Vector3.Zero;
            if (data.InputOutputSwapped)
            {
                ortInlet.Swap(ref ortOutlet);
            }

            Vector2 ellipseOffset = Vector2.Zero;
            // Only type "DUO-DV-PRO-800" shifts the ellipse along X1. A missing owner or type
            // leaves the offset at zero. For example, E = 0.8 and D1 = 0.4 give -(0.8 - 0.2) / 2 +
            // 0.2 = -0.1.
            if (Specification?.Owner?.Type?.Current == "DUO-DV-PRO-800")
            {
                ellipseOffset.X1 = -(rectWidth - ellipseDiameter / 2d) / 2d + ellipseDiameter / 2d;
            }


            // Before rotation, the ellipse end is always at -z, so in the normal layout the input
            // port takes the ellipse offset. In the swapped layout the half turn about E1 below
            // moves the ellipse end to +z and keeps X1 (X2 is zero). That is why the output port
            // at +z takes the offset and the input port is centred at -z.
            if (data.InputOutputSwapped)
            {
                data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -airDuctLength / 2d), Vector3.E3, ortInlet);
                data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(ellipseOffset.X1, ellipseOffset.X2, airDuctLength / 2d), Vector3.E3, ortOutlet);
            }
            else
            {
                data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(ellipseOffset.X1, ellipseOffset.X2, -airDuctLength / 2d), Vector3.E3, ortInlet);
                data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, airDuctLength / 2d), Vector3.E3, ortOutlet);
            }

            GeometryNode<IGeometry> flange1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(Helper.CreateFlangeNode(rectWidth, rectHeight, 0.02, flangeThickness));
            flange1.Transform(MatrixD3.Translation(0, 0, (airDuctLength - flangeThickness) / 2d));
            Ellipse ep = new Ellipse(ellipseDiameter);
            ep.Transform(MatrixD3.Translation(ellipseOffset.X1, ellipseOffset.X2, 0));
            // The collar is extruded 0.1 along +z from just inside the -z end. It fills the gap
            // the shifted casing leaves there.
            GeometryNode<ExtrudedSurface> surface = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new ExtrudedSurface(ep, new Vector3(0, 0, 0.1)));
            surface.Transform(MatrixD3.Translation(0, 0, -(airDuctLength - flangeThickness) / 2d));
            // The casing depth is airDuctLength - 0.1, which equals L. Shifting it by +0.05 makes
            // it span from -airDuctLength / 2 + 0.1 to +airDuctLength / 2, right after the collar.
            GeometryNode<PolygonMesh> casing = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(GenerateCasing(rectWidth, rectHeight, airDuctLength - 0.1, ellipseDiameter, ellipseOffset));
            casing.Transform(MatrixD3.Translation(0, 0, 0.05));
            casing.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);

            if (data.InputOutputSwapped)
            {
                // The same rotation goes to all three parts so they stay aligned. The port
                // positions above are already written for the swapped layout and are not rotated
                // here.
                var transform = MatrixD3.Rotation(Vector3.E1, System.Math.PI);
                flange1.Transform(transform);
                surface.Transform(transform);
                casing.Transform(transform);
            }

            return new GroupNode(flange1, surface, casing);
        }

        /// <summary>
        /// Positions 0 to steps - 1 are the ellipse ring at -depth / 2, and steps to 2 * steps - 1
        /// are the rectangle ring at +depth / 2. Each quad joins points i and i + 1 of the ellipse
        /// with the matching rectangle points. Both rings must have the same count, and steps must
        /// divide by 4 for the rectangle.
        /// </summary>
        private static PolygonMesh GenerateCasing(double rectangleWidth, double rectangleHeight, double depth, double diameter, Vector2 ellipseOffset)
        {
            List<Vector3> positions = new List<Vector3>();
            List<IndexPolygon> indexPolygons = new List<IndexPolygon>();

            int steps = 80;

            // Genereate ellipse points
            GenerateEllipsePoints(ellipseOffset, diameter / 2d, diameter / 2d, -depth / 2d, steps, positions);
            // Genereate rectangle points
            GenerateRectanglePoints(rectangleWidth / 2d, rectangleHeight / 2d, depth / 2d, steps, positions);

            for (int i = 0; i < steps - 1; i++)
            {
                indexPolygons.Add(new IndexPolygon(i, i + 1, i + 1 + steps, i + steps));
            }

            // This quad closes the loop by wrapping from the last point back to the first on both
            // rings. With 80 steps it is (79, 0, 80, 159).
            indexPolygons.Add(new IndexPolygon(steps - 1, 0, steps, steps + steps - 1));
            return new PolygonMesh(positions, indexPolygons);
        }

        /// <summary>
        /// Angles start at 0 and step by 2π / count, stopping one step short of 2π, so no point
        /// repeats. The first point lies in the +X1 direction from the offset centre.
        /// </summary>
        private static void GenerateEllipsePoints(Vector2 ellipseOffset, double halfWidth, double halfHeight, double z, int count, List<Vector3> positions)
        {
            double[] angles = new double[count];
            double delta = System.Math.PI * 2 / count;
            for (int i = 0; i < count; i++)
            {
                angles[i] = i * delta;
            }

            foreach (var angle in angles)
            {
                positions.Add(new Vector3(ellipseOffset.X1 + Ellipse<Vector2>.PositionX1(halfWidth, System.Math.Cos(angle)), ellipseOffset.X2 + Ellipse<Vector2>.PositionX2(halfHeight, System.Math.Sin(angle)), z));
            }
        }

        /// <summary>
        /// Walks the rectangle from corner (halfWidth, -halfHeight) through the other corners, with
        /// count / 4 points per side. The fractions run from 0 to (n - 1) / n, so each corner is
        /// placed only once, as the start of its side.
        /// </summary>
        private static void GenerateRectanglePoints(double halfWidth, double halfHeight, double z, int count, List<Vector3> positions)
        {
            // Each side must get the same number of points, so a count that is not a multiple of 4
            // throws.
            if (count % 4 > 0)
            {
                throw new ArgumentException();
            }

            int stepCountPerSide = count / 4;
            int startIndex = positions.Count;
            var points = new[]
            {
                    new Vector3(halfWidth, -halfHeight, z),
                    new Vector3(halfWidth, halfHeight, z),
                    new Vector3(-halfWidth, halfHeight, z),
                    new Vector3(-halfWidth, -halfHeight, z),
                    new Vector3(halfWidth, -halfHeight, z),
                };

            double[] lengths = new double[stepCountPerSide];
            for (int i = 0; i < stepCountPerSide; i++)
            {
                lengths[i] = i * (1.0 / stepCountPerSide);
            }

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < stepCountPerSide; j++)
                {
                    positions.Add(LorsaRa.Math.LinearAlgebra.Geometry.Helper.LinePoint(lengths[j], points[i], points[i + 1] - points[i]));
                }
            }

            // Moving the first n / 2 points to the end makes the ring start at (halfWidth, 0), the
            // middle of the +X1 side. This matches the ellipse point at angle 0, so the quads join
            // points that face each other. For example, count 80 gives n = 20: 10 points move, and
            // the new first point is at fraction 10 / 20 of the first side.
            for (int i = 0; i < stepCountPerSide / 2; i++)
            {
                positions.Add(positions[i + startIndex]);
            }

            positions.RemoveRange(startIndex, stepCountPerSide / 2);
        }
    }
}
