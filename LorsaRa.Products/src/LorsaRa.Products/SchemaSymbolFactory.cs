using LorsaRa.Common.Collections;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.Specifications;

namespace LorsaRa.Products
{
    /// <summary>
    /// Base of the factories of the 2D schema symbols of products: a subclass draws the symbol
    /// from the specification's data (<see cref="CreateNode"/>).
    /// </summary>
    public abstract class SchemaSymbolFactory : IProductAppearanceFactory
    {
        #region Constructors

        protected SchemaSymbolFactory(ISpecification specification)
        {
            Specification = specification;
        }

        #endregion

        #region Properties

        /// <summary>The specification whose owner's symbol is drawn.</summary>
        public ISpecification Specification { get; }

        public object Tag => Helper.AppearanceTagSchemaSymbol;

        #endregion

        #region Methods

        /// <summary>The symbol, in the product's coordinates.</summary>
        protected abstract ISceneNode<Vector2> CreateNode();

        /// <summary>The name of the appearance.</summary>
        protected virtual IMultiCulture<string> CreateDefaultAppearanceName() => new ResourceValue<string>("AppearanceSchemaSymbol");

        /// <summary>The symbol, or null when the specification has no data.</summary>
        public ISceneNode<Vector2> CreateSceneNode() => Specification?.Data == null ? null : CreateNode();

        public IAppearance CreateAppearance()
        {
            var node = CreateSceneNode();
            return node == null ? null : new ProductSceneNodeAppearance<Vector2>(this, node, Tag) { Name = CreateDefaultAppearanceName() };
        }

        #endregion
    }
}
