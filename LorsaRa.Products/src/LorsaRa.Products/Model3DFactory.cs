using LorsaRa.Common.Colors;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.Specifications;

namespace LorsaRa.Products
{
    /// <summary>
    /// Base of the factories of the 3D models of products: a subclass builds the scene from the
    /// specification's data (<see cref="CreateNode"/>; a box of the owner's size by default) and
    /// may add dimensions to it.
    /// </summary>
    public abstract class Model3DFactory : IProductAppearanceFactory
    {
        #region Fields

        /// <summary>The material of the main bodies of the models.</summary>
        public static readonly SurfaceMaterial<Vector3> DefaultMainGeometryMaterial =
            new SurfaceMaterial<Vector3>(SurfaceModes.Fill, new ColorBrush(Colors.LightGray));

        #endregion

        #region Constructors

        /// <summary>
        /// A factory of the model of <paramref name="specification"/>'s owner; with
        /// <paramref name="addAsDefault"/> the model is the owner's default appearance. The base
        /// reads none of the further flags that subclasses name; they are taken as callers pass them.
        /// </summary>
        protected Model3DFactory(ISpecification specification, bool addAsDefault = false, bool hideBranchesByEmptyLineLength = false, bool useBoundingBoxSize = false,
            bool withOwnerProperties = false, bool createDefaultNode = false, bool doDisposeMode = false, bool fullyparametric = false, bool reverseShapeTriangleVertices = false)
        {
            Specification = specification;
            AddAsDefault = addAsDefault;
        }

        #endregion

        #region Properties

        /// <summary>The specification whose owner's model is made.</summary>
        public ISpecification Specification { get; }

        /// <summary>True when the model is the owner's default appearance.</summary>
        public bool AddAsDefault { get; }

        /// <summary>The material of the main bodies of the model.</summary>
        public virtual IMaterial<Vector3> MainGeometryMaterial => DefaultMainGeometryMaterial;

        public object Tag => Helper.AppearanceTag3DModel;

        #endregion

        #region Methods

        /// <summary>
        /// The scene of the model, in the product's coordinates (meters): by default a box of the
        /// owner's width, height and depth centred on the origin, or none when the owner has no size.
        /// </summary>
        protected virtual ISceneNode<Vector3> CreateNode()
        {
            var owner = Specification?.Owner;
            if (owner == null)
            {
                return null;
            }
            double width = owner.Width(), height = owner.Height(), depth = owner.Depth();
            if (!(width > 0) || !(height > 0) || !(depth > 0))
            {
                return null;
            }
            return new LorsaRa.Modelling.Scene.Nodes.D3.GroupNode(new Cuboid(width, height, depth).Node3D(MainGeometryMaterial));
        }

        /// <summary>Adds the dimension lines of the product to <paramref name="sceneNode"/>; none by default.</summary>
        public virtual void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
        }

        /// <summary>The model with its dimensions, or null when the specification has no data.</summary>
        public ISceneNode<Vector3> CreateSceneNode()
        {
            if (Specification?.Data == null)
            {
                return null;
            }
            var node = CreateNode();
            if (node != null)
            {
                AddDimensionsData(node);
            }
            return node;
        }

        public IAppearance CreateAppearance()
        {
            var node = CreateSceneNode();
            return node == null ? null : new ProductSceneNodeAppearance<Vector3>(this, node, Tag) { IsDefault = AddAsDefault };
        }

        #endregion
    }
}
