/*
 * Builds small trees of group and geometry nodes and checks how the scene graph behaves.
 * Transformations compose from leaf to root into world coordinates, and bounding boxes contain
 * their children and can leave hidden ones out. Traversal runs parents first and can be filtered
 * by type or layer. A hidden layer hides the nodes below it, and picking stops at nodes chosen by
 * the scene manager's predicate. Further checks cover cloning, searching up for a tagged ancestor,
 * converting a 2D schema into 3D, and refusing cycles in the tree.
 */
using System;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;

namespace LorsaRa.Modelling.Tests
{
    public class SceneGraphTests
    {
        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // Uses a tolerance of 1e-9 because the quarter turns leave rounding in the results.
            Assert.True(expected.Equals(actual, 1e-9), $"expected {expected}, got {actual}");
        }

        [Fact]
        public void TransformationsComposeDownTheTreeToWorldCoordinates()
        {
            var leaf = new Cuboid(new Size3(2, 2, 2)).Node3D();
            var inner = new GroupNode(leaf);
            var root = new GroupNode(inner);
            root.Transform(MatrixD3.Translation(10, 0, 0));
            inner.Transform(MatrixD3.Rotation(Vector3.E3, System.Math.PI / 2));
            // Traced for the leaf's origin: its own shift gives (1,0,0). The group's quarter turn
            // about E3 gives (0,1,0), and the root's shift gives (10,1,0).
            leaf.Transform(MatrixD3.Translation(1, 0, 0));

            // The leaf's own shift, then the quarter turn of its group, then the root's shift.
            AssertNear(new Vector3(10, 1, 0), leaf.GlobalTransformation.TransformPoint(Vector3.Zero));
            // A 2-unit cube centred on (10,1,0) reaches one unit each way, which gives (9,0,-1) to
            // (11,2,1).
            var box = leaf.GlobalBoundingBox;
            AssertNear(new Vector3(9, 0, -1), box.MinCorner);
            AssertNear(new Vector3(11, 2, 1), box.MaxCorner);

            // Moving the node to another parent changes its world placement with it.
            root.Children.Add(leaf);
            // A node has one parent, so adding it to root takes it out of inner.
            Assert.Same(root, leaf.Parent);
            Assert.Empty(inner.Children);
            // Without the quarter turn, the leaf's shift and the root's shift add up to (11,0,0).
            AssertNear(new Vector3(11, 0, 0), leaf.GlobalTransformation.TransformPoint(Vector3.Zero));
        }

        [Fact]
        public void GroupBoundingBoxHoldsItsChildren()
        {
            var a = new Cuboid(new Size3(1, 1, 1)).Node3D();
            var b = new Cuboid(new Size3(2, 4, 2)).Node3D();
            b.Transform(MatrixD3.Translation(5, 0, 0));
            var group = new GroupNode(a, b);
            group.Transform(MatrixD3.Translation(0, 0, 3));

            // a spans ±0.5. b spans 4 to 6, -2 to 2 and -1 to 1 after its shift. Their union moved
            // by the group's z shift of 3 is (-0.5,-2,2) to (6,2,4), so the group's own
            // transformation is included.
            var box = group.BoundingBox;
            AssertNear(new Vector3(-0.5, -2, 2), box.MinCorner);
            AssertNear(new Vector3(6, 2, 4), box.MaxCorner);
            foreach (var child in group.Children)
            {
                foreach (var corner in child.GlobalBoundingBox.Corners)
                {
                    Assert.True(box.Contains(corner));
                }
            }

            // An empty group has no box, and a hidden child is left out of the visible box only.
            Assert.Null(new GroupNode().BoundingBox);
            b.IsEnabled = false;
            // The plain box still holds the disabled b.
            AssertNear(new Vector3(6, 2, 4), group.GlobalBoundingBox.MaxCorner);
            // The visible box falls back to a alone: 0.5 on each side, plus 3 in z.
            AssertNear(new Vector3(0.5, 0.5, 3.5), group.VisibleGlobalBoundingBox.MaxCorner);
        }

        [Fact]
        public void NodesAreFoundAndVisitedByLayerAndType()
        {
            var hidden = new SceneNodeLayer(Guid.NewGuid(), "Hidden", isVisible: false);
            var text = new TextNode("label", new Scene.Materials.TextMaterial<Vector3>("Arial", 9));
            var boxNode = new Cuboid(new Size3(1, 1, 1)).Node3D();
            var hiddenBox = new Cuboid(new Size3(1, 1, 1)).Node3D();
            hiddenBox.Layer = hidden;
            var underHidden = new Cuboid(new Size3(1, 1, 1)).Node3D();
            var hiddenGroup = new GroupNode(underHidden) { Layer = hidden };
            // The tree has 7 nodes: root, boxNode, the inner group with text and hiddenBox, and
            // hiddenGroup with underHidden.
            var root = new GroupNode(boxNode, new GroupNode(text, hiddenBox), hiddenGroup);

            // Parents come before their children, in the order the children were added.
            var all = root.ThisAndAllChildren().ToList();
            Assert.Equal(7, all.Count);
            Assert.Same(root, all[0]);
            Assert.True(all.IndexOf(text) < all.IndexOf(hiddenBox));

            // Text nodes are not geometry nodes, so only the three cuboids remain, in depth-first
            // parent-first order.
            Assert.Equal(new ISceneNode<Vector3>[] { boxNode, hiddenBox, underHidden }, root.ThisAndAllChildren().OfType<IGeometryNode<Vector3>>());
            // InLayer finds only nodes whose own layer is hidden. underHidden has no layer of its
            // own and is not listed.
            Assert.Equal(new ISceneNode<Vector3>[] { hiddenBox, hiddenGroup }, root.InLayer(hidden));

            // A node under a hidden layer is hidden too, and shows again with its layer.
            Assert.False(underHidden.IsVisibleInStructure());
            Assert.True(boxNode.IsVisibleInStructure());
            hidden.IsVisible = true;
            Assert.True(underHidden.IsVisibleInStructure());
        }

        [Fact]
        public void PickingStopsWhereTheSceneManagerSays()
        {
            var part = new Cuboid(new Size3(1, 1, 1)).Node3D();
            var product = new GroupNode(part) { Tag = "product" };
            var other = new Cuboid(new Size3(1, 1, 1)).Node3D();
            other.Transform(MatrixD3.Translation(5, 0, 0));
            var manager = new Scene.D3.SceneManager { Scene = new GroupNode(product, other) };
            // Picking does not descend below a node whose tag is a string.
            manager.NodeTranversalEndPredicate = n => n.Tag is string;

            // Picking does not go below the tagged group: its part is not a candidate.
            Assert.Equal(new ISceneNode<Vector3>[] { manager.Scene, product }, manager.HitTest(Vector3.Zero).OrderBy(n => n == product ? 1 : 0));
            // The filter keeps only geometry nodes, so the group containing other is not returned.
            Assert.Equal(new[] { other }, manager.HitTest(new Vector3(5, 0, 0), n => n is IGeometryNode<Vector3>));
            // A point away from both cubes hits nothing.
            Assert.Empty(manager.HitTest(new Vector3(50, 0, 0)));
        }

        [Fact]
        public void ACopyOfATreeKeepsItsShapeButNotItsParent()
        {
            var leaf = new Cuboid(new Size3(1, 1, 1)).Node3D();
            leaf.Transform(MatrixD3.Translation(1, 2, 3));
            leaf.Tag = "leaf";
            var root = new GroupNode(leaf);

            var copy = (GroupNode)root.Clone(new SceneNodeCloningContext(false, false, 0));
            var leafCopy = Assert.IsType<Scene.Nodes.D3.GeometryNode<Cuboid>>(Assert.Single(copy.Children));
            Assert.NotSame(leaf, leafCopy);
            // The copy is a new object but keeps the Id and the Tag.
            Assert.Equal(leaf.Id, leafCopy.Id);
            Assert.Equal("leaf", leafCopy.Tag);
            AssertNear(new Vector3(1, 2, 3), leafCopy.GlobalTransformation.TransformPoint(Vector3.Zero));

            // The copy's transformation is its own.
            leafCopy.Transform(MatrixD3.Translation(1, 0, 0));
            // The original is unchanged after the copy was moved, so the two do not share a
            // transformation.
            AssertNear(new Vector3(1, 2, 3), leaf.GlobalTransformation.TransformPoint(Vector3.Zero));
        }

        [Fact]
        public void PickingStartsAtTheNearestTaggedAncestor()
        {
            var leaf = new GroupNode();
            var product = new GroupNode(leaf) { Tag = "product" };
            var root = new GroupNode(product) { Tag = "project" };

            // Search starts with the node itself: root finds itself, while the untagged leaf finds
            // product.
            Assert.Same(product, leaf.FindParent(n => (n as ISceneNode<Vector3>)?.Tag != null));
            Assert.Same(root, root.FindParent(n => (n as ISceneNode<Vector3>)?.Tag != null));
            // No ancestor has an int tag, so the result is null.
            Assert.Null(leaf.FindParent(n => (n as ISceneNode<Vector3>)?.Tag is int));
        }

        [Fact]
        public void ASchemaCopiedInto3DKeepsItsPlaceInThePlaneZ0()
        {
            // A 2 by 1 rectangle centred on the origin and moved by (3,1) spans (2,0.5) to
            // (4,1.5). In 3D the same span is expected with z = 0.
            var rectangle = new Math.LinearAlgebra.Geometry.D2.Rectangle(new Size2(2, 1)).Node2D();
            rectangle.Transform(MatrixD2.Translation(3, 1));
            rectangle.Tag = "box";
            var line = new Math.LinearAlgebra.Geometry.D2.Polyline(new[] { new Vector2(0, 0), new Vector2(1, 1) }).Node2D();
            var schema = new Scene.Nodes.D2.GroupNode(rectangle, line);

            var copy = schema.ConvertTo3D();
            Assert.Equal(2, copy.Children.Count);
            var box = (IGeometryNode<Vector3>)copy.Children[0];
            Assert.Equal("box", box.Tag);
            Assert.IsType<PolygonMesh>(box.Geometry);
            AssertNear(new Vector3(2, 0.5, 0), box.GlobalBoundingBox.MinCorner);
            AssertNear(new Vector3(4, 1.5, 0), box.GlobalBoundingBox.MaxCorner);
            // Boxes of 3D nodes are 3D boxes, and so are their clones.
            Assert.IsType<BoundingBox>(box.GlobalBoundingBox.Clone());
            // The 2D polyline becomes a polyline mesh whose last point (1,1) gets z = 0.
            var polyline = Assert.IsType<PolylineMesh>(((IGeometryNode<Vector3>)copy.Children[1]).Geometry);
            AssertNear(new Vector3(1, 1, 0), polyline.Points.Last());
        }

        [Fact]
        public void ANodeCannotBecomeItsOwnDescendant()
        {
            var child = new GroupNode();
            var parent = new GroupNode(child);
            // Adding a node under its own child, or under itself, would make a cycle and throws.
            Assert.Throws<InvalidOperationException>(() => child.Children.Add(parent));
            Assert.Throws<InvalidOperationException>(() => parent.Children.Add(parent));
        }
    }
}
