/*
 * Draws the 2D schema symbol of an antivibration coupling. Each CreateNode call first writes left
 * and right positions, both facing along E1, into the air input and output port data. It then
 * returns a group holding a border node and an outline-only rectangle.
 */
namespace LorsaRa.Products.HVAC.Components.AntivibrationCoupling
{
    using LorsaRa.Math.LinearAlgebra.Geometry.D2;
    using LorsaRa.Math.LinearAlgebra;
    using LorsaRa.Modelling.Scene.Nodes.D2;
    using System;
    using LorsaRa.Products;
    using Helper = LorsaRa.Products.Helper;

    public class SchemaSymbolFactory :
        LorsaRa.Products.SchemaSymbolFactory
    {
        public SchemaSymbolFactory(Specification specification)
            : base(specification)
        { 
        }

        protected override LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector2> CreateNode()
        {
            // Assumes coupling Data with a non-null Air.
            LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data data = Specification.Data as LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Data;

            // These writes replace any orientation already stored under the schema symbol key, so
            // repeated calls leave the same result.
            data.Air.InputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty]
                = new LorsaRa.Products.PortOrientation<Vector2>(
                    AlvoNor.Products.Helper.SymbolLeftPortPosition,
                    Vector2.E1);

            data.Air.OutputPortData.AditionalPortProperties[Helper.AppearanceSchemaSymbolPortDataProperty]
                = new LorsaRa.Products.PortOrientation<Vector2>(
                    AlvoNor.Products.Helper.SymbolRightPortPosition,
                    Vector2.E1);

            // The frame is half the symbol size wide and the full size high. For example, a size
            // of 20 gives a 10 by 20 rectangle, with border bounds of -5 and 5.
            double diameter = AlvoNor.Products.Helper.SymbolSize;
            double radius = diameter / 2;

            Rectangle rect = new Rectangle(new LorsaRa.Math.LinearAlgebra.Size2(radius, diameter));
            // Stroke mode draws only the outline and leaves the body unfilled.
            rect.Mode = LorsaRa.Math.LinearAlgebra.Geometry.GeometryWithBorderModes.Stroke;
            GeometryNode<Rectangle> backNode = new GeometryNode<Rectangle>(rect);
            // The border node comes first in the group, before the rectangle.
            return new GroupNode(new LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector2>[]
                {
                    AlvoNor.Products.Helper.CreateSymbolBorderNode(-radius/2,radius/2),
                    backNode
                });
        }
    }
}
