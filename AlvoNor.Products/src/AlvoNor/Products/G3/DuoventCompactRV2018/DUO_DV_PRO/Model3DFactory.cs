/*
 * Builds the 3D scene node and dimension data for the component described in Data.cs. CreateNode
 * places the round port at z = -l/2 and the rectangular port at +l/2. It then builds a flange at
 * the rectangular end, a short extruded ellipse at the round end and a casing mesh lofted from a
 * circle to a rectangle. When InputOutputSwapped is set, all three nodes turn 180 degrees about
 * the X axis. The ring helpers append their points to one shared list, and GenerateCasing's quad
 * indices rely on both rings holding the same count and starting at matching positions.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using static LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.DUO_DV_PRO;

public class Model3DFactory : LorsaRa.Products.Model3DFactory
{
    #region Constructors

    public Model3DFactory(Specification specification)
		: base(specification,true)
	{
	}

	#endregion

	#region Methods

	public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
	{
		base.AddDimensionsData(sceneNode);

		// The dimension data combines port dimensions, using the ellipse delegate for the second
		// port kind, with bounding-box dimensions generated from the scene node.
		Data data = Specification.Data as Data;

		List<LorsaRa.Modelling.Dimensions.IDimensionData<Vector3>> dimensions = new List<LorsaRa.Modelling.Dimensions.IDimensionData<Vector3>>();
		var portData = Helper.CreatePortDimensionData(data.Air);
		Helper.AddPortsDimensionsData(dimensions, portData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, null);
		Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensions, false, false);

		sceneNode.SetDimensionData(dimensions);
	}
	
	protected override ISceneNode<Vector3> CreateNode()
	{
		Data data = Specification.Data as Data;
        UniversalShapeDescription sd = data.ShapeDescription;

		// Length of the node along Z, e.g. L = 0.25 gives l = 0.35. The ports sit at -l/2 and
		// +l/2.
		double l = sd["L"] + 0.1;
		double diameter = sd["D1"];
		double width = sd["E"];
		double height = sd["D"];
		double flangeDepth = 0.005;

		// posInput and dirInput become the third argument of the input and output PortOrientation,
		// Zero and E1 by default. Swapping exchanges them, so the input gets E1 and the output
		// gets Zero.
		var posInput = Vector3.Zero;
		var dirInput = Vector3.E1;
		if(data.InputOutputSwapped){
			LorsaRa.Common.Helper.Swap(ref posInput, ref dirInput);
		}
		
		data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0,-l/2), Vector3.E3, posInput, true);
		data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, l/2), Vector3.E3, dirInput, true);

		// The flange sits at the +z end, centred at (l - flangeDepth)/2, for example 0.1725 when l
		// = 0.35.
		GeometryNode<IGeometry> flanges = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<IGeometry>(Helper.CreateFlangeNode(width, height, 0.02, flangeDepth));
        flanges.Transform(MatrixD3.Translation(0, 0, (l-flangeDepth)/2));

		GeometryNode<ExtrudedSurface> surface = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new ExtrudedSurface(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Ellipse(diameter),new Vector3(0,0,0.1)));
		surface.Transform(MatrixD3.Translation(0, 0, -(l-flangeDepth)/2));

		// The casing depth l - 0.1 equals L, and the 0.05 shift moves it toward +z. For L = 0.25
		// it spans z = -0.075 to 0.175, so its rectangular end meets the output port plane at l/2.
		GeometryNode<PolygonMesh> casing = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(GenerateCasing(width,height,l - 0.1,diameter));
		casing.Transform(MatrixD3.Translation(0, 0, 0.05));

		Helper.SetBoundingBoxDimesionsGroup(casing, Helper.BoundingBoxGroup);

		// Rotating by pi about E1 mirrors the nodes along Z, so the flange moves to the -z end
		// while the port positions set above stay fixed.
		if(data.InputOutputSwapped){
			var transformation = MatrixD3.Rotation(Vector3.E1, Math.PI);
			flanges.Transform(transformation);
			surface.Transform(transformation);
			casing.Transform(transformation);
		}
		return new GroupNode(flanges,surface,casing);
	}

	static PolygonMesh GenerateCasing(double width, double height, double depth, double diameter)
	{
		List<Vector3> positions = new List<Vector3>();
		List<IndexPolygon> polygons = new List<IndexPolygon>();

		int count = 80;

		// Ring 1 (indices 0 to count-1) is the ellipse at -depth/2, and ring 2 (count to 2count-1)
		// is the rectangle at +depth/2. With count = 80 that gives 160 points.
		GenerateEllipsePoints(diameter / 2, diameter / 2, -depth / 2, count, positions);
		GenerateRectanglePoints(width / 2, height / 2, depth / 2, count, positions);

		// Each quad joins points i and i+1 on the ellipse to the same indices on the rectangle.
		// The last quad closes the loop by joining 79 and 0 with 80 and 159.
		for (int i = 0; i < count - 1; i++)
		{
			polygons.Add(new IndexPolygon(i, i + 1, i + 1 + count, i + count));
		}
		polygons.Add(new IndexPolygon(count - 1, 0, count, count + count - 1));

		return new LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh(positions, polygons);
	}

	static void GenerateEllipsePoints(double halfWidth, double halfHeight, double z, int count, List<Vector3> positions)
	{
		double[] angles = new double[count];
		// Angles run from 0 up to, but not including, 2pi in steps of 2pi/count, which is 4.5
		// degrees for count = 80.
		double step = Math.PI * 2 / count;
		for (int i = 0; i < count; i++)
		{
			angles[i] = i * step;
		}
		foreach (var a in angles)
		{
			positions.Add(new Vector3(Ellipse<Vector2>.PositionX1(halfWidth, Math.Cos(a)), Ellipse<Vector2>.PositionX2(halfHeight, Math.Sin(a)), z));
		}
	}

	static void GenerateRectanglePoints(double halfWidth, double halfHeight, double z, int count, List<Vector3> positions)
	{
		// Each of the four sides needs the same number of points, so count must be divisible by 4.
		// Otherwise an ArgumentException is thrown.
		if (count % 4 > 0) throw new ArgumentException();
		int countInSide = count / 4;

		// offset skips points already in the list, such as the ellipse ring, so the rotation below
		// touches only this rectangle's points.
		int offset = positions.Count;
		// Corners run from (+w, -h) around to (-w, -h). The fifth entry repeats the first so that
		// side 4 can use rectPoints[i + 1].
		var rectPoints = new Vector3[]{
			new Vector3(halfWidth, -halfHeight, z),
			new Vector3(halfWidth, halfHeight, z),
			new Vector3(-halfWidth, halfHeight, z),
			new Vector3(-halfWidth, -halfHeight, z),
			new Vector3(halfWidth, -halfHeight, z)
		};
		// Parameters 0, 1/n, ..., (n-1)/n leave out 1, so each corner appears once. With count =
		// 80, n = 20 and the step is 0.05.
		double[] step = new double[countInSide];
		for (int i = 0; i < countInSide; i++)
		{
			step[i] = i * (1.0 / countInSide);
		}

		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < countInSide; j++)
			{
				positions.Add(LorsaRa.Math.LinearAlgebra.Geometry.Helper.LinePoint(step[j], rectPoints[i], rectPoints[i + 1] - rectPoints[i]));
			}
		}

		// Moves the first n/2 points, for example 10, from the front to the end, so the ring
		// starts at parameter 0.5 on the first side, (+w, 0) on the side x = +w, and keeps the
		// same winding.
		for (int i = 0; i < countInSide / 2; i++)
		{
			positions.Add(positions[i + offset]);
		}

		positions.RemoveRange(offset, countInSide / 2);
	}
	#endregion
}
