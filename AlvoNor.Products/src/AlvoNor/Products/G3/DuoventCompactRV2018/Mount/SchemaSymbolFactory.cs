using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.Mount
{
    /// <summary>
    /// Represents the factory that constructs the schema symbol of the mount.
    /// </summary>
    public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the SchemaSymbolFactory class.
        /// </summary>
        /// <param name="specification">The specification that owns the schema.</param>
        public SchemaSymbolFactory(Specification specification)
            : base(specification)
        {
        }

        /// <summary>
        /// Creates the Node instance that represents the mount in 2D.
        /// </summary>
        /// <returns>An instance of ISceneNode. The type of this instance is IGroupNode.</returns>
        protected override LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector2> CreateNode()
        {
            // Port symbol positions are reset on every rebuild; input sits at the left, output at
            // the right, both pointing along +X.
            var data = Specification.Data as Data;

            (data.Air.InputPortData.AditionalPortProperties)[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<LorsaRa.Math.LinearAlgebra.Vector2>(Helper.SymbolLeftPortPosition, LorsaRa.Math.LinearAlgebra.Vector2.E1);
            (data.Air.OutputPortData.AditionalPortProperties)[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<LorsaRa.Math.LinearAlgebra.Vector2>(Helper.SymbolRightPortPosition, LorsaRa.Math.LinearAlgebra.Vector2.E1);

            double size = Helper.SymbolSize;

            double hSize = size / 2;

            // The rectangle is half as wide as it is tall, and the border spans -hSize/2 to
            // hSize/2 so it matches that width.
            var rect = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle(new LorsaRa.Math.LinearAlgebra.Size2(hSize, size))
            {
                Mode = LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes.Filled
            };
            var rectangleNode = new LorsaRa.Modelling.Scene.Nodes.D2.GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle>(rect);

            return new LorsaRa.Modelling.Scene.Nodes.D2.GroupNode(Helper.CreateSymbolBorderNode(-hSize / 2, hSize / 2), rectangleNode);
        }
        #endregion
    }
}
