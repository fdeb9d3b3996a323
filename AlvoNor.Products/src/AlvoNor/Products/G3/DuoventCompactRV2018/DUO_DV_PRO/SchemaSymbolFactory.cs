/*
 * Draws the 2D schema symbol. It pins the input port to the symbol's left port position and the
 * output to the right, both with direction E1, and groups a border node with a filled rectangle.
 * Unlike the 3D factory, it ignores InputOutputSwapped.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.DUO_DV_PRO;

public class SchemaSymbolFactory : LorsaRa.Products.SchemaSymbolFactory
{
    #region Constructors

    public SchemaSymbolFactory(Specification specification)
        : base(specification)
    {
    }

    #endregion

    #region
    protected override ISceneNode<Vector2> CreateNode()
    {
        var data = Specification.Data as Data;
        // These port properties are set on every call to CreateNode, overwriting whatever
        // schema-symbol orientation the ports held before.
        data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<LorsaRa.Math.LinearAlgebra.Vector2>(Helper.SymbolLeftPortPosition, Vector2.E1);
        data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty] = new PortOrientation<LorsaRa.Math.LinearAlgebra.Vector2>(Helper.SymbolRightPortPosition, Vector2.E1);

        // With SymbolSize s, the rectangle is s/2 by s, for example 0.5 by 1 when s = 1, and the
        // border node receives -s/4 and s/4.
        double size = Helper.SymbolSize;
        double sizeSmall = size / 2;

        Rectangle rectangle = new Rectangle(new Size2(sizeSmall, size));
        rectangle.Mode = GeometryWithBorderModes.ForcedFill;
        GeometryNode<Rectangle> node = new GeometryNode<Rectangle>(rectangle);

        return new GroupNode(Helper.CreateSymbolBorderNode(-sizeSmall / 2, sizeSmall / 2), node);
    }
    #endregion
}
