/*
 * Builds the NF actuator's 3D scene as one F by B by G box with a short shaft cylinder on top. It
 * also records a PortOrientation of Zero and E2 on the shaft port.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using static LorsaRa.Modelling.Scene.Nodes.Helper;

namespace AlvoNor.Products.G7.G1.Belimo.NF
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

			var mainCuboid = new Cuboid(shape.F, shape.B, shape.G);
			// With NF defaults, x = 0.081 − 0.032 = 0.049 and y = 0.030, so the box rests on y = 0
			// and extends D past the shaft axis.
			mainCuboid.Transform(MatrixD3.Translation(mainCuboid.HalfSize.Width - shape.D, mainCuboid.HalfSize.Height, 0));

			var axisCylinder = new Cylinder(shape.D * 0.75, 20.5 / 1000, true);
			// The shaft has a fixed length of 0.0205, and lifting it by 0.060 plus half that
			// length seats it on the box top.
			axisCylinder.Transform(MatrixD3.Translation(0, mainCuboid.HalfSize.Height * 2 + axisCylinder.Height / 2, 0));

			var group = new GroupNode();
			group.Children.Add(Node3D(mainCuboid));
			group.Children.Add(Node3D(axisCylinder));

			return group;
		}

		#endregion
	}
}
