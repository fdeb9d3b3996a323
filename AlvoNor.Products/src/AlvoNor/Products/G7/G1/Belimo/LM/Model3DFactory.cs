/*
 * Builds the LM actuator's 3D scene from its Shape as one group: a flat body box, an arm box
 * stacked on it, a hollow shaft tube and a small rotated plate. It also records a PortOrientation
 * of Zero and E2 on the shaft port each time it runs.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using static LorsaRa.Modelling.Scene.Nodes.Helper;

namespace AlvoNor.Products.G7.G1.Belimo.LM
{
	public class Model3DFactory : LorsaRa.Products.Model3DFactory
	{
		#region Constructor

		public Model3DFactory(Specification specification)
			: base(specification, true)
		{
		}

		#endregion

		#region Methods

		protected override ISceneNode<Vector3> CreateNode()
		{
			var d = Specification.Data as Data;
			var shape = d.ShapeDescription;
			d.ShaftPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
				new PortOrientation<Vector3>(Vector3.Zero, Vector3.E2);

			//Models main part of the actuator
			var mainCuboid = new Cuboid(shape.E, (shape.B * .3), shape.C);
			// With LM defaults, x = 0.158/2 − 0.022 = 0.057 and y is half of 0.0183. The body
			// therefore starts at y = 0 and extends D past the shaft axis at x = 0.
			mainCuboid.Transform(MatrixD3.Translation(new Vector3(shape.E / 2 - shape.D, mainCuboid.HalfSize.Height, 0)));

			//Models arm from the actuator
			var armCuboid = new Cuboid(shape.E / 2, (shape.B * .7), shape.C);
			// Its right end lands at E − D = 0.136, flush with the body, and it rests on top of
			// the body.
			armCuboid.Transform(MatrixD3
				.Translation(shape.E - shape.D - armCuboid.HalfSize.Width, mainCuboid.HalfSize.Height * 2 + armCuboid.HalfSize.Height, 0));

			//Models axis for the actuator
			var axisCylinder = new Cylinder(shape.D * .9, shape.A, true);
			// It is longer than the outer cylinder, so the subtraction cuts through both ends and
			// leaves a tube.
			var axisCylinderSubstraction = new Cylinder(shape.D * .8, axisCylinder.Height * 2, true);
			var axis = new CSGeometry(axisCylinder, axisCylinderSubstraction, CSGOperation.Substraction);
			axis.Transform(MatrixD3.Translation(0, axisCylinder.Height / 2, 0));

			var group = new GroupNode();
			group.Children.Add(Node3D(mainCuboid));
			group.Children.Add(Node3D(armCuboid));
			group.Children.Add(Node3D(axis));

			//Models thigs on the arm of actuator
			var armAddition = new Rectangle(new Size2(shape.D * 1.3, shape.D * 0.5), OriginLocation.Center, GeometryWithBorderModes.FilledAndBordered);
			// The rotations come before the translation, so the plate turns about its own centre.
			// It then rises to 0.7 × 0.047 ≈ 0.033.
			armAddition.Transform(MatrixD3.Rotation(Vector3.E1, System.Math.PI * .5));
			armAddition.Transform(MatrixD3.Rotation(Vector3.E2, System.Math.PI * .25));
			armAddition.Transform(MatrixD3.Translation(0, shape.A * .7, 0));
			group.Children.Add(Node3D(armAddition));

			return group;

		}

		#endregion
	}
}
