/*
 * Builds the 3D scene for the DUO_DV_PRO damper along the Z axis. The scene has a rectangular
 * flange at one end, a short round spigot at the other and a casing mesh lofted from a circle to a
 * rectangle. CreateNode also stores a port orientation on each air port, with the input at −Z and
 * the output at +Z. When InputOutputSwapped is set, the three parts are rotated half a turn about
 * X, so the flange and spigot change ends while the port positions stay put. This matches the
 * swapped shapes set by Data.UpdatePortRegions. AddDimensionsData turns the port data and the
 * bounding box into dimension annotations.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using System;
using System.Collections.Generic;

namespace AlvoNor.Products.G3.DuoventModularDV.DUO_DV_PRO
{
	public class Model3DFactory : LorsaRa.Products.Model3DFactory
	{
		#region CreateNode


		public Model3DFactory(Specification specification)
			: base(specification, true)
		{
		}

		public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
		{
			base.AddDimensionsData(sceneNode);
			var data = Specification.Data as Data;
			var datas = new List<IDimensionData<Vector3>>();

			var portDimensionsDatas = Helper.CreatePortDimensionData(data.Air);
			// The ellipse value delegate sits in the second slot, and the plain value delegate
			// sits in the first and third.
			Helper.AddPortsDimensionsData(datas, portDimensionsDatas, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, null);

			Helper.GenerateAllBoundingBoxDimensionData(sceneNode, datas, false, false, true);
			LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData(sceneNode, datas);
		}

		protected override ISceneNode<Vector3> CreateNode()
		{
			var specification = Specification.Data as Data;
			var description = specification.ShapeDescription;
			// This is the same total length as Data.Depth; with L = 0.4 it gives 0.5, which puts
			// the ports at z = −0.25 and z = +0.25.
			double length = description["L"] + 0.1;
			double diameter = description["D1"];
			double width = description["E"];
			double height = description["D"];
			var thickness = 0.005;
			var dirA = Vector3.Zero;
			var dirB = Vector3.E1;
			// Swapping gives the input port the E1 vector and the output port the zero vector.
			if (specification.InputOutputSwapped)
			{
				LorsaRa.Common.Helper.Swap(ref dirA, ref dirB);
			}

			specification.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -length / 2), Vector3.E3, dirA, true);
			specification.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, length / 2), Vector3.E3, dirB, true);

			var bounding = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(Helper.CreateFlangeNode(width, height, 0.020, thickness), null);
			// The flange sits at the +Z end; with length 0.5 and thickness 0.005 it is centred at
			// z = 0.2475.
			bounding.Transform(MatrixD3.Translation(0, 0, (length - thickness) / 2));

			// The circle is extruded 0.1 along +Z; after the move below, it runs from −0.2475 to
			// −0.1475 when length is 0.5.
			var extruded = new LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector.ExtrudedSurface(new Ellipse(diameter), new Vector3(0, 0, 0.1));

			var node = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(extruded, null);
			node.Transform(MatrixD3.Translation(0, 0, -(length - thickness) / 2));

			// The casing depth is length − 0.1, which equals "L". Centred and then shifted by
			// 0.05, it spans −0.15 to 0.25 when L = 0.4, so its far end meets the output port.
			var casing = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(GenerateCasing(width, height, length - 0.1, diameter), null);
			casing.Transform(MatrixD3.Translation(0, 0, 0.05));
			Helper.SetBoundingBoxDimesionsGroup(casing, Helper.BoundingBoxGroup);


			if (specification.InputOutputSwapped)
			{
				// A half turn about X sends z to −z, so the flange moves to the −Z end, where the
				// input port now sits.
				var s = MatrixD3.Rotation(Vector3.E1, Math.PI);
				bounding.Transform(s);
				node.Transform(s);
				casing.Transform(s);
			}

			return new GroupNode(bounding, node, casing);
		}

		#endregion

		/// <summary>
		/// Produces only the side faces. There are two rings of count points: a circle at −depth/2
		/// at indices 0..count−1 and a rectangle at +depth/2 at indices count..2·count−1. Quad i
		/// joins point i and i+1 on each ring. With count 80, the first quad is (0,1,81,80) and the
		/// closing quad is (79,0,80,159). The ends stay open.
		/// </summary>
		private static PolygonMesh GenerateCasing(double width, double height, double depth, double diameter)
		{
			var positions = new List<Vector3>();
			var polygons = new List<IndexPolygon>();
			// The count must be a multiple of 4 for GenerateRectanglePoints; 80 gives 20 points
			// per side.
			int count = 10 * 8;

			GenerateEllipsePoints(diameter / 2, diameter / 2, -depth / 2, count, positions);
			GenerateRectanglePoints(width / 2, height / 2, depth / 2, count, positions);

			for (int i = 0; i < count - 1; i++)
			{
				polygons.Add(new IndexPolygon(i, i + 1, i + 1 + count, i + count));
			}

			polygons.Add(new IndexPolygon(count - 1, 0, count, count + count - 1));

			return new PolygonMesh(positions, polygons);
		}

		/// <summary>
		/// Angles start at 0 and rise by 2π/count, which is 4.5° for 80 points, with cosine feeding
		/// X and sine feeding Y.
		/// </summary>
		private static void GenerateEllipsePoints(double halfWidth, double halfHeight, double z, int count, List<Vector3> positions)
		{
			var parameters = new double[count];

			var alpha = 2 * Math.PI / count;

			for (int i = 0; i < count; i++)
			{
				parameters[i] = i * alpha;
			}

			foreach (var parameter in parameters)
			{
				positions.Add(new Vector3(Ellipse<Vector2>.PositionX1(halfWidth, System.Math.Cos(parameter)), Ellipse<Vector2>.PositionX2(halfHeight, System.Math.Sin(parameter)), z));
			}
		}

		private static void GenerateRectanglePoints(double halfWidth, double halfHeight, double z, int count, List<Vector3> positions)
		{
			// A count that is not divisible by 4 throws ArgumentException.
			if (count % 4 > 0)
			{
				throw new ArgumentException();
			}

			int segmentsPerLine = count / 4;
			int startIndex = positions.Count;

			// The five corners walk the rectangle starting and ending at (halfWidth, −halfHeight),
			// so side a runs from corner a to corner a+1.
			var rectanglePositions = new Vector3[] { new Vector3(halfWidth, -halfHeight, z), new Vector3(halfWidth, halfHeight, z), new Vector3(-halfWidth, halfHeight, z), new Vector3(-halfWidth, -halfHeight, z), new Vector3(halfWidth, -halfHeight, z) };

			var parameters = new double[segmentsPerLine];

			for (int i = 0; i < segmentsPerLine; i++)
			{
				// The parameters are 0, 1/n, …, (n−1)/n, so each side omits its end corner, which
				// the next side supplies.
				parameters[i] = i * (1.0 / segmentsPerLine);
			}

			for (int a = 0; a < 4; a++)
			{
				for (int i = 0; i < segmentsPerLine; i++)
				{
					positions.Add(LorsaRa.Math.LinearAlgebra.Geometry.Helper.LinePoint(parameters[i], rectanglePositions[a], rectanglePositions[a + 1] - rectanglePositions[a]));
				}
			}

			// Moves the first half-side of points to the end. The ring then starts at parameter
			// 0.5 on the first side, in line with the circle's angle-0 start, so quad i joins
			// matching points and the loft does not twist.
			for (int i = 0; i < segmentsPerLine / 2; i++)
			{
				positions.Add(positions[i + startIndex]);
			}

			positions.RemoveRange(startIndex, segmentsPerLine / 2);
		}
	}
}
