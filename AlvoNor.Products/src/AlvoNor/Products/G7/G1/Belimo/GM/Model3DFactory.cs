/*
 * Links the GM specification to the base 3D factory. It overrides no node creation, so the model
 * comes entirely from the base class.
 */
namespace AlvoNor.Products.G7.G1.Belimo.GM
{
    using LorsaRa.Math.LinearAlgebra;
    using LorsaRa.Math.LinearAlgebra.Geometry.D3;
    using LorsaRa.Modelling.Scene.Nodes;
    using LorsaRa.Modelling.Scene.Nodes.D3;
    using LorsaRa.Products;

    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification, true) {}
    }
}
