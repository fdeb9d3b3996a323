/*
 * Builds the roof's 3D scene node from the roof data's shape: a flat rectangle P wide and N deep,
 * rotated, tilted slightly and lifted to height R. The constructor passes the roof specification
 * to the base factory. CreateNode then reads Specification.Data back and casts it to this
 * namespace's roof Data, so the specification has to carry that type or the cast throws.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes.D3;
using AlvoNor.Products.G3.LORVILIA.Roof;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components.Roof;
using HVAC_Roof = AlvoNor.Products.G3.LORVILIA.Roof;

namespace AlvoNor.Products.G3.LORVILIA.Roof
{
    /// <summary>
    /// Factory to create 3D model of the roof of the recovery unit.
    /// </summary>
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="specification">Specification of the roof with the data.</param>
        public Model3DFactory(HVAC_Roof.Specification specification) : base(specification, true)
        {
        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            Data data = (Data)Specification.Data;
            var shape = data.ShapeDescription;

            // The mount port orientation is set before the shape check, so data without a shape
            // still gets a port at the origin pointing along E2.
            data.MountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(Vector3.Zero, Vector3.E2);

            GroupNode node = new GroupNode();
            // With no shape the empty group is returned, and the model has no geometry.
            if (shape != null)
            {
                // The rectangle is centred on the origin, so the rotations that follow pivot about
                // its centre.
                Rectangle rectangle = new Rectangle(new Size2(shape.P, shape.N), OriginLocation.CenterCenter, GeometryWithBorderModes.None);

                rectangle.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(Vector3.E1, System.Math.PI / -2));

                GeometryNode<Rectangle> roof = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(rectangle, null);

                // PI/40 is a 4.5 degree tilt about E3. It is applied before the translation, so it
                // pivots about the rectangle's centre and not about a point R below it.
                roof.Transform(MatrixD3.Rotation(Vector3.E3,(System.Math.PI / 40)));
                // The lift by R comes last, so the height itself is not rotated.
                roof.Transform(MatrixD3.Translation(0, shape.R, 0));

                node.Children.Add(roof);
            }

            return node;
        }
    }
}
