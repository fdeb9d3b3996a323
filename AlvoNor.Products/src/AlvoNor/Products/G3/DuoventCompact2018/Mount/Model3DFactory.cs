/*
 * Builds the 3D scene for the mount. The scene is a thin flange plate at one end of a casing mesh,
 * joined in a group node. CreateNode reads lengths "H", "E" and "D" from the shape description. It
 * reads the owner's type string to choose the port up-vector (contains "-V-") and the casing
 * profile (ends in "OUT" or "OUT-BV"). It also writes 3D port orientations into both air ports.
 * AddDimensionsData dimensions only the port on the flange side, plus the bounding box. Both
 * methods dereference the cast specification data without a null check.
 */
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.Specifications;
using LorsaRa.Products;
using System.Collections.Generic;
using System.Linq;
using System;
using static AlvoNor.Products.Helper;

namespace AlvoNor.Products.G3.DuoventCompact2018.Mount
{
	public class Model3DFactory : LorsaRa.Products.Model3DFactory
	{
		public Model3DFactory(Specification specification) : base(specification, true)
		{
		}

		public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
		{
			base.AddDimensionsData(sceneNode);

			var data = this.Specification.Data as Data;

			List<IDimensionData<Vector3>> dimensions = new List<IDimensionData<Vector3>>();

            PortDimensionData[] portDimensionData;
            // The flange sits at negative z like the output port, and swapping rotates it to
            // positive z where the input port is. So the single dimensioned port is always the one
            // at the flange.
            if (data.InputOutputSwapped == false)
            {
                portDimensionData = new PortDimensionData[]
                {
                        new PortDimensionData(data.Air.OutputPortData.Region, data.Air.OutputPortData.PortOrientation()),
                };
            }
            else
            {
                portDimensionData = new PortDimensionData[]
                {
                        new PortDimensionData(data.Air.InputPortData.Region, data.Air.InputPortData.PortOrientation()),
                };
            }
            Helper.AddPortsDimensionsData(dimensions, portDimensionData, ValueDelegate, EllipseValueDelegate, ValueDelegate, null);

            // Runs after the port entries are added, so the list handed to the node holds both
            // kinds.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensions, false, false, true);


            sceneNode.SetDimensionData(dimensions);
        }


        protected override ISceneNode<Vector3> CreateNode()
		{
			var data = this.Specification.Data as Data;
			var shape = data.ShapeDescription;
			// H is the casing length along z, E its width along x, D its height along y; the
			// flange uses the same width and height.
			double length = shape["H"];
			double frontWidth = shape["E"];
			double flangeWidth = shape["D"];

            double flangeDepth = 0.005;

            var specification = this.Specification;
            var owner = specification?.Owner;
            var type = owner?.Type?.Current;
            // A null type makes both flags false, giving the E2 up-vector and the horizontal
            // casing profile.
            bool isVerticalOrientation = type != null && type.Contains("-V-");
            bool isLengthCasing = type != null && (type.EndsWith("OUT") || type.EndsWith("OUT-BV"));

			// Ports sit at ±length/2 on z, e.g. H = 0.4 puts the input at z = +0.2 and the output
			// at z = -0.2. Both face -E3; only the up-vector differs, E1 for vertical types and E2
			// otherwise.
			if (isVerticalOrientation)
			{
				data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, +length / 2), Vector3.E3Negated, Vector3.E1);
				data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -length / 2), Vector3.E3Negated, Vector3.E1);
            }
            else
            {
				data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, +length / 2), Vector3.E3Negated, Vector3.E2);
				data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, -length / 2), Vector3.E3Negated, Vector3.E2);
			}

            // The shift of -(length + flangeDepth)/2 moves the flange to the output end; with H =
            // 0.4 it is -0.2025.
            var flange = CreateFlangeNode(frontWidth, flangeWidth, 0.020, flangeDepth).Node3D(null);
			flange.Transform(MatrixD3.Translation(0, 0, -(length + flangeDepth) / 2));

			PolygonMesh verticalCasing;
			// Despite the variable name, either profile ends up in verticalCasing. Types ending in
			// OUT or OUT-BV get the full-height profile.
			if (isLengthCasing)
			{
				verticalCasing = GenerateVerticalCasing(frontWidth, flangeWidth, length);
			}
			else
			{
				verticalCasing = GenerateHorizontalCasing(frontWidth, flangeWidth, length);
			}

            var casing = verticalCasing.Node3D(null);
            // Only the casing joins the bounding-box group; the flange does not.
            casing.SetBoundingBoxDimesionsGroup(BoundingBoxGroup);

            // A half turn about E2 maps (x, y, z) to (-x, y, -z). This moves the flange to the
            // input end, while the port orientations set above stay as they are.
            if (data.InputOutputSwapped)
			{
				// Nem swappolunk a portokat, de a rajtuk átáramló levegőt igen :)
				var t = MatrixD3.Rotation(Vector3.E2, Math.PI);
				flange.Transform(t);
				casing.Transform(t);
            }

            return new GroupNode(flange, casing);
        }

		/// <summary>
		/// The side profile in the x = 0 plane runs from (0,0,0) up to height, full depth along the
		/// top, and back down to depth/10 at the bottom. It is copied to x = -width. Four faces are
		/// built: the two profiles (the second wound in reverse so it faces the other way), the top
		/// strip and the bottom strip.
		/// </summary>
		private static PolygonMesh GenerateVerticalCasing(double width, double height, double depth)
		{
			var vertices = new List<Vector3>();
			var polygons = new List<IndexPolygon>();

			vertices.Add(new Vector3(0, 0, 0));
			vertices.Add(new Vector3(0, height, 0));
			vertices.Add(new Vector3(0, height, depth));
			vertices.Add(new Vector3(0, 0, depth / 10));

			vertices.Add(new Vector3(-width, 0, 0));
			vertices.Add(new Vector3(-width, height, 0));
			vertices.Add(new Vector3(-width, height, depth));
			vertices.Add(new Vector3(-width, 0, depth / 10));

			polygons.Add(new IndexPolygon(0, 1, 2, 3));
			polygons.Add(new IndexPolygon(7, 6, 5, 4));
			polygons.Add(new IndexPolygon(1, 5, 6, 2));
			polygons.Add(new IndexPolygon(0, 3, 7, 4));

			// Centres the box: e.g. width 0.6 moves x from [-0.6, 0] to [-0.3, 0.3], and y and z
			// likewise.
			MatrixD3.Translation(width / 2, -height / 2, -depth / 2).TransformPoints(vertices);

			return new PolygonMesh(vertices, polygons);
		}

		/// <summary>
		/// The six-point profile keeps full height to depth/2, then slopes to 0.65·height at full
		/// depth, drops to 0.5·height, and closes back through depth/10 at the bottom. For height
		/// 0.4 the far-end points are y = 0.26 and y = 0.20. Strips join the profiles along edges
		/// 1-2, 2-3, 3-4 and 0-5.
		/// </summary>
		private static PolygonMesh GenerateHorizontalCasing(double width, double height, double depth)
		{
			var vertices = new List<Vector3>();
			var polygons = new List<IndexPolygon>();

            vertices.Add(new Vector3(0, 0, 0));
            vertices.Add(new Vector3(0, height, 0));
            vertices.Add(new Vector3(0, height, depth / 2));            
            vertices.Add(new Vector3(0, (height * 0.65), depth));
			vertices.Add(new Vector3(0, (height * 0.50), depth));
			vertices.Add(new Vector3(0, 0, depth / 10));

            vertices.Add(new Vector3(-width, 0, 0));
            vertices.Add(new Vector3(-width, height, 0));
            vertices.Add(new Vector3(-width, height, depth / 2));            
            vertices.Add(new Vector3(-width, (height * 0.65), depth));
			vertices.Add(new Vector3(-width, (height * 0.50), depth));
			vertices.Add(new Vector3(-width, 0, depth / 10));

            polygons.Add(new IndexPolygon(0, 1, 2,	3,4,5));
			polygons.Add(new IndexPolygon(11, 10, 9, 8, 7, 6));
			polygons.Add(new IndexPolygon(1, 7, 8, 2));
			polygons.Add(new IndexPolygon(2, 8, 9, 3));
			polygons.Add(new IndexPolygon(3, 9, 10, 4));
			polygons.Add(new IndexPolygon(0, 5, 11, 6));

            MatrixD3.Translation(width / 2, -height / 2, -depth / 2).TransformPoints(vertices);

			return new PolygonMesh(vertices, polygons);
		}
	}
}
