using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using Specification = AlvoNor.Products.G7.G1.Belimo.SF.Specification;

namespace AlvoNor.Products.G7.G1.Belimo.SF;

/// <summary>
/// Model3D Factory for Specification product
/// </summary>
public class Model3DFactory : LorsaRa.Products.Model3DFactory
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Model3DFactory"/> class.
    /// </summary>
    /// <param name="specification">ProductItem Specification</param>
    public Model3DFactory(Specification specification) : base(specification, true)
    {
    }
}
