/*
 * Builds the 3D scene for the transformation piece as three nodes centred on the Z axis over a
 * depth of L + 0.1. A rectangular E by D flange sits at the positive end, a round cuff of diameter
 * D1 at the negative end, and a casing mesh lofts from a circle to a rectangle between them. Each
 * air port's orientation is stored in its additional properties. When input and output are
 * swapped, the port positions are exchanged and all three nodes are rotated half a turn about X,
 * so flange and cuff change ends. AddDimensionsData adds port and bounding-box dimensions after
 * the base data.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventModularRV.DUO_DV_PRO;

public class Model3DFactory : LorsaRa.Products.Model3DFactory
{
	public Model3DFactory(Specification specification) : base(specification, true)
	{
	}

	public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
	{
		base.AddDimensionsData(sceneNode);

		var data = Specification.Data as Data;
		var dimensionsData = new List<IDimensionData<Vector3>>();
		// The port dimension data is derived from both air ports, and the round port is measured
		// with the ellipse delegate.
		var portsDimensionsData = Helper.CreatePortDimensionData(data.Air);
		
		//prepare straight length dimension
		Helper.AddPortsDimensionsData(dimensionsData, portsDimensionsData,
			Helper.ValueDelegate,
			Helper.EllipseValueDelegate,
			Helper.ValueDelegate);

		//generate all dimensions
		Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData, false, false, true);

		sceneNode.SetDimensionData(dimensionsData);
	}

	#region Methods

	protected override ISceneNode<Vector3> CreateNode()
	{
		// face direction is Z
		var data = Specification.Data as Data;
		var shape = data.ShapeDescription;

		// The depth is derived from L, as Data.Depth is. Example: L = 0.4
		// gives 0.5.
		var depth = shape["L"] + 0.1;   // 10cm must be added
		var diameter = shape["D1"];
		var width = shape["E"];
		var height = shape["D"];

		var flangeThickness = 0.005;
		var flangeDepth = 0.02;

		var inputPosition = Vector3.Zero;
		// These positions are passed as each port's third orientation argument and are exchanged
		// when the ports are swapped.
		var outputPosition = Vector3.E1;

		if (data.InputOutputSwapped)
		{
			(inputPosition, outputPosition) = (outputPosition, inputPosition);
		}

		var inputPort = data.Air.InputPortData;		
		// Both ports face along +Z, with the input at the negative end, the same end as the cuff.
		inputPort.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -depth / 2.0), Vector3.E3, inputPosition);

		var outputPort = data.Air.OutputPortData;		
		outputPort.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =  new PortOrientation<Vector3>(new Vector3(0, 0, depth / 2.0), Vector3.E3, outputPosition);


		var flangeNode = Helper.CreateFlangeNode(width, height, flangeDepth, 
			flangeThickness).Node3D();
		// Places the flange so it ends at the positive face; for depth 0.5 and thickness 0.005 the
		// shift is 0.2475.
		flangeNode.Transform(MatrixD3.Translation(0, 0, (depth - flangeThickness) / 2.0));

		// The cuff is a circle of diameter D1 extruded 0.1 along Z, matching the 0.1 added to L.
		var cuffNode = new ExtrudedGeometryVector.ExtrudedSurface(
			new Ellipse(diameter, GeometryWithBorderModes.IncludeBounds), new Vector3(0, 0, 0.1))
				.Node3D();
		cuffNode.Transform(MatrixD3.Translation(0, 0, -(depth - flangeThickness) / 2.0));

		// The casing is L long and shifted by 0.05, so it spans from -depth/2 + 0.1 to depth/2
		// (for depth 0.5, from -0.15 to 0.25) and leaves the first 0.1 at the negative end for the
		// cuff.
		var casingNode = GenerateCasing(width, height, depth - 0.1, diameter).Node3D();
		casingNode.Transform(MatrixD3.Translation(0, 0, 0.05));

		//define bounding box group included was already created for the flange node so use it for all
		casingNode.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);

		if (data.InputOutputSwapped) 
		{
			// A half turn about X negates Y and Z, moving the flange to the negative end and the
			// cuff to the positive end.
			var rotationMatrix = MatrixD3.Rotation(Vector3.E1, Math.PI);

			flangeNode.Transform(rotationMatrix);
			cuffNode.Transform(rotationMatrix);
			casingNode.Transform(rotationMatrix);
		}

		return new GroupNode(flangeNode, cuffNode, casingNode);
	}

	/// <summary>
	/// Fills points with a circle ring of count points at -depth/2 (indices 0 to count-1) and then
	/// a rectangle ring of count points at +depth/2 (indices count to 2*count-1). Each quad joins
	/// point i of the circle to point i of the rectangle, so both rings must run in the same
	/// direction from matching start angles. count must be a multiple of 4, as
	/// GenerateRectanglePoints requires.
	/// </summary>
	static PolygonMesh GenerateCasing(double width, double height, double depth, double diameter)
	{
		var points = new List<Vector3>();
		var polygons = new List<IndexPolygon>();

		int count = 80;
		GenerateEllipsePoints(diameter / 2.0, diameter / 2.0, -depth / 2.0, count, points);
		GenerateRectanglePoints(width / 2.0, height / 2.0, depth / 2.0, count, points);

		// bottom side
		for (int i = 0; i < (count - 1); ++i)
		{
			// Quad i uses circle points i and i+1 and rectangle points i+1+count and i+count; with
			// count 80, quad 0 is (0, 1, 81, 80).
			polygons.Add(new IndexPolygon(i, i + 1, i + 1 + count, i + count));
		}

		// Closes the ring by joining the last point to the first, giving (79, 0, 80, 159) for
		// count 80.
		polygons.Add(new IndexPolygon(count - 1, 0, count, count + count - 1));

		return new PolygonMesh(points, polygons);
	}

	static void GenerateEllipsePoints(double halfWidth, double halfHeight, double z, int count, List<Vector3> positions)
	{
		var angles = new double[count];
		// With count 80 the angle step is 2π/80, i.e. 4.5°, starting at angle 0 on the +X side and
		// running counterclockwise.
		var divisor = 2 * Math.PI / count;

		for (int i = 0; i < count; ++i)
		{
			angles[i] = i * divisor;
		}

		foreach (var radians in angles)
		{
			positions.Add(new Vector3(
				Ellipse<Vector2>.PositionX1(halfWidth, Math.Cos(radians)),
				Ellipse<Vector2>.PositionX2(halfHeight, Math.Sin(radians)),
				z));
		}
	}

	/// <summary>
	/// Walks the rectangle's four edges counterclockwise starting at (halfWidth, -halfHeight),
	/// adding count/4 points per edge. Each edge's own end point is left out, because it is the
	/// next edge's start. It throws ArgumentException when count is not divisible by 4.
	/// </summary>
	static void GenerateRectanglePoints(double halfWidth, double halfHeight, double z, int count, List<Vector3> positions)
	{
		if (count % 4 > 0)
		{
			throw new ArgumentException();
		}

		var count4 = count / 4;
		var offset = positions.Count;

		var rectangle = new Vector3[]
		{
		new Vector3(halfWidth, -halfHeight, z),
		new Vector3(halfWidth, halfHeight, z),
		new Vector3(-halfWidth, halfHeight, z),
		new Vector3(-halfWidth, -halfHeight, z),
		new Vector3(halfWidth, -halfHeight, z)
		};

		var factors = new double[count4];

		for (int i = 0; i < count4; ++i)
		{
			// For count4 = 20 the factors are 0, 0.05, …, 0.95, so each edge gets 20 evenly spaced
			// points.
			factors[i] = i * (1.0 / count4);
		}

		for (int i = 0; i < 4; ++i)
		{
			for (int j = 0; j < count4; ++j)
			{
				// rectangle has a fifth entry equal to the first, so edge i + 1 is always valid
				// and the last edge closes back to the start.
				positions.Add(LorsaRa.Math.LinearAlgebra.Geometry.Helper.LinePoint(factors[j], rectangle[i], (rectangle[i + 1] - rectangle[i])));
			}
		}

		// remove duplicate points if exists
		for (int i = 0; i < count4 / 2; ++i)
		{
			// Copies the first half-edge of points to the end and then removes them from the
			// front, which rotates the ring. For count4 = 20 the ring then starts at the midpoint
			// of the +X edge, (halfWidth, 0), lining up with the circle's first point at angle 0.
			positions.Add(positions[i + offset]);
		}

		positions.RemoveRange(offset, count4 / 2);
	}

	#endregion
}
