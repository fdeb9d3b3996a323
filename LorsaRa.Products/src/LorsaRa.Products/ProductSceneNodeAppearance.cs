using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.Specifications;

namespace LorsaRa.Products
{
    /// <summary>
    /// An appearance of a product shown as a scene: its 3D model (<see cref="Vector3"/>) or its
    /// schema symbol (<see cref="Vector2"/>), made by a factory of the product's specification.
    /// </summary>
    public class ProductSceneNodeAppearance<V> : SceneNodeAppearance<V>
        where V : struct, IVector<V, double>
    {
        #region Constructors

        public ProductSceneNodeAppearance(IProductAppearanceFactory factory, ISceneNode<V> sceneNode, object tag)
            : base(sceneNode, tag)
        {
            Factory = factory;
            Id = Guid.NewGuid();
        }

        #endregion

        #region Properties

        /// <summary>The factory that made the appearance.</summary>
        public IProductAppearanceFactory Factory { get; }

        /// <summary>True for the appearance shown when the product is shown without a choice.</summary>
        public bool IsDefault { get; set; }

        #endregion
    }
}
