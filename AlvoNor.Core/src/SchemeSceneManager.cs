/*
 * Scene manager for 2D product schemes. The constructor sets the traversal predicates so that a
 * product-tagged node bounds traversal. The hierarchy override rewrites the node and box lists
 * before the base class builds from them, so that unit products are indexed through their children
 * rather than as one node.
 */
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Units;

namespace AlvoNor.Core;

public class SchemeSceneManager : SceneManager
{
    public SchemeSceneManager()
    {
        // start with neares Product to include all graphics
        NodeTranversalStartPredicate = n =>
        {
            // A node starts traversal when the lookup finds no product-tagged node for it, or
            // finds the node itself.
            var rootProductNode = LorsaRa.Common.Helper.FindParent(n, n2 => n2 is ISceneNode<Vector2> node && node.Tag is Product);
            return rootProductNode == null || rootProductNode == n;
        };
        
        // no farther traversion is needed
        NodeTranversalEndPredicate = n => n.Tag is Product;
    }

    protected override BoundingVolumeHierarchy<ISceneNode<Vector2>, Vector2> CreateBoundingVolumeHierarchy(IList<ISceneNode<Vector2>> nodes, IList<PointTuple<Vector2>> boundingBoxes)
    {
        for(var i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            var product = node.Tag as Product;
            if(product == null || product.Specification is not LorsaRa.Products.HVAC.Units.Specification)
            {
                continue;
            }
            
            // Both caller lists are edited in place and kept parallel. The unit is removed, and
            // each child with a global bounding box is inserted at the same index, so children A
            // then B end up in the order B, A.
            nodes.RemoveAt(i);
            boundingBoxes.RemoveAt(i);

            foreach(var child in node.Children)
            {
                var bb = child.GlobalBoundingBox;
                if (bb != null)
                {
                    nodes.Insert(i, child);
                    boundingBoxes.Insert(i, new PointTuple<Vector2>(bb.MinCorner, bb.MaxCorner));
                }
            }
        }
        return base.CreateBoundingVolumeHierarchy(nodes, boundingBoxes);
    }
}
