using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Modelling.Scene
{
    /// <summary>
    /// A change of one node of a scene.
    /// </summary>
    public class SceneChangedEventArgs<V> : EventArgs
        where V : struct, IVector<V, double>
    {
        /// <summary>Creates the event data.</summary>
        public SceneChangedEventArgs(ISceneNode<V> node, System.ComponentModel.PropertyChangedEventArgs args)
        {
            Node = node;
            Args = args;
        }

        /// <summary>The node that changed.</summary>
        public ISceneNode<V> Node { get; }

        /// <summary>What changed.</summary>
        public System.ComponentModel.PropertyChangedEventArgs Args { get; }
    }

    /// <summary>
    /// Holds a scene (its root node), follows the changes of all its nodes, and knows which nodes
    /// are highlighted or selected and which can be picked.
    /// </summary>
    public class SceneManager<V> : NotifyPropertyChange
        where V : struct, IVector<V, double>
    {
        private ISceneNode<V> _scene;
        private readonly HashSet<ISceneNode<V>> _watched = new HashSet<ISceneNode<V>>();

        /// <summary>Raised when any node of the scene changes (the scene itself included).</summary>
        public event EventHandler<SceneChangedEventArgs<V>> SceneChanged;

        /// <summary>The root node of the scene.</summary>
        public ISceneNode<V> Scene
        {
            get { return _scene; }
            set
            {
                var old = _scene;
                if (SetValue(nameof(Scene), !Equals(old, value), value, ref _scene, false))
                {
                    Unwatch(old);
                    Watch(value);
                    SceneChanged?.Invoke(this, new SceneChangedEventArgs<V>(value, new System.ComponentModel.PropertyChangedEventArgs(nameof(Scene))));
                }
            }
        }

        /// <summary>The highlighted nodes (e.g. under the mouse).</summary>
        public ObservableCollection<ISceneNode<V>> HighlightedNodes { get; } = new ObservableCollection<ISceneNode<V>>();

        /// <summary>The selected nodes.</summary>
        public ObservableCollection<ISceneNode<V>> SelectedNodes { get; } = new ObservableCollection<ISceneNode<V>>();

        /// <summary>
        /// Where picking starts: the nodes for which it is true are candidates (null: every node).
        /// </summary>
        public Func<ISceneNode<V>, bool> NodeTranversalStartPredicate { get; set; }

        /// <summary>
        /// Where picking stops going down: the children of nodes for which it is true are not
        /// candidates (null: it goes down to the leaves).
        /// </summary>
        public Func<ISceneNode<V>, bool> NodeTranversalEndPredicate { get; set; }

        /// <summary>
        /// The nodes that can be picked: visible nodes with a box, from where
        /// <see cref="NodeTranversalStartPredicate"/> holds down to where
        /// <see cref="NodeTranversalEndPredicate"/> holds.
        /// </summary>
        public IList<ISceneNode<V>> PickableNodes(Predicate<ISceneNode<V>> filter = null)
        {
            var result = new List<ISceneNode<V>>();
            if (Scene != null)
            {
                Collect(Scene, filter, result);
            }
            return result;
        }

        /// <summary>The hierarchy of the boxes of the pickable nodes.</summary>
        public BoundingVolumeHierarchy<ISceneNode<V>, V> GetBoundingVolumeHierarchy(Predicate<ISceneNode<V>> filter = null)
        {
            var nodes = PickableNodes(filter);
            var boxes = nodes.Select(n => n.GlobalBoundingBox).Select(b => new PointTuple<V>(b.MinCorner, b.MaxCorner)).ToList();
            return CreateBoundingVolumeHierarchy(nodes, boxes);
        }

        /// <summary>The pickable nodes whose box holds <paramref name="point"/> (world coordinates), the smallest box first.</summary>
        public IEnumerable<ISceneNode<V>> HitTest(V point, Predicate<ISceneNode<V>> filter = null)
        {
            return GetBoundingVolumeHierarchy(filter).Find(point);
        }

        /// <summary>
        /// Builds the hierarchy of the boxes (min and max corners) of the nodes; nodes and boxes
        /// go by the same index. Subclasses may change the lists first.
        /// </summary>
        protected virtual BoundingVolumeHierarchy<ISceneNode<V>, V> CreateBoundingVolumeHierarchy(IList<ISceneNode<V>> nodes, IList<PointTuple<V>> boundingBoxes)
        {
            return new BoundingVolumeHierarchy<ISceneNode<V>, V>(nodes, boundingBoxes);
        }

        private void Collect(ISceneNode<V> node, Predicate<ISceneNode<V>> filter, List<ISceneNode<V>> result)
        {
            if (!node.IsEnabled || (node.Layer != null && !node.Layer.IsVisible))
            {
                return;
            }
            var isCandidate = NodeTranversalStartPredicate == null || NodeTranversalStartPredicate(node);
            if (isCandidate && (filter == null || filter(node)) && node.GlobalBoundingBox != null)
            {
                result.Add(node);
            }
            if (NodeTranversalEndPredicate != null && NodeTranversalEndPredicate(node))
            {
                return;
            }
            foreach (var child in node.Children)
            {
                Collect(child, filter, result);
            }
        }

        private void Watch(ISceneNode<V> node)
        {
            if (node == null || !_watched.Add(node))
            {
                return;
            }
            node.PropertyChanged += OnNodePropertyChanged;
            node.Children.CollectionChanged += OnChildrenChanged;
            foreach (var child in node.Children)
            {
                Watch(child);
            }
        }

        private void Unwatch(ISceneNode<V> node)
        {
            if (node == null || !_watched.Remove(node))
            {
                return;
            }
            node.PropertyChanged -= OnNodePropertyChanged;
            node.Children.CollectionChanged -= OnChildrenChanged;
            foreach (var child in node.Children)
            {
                Unwatch(child);
            }
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var owner = (sender as SceneNodeCollection<V>)?.Owner;
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var watched in _watched.Where(n => n != Scene && n.Root() != Scene).ToList())
                {
                    Unwatch(watched);
                }
            }
            foreach (ISceneNode<V> old in e.OldItems ?? new ISceneNode<V>[0])
            {
                Unwatch(old);
            }
            foreach (ISceneNode<V> added in e.NewItems ?? new ISceneNode<V>[0])
            {
                Watch(added);
            }
            SceneChanged?.Invoke(this, new SceneChangedEventArgs<V>(owner, new System.ComponentModel.PropertyChangedEventArgs(nameof(ISceneNode<V>.Children))));
        }

        private void OnNodePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SceneChanged?.Invoke(this, new SceneChangedEventArgs<V>(sender as ISceneNode<V>, e));
        }
    }

    /// <summary>
    /// Items with axis-aligned boxes in a binary tree of boxes, to find quickly the items at a
    /// point or in a box.
    /// </summary>
    public class BoundingVolumeHierarchy<TItem, V>
        where V : struct, IVector<V, double>
    {
        private readonly Node _root;

        /// <summary>
        /// Builds the tree of <paramref name="items"/> with their boxes (min and max corners, by
        /// the same index).
        /// </summary>
        public BoundingVolumeHierarchy(IList<TItem> items, IList<PointTuple<V>> boundingBoxes)
        {
            if (items.Count != boundingBoxes.Count)
            {
                throw new ArgumentException("Every item needs one box.", nameof(boundingBoxes));
            }
            var leaves = new List<Node>(items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                leaves.Add(new Node(items[i], new BoundingBox<V>(new[] { boundingBoxes[i].Point1, boundingBoxes[i].Point2 })));
            }
            _root = Build(leaves);
        }

        /// <summary>The number of items.</summary>
        public int Count => _root == null ? 0 : CountLeaves(_root);

        /// <summary>The items whose box holds <paramref name="point"/>, the smallest box first.</summary>
        public IEnumerable<TItem> Find(V point)
        {
            return Leaves(b => b.Contains(point));
        }

        /// <summary>The items whose box overlaps <paramref name="box"/>, the smallest box first.</summary>
        public IEnumerable<TItem> Find(IBoundingBox<V> box)
        {
            return Leaves(b => b.Intersects(box));
        }

        private IEnumerable<TItem> Leaves(Func<IBoundingBox<V>, bool> test)
        {
            var found = new List<Node>();
            var stack = new Stack<Node>();
            if (_root != null)
            {
                stack.Push(_root);
            }
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                if (!test(node.Box))
                {
                    continue;
                }
                if (node.IsLeaf)
                {
                    found.Add(node);
                }
                else
                {
                    stack.Push(node.Left);
                    stack.Push(node.Right);
                }
            }
            return found.OrderBy(n => Volume(n.Box)).Select(n => n.Item);
        }

        private static Node Build(List<Node> nodes)
        {
            if (nodes.Count == 0)
            {
                return null;
            }
            if (nodes.Count == 1)
            {
                return nodes[0];
            }
            var box = new BoundingBox<V>();
            foreach (var n in nodes)
            {
                box.Include(n.Box);
            }
            var size = box.Size;
            var axis = 0;
            for (int i = 1; i < size.Dimension; i++)
            {
                if (size[i] > size[axis])
                {
                    axis = i;
                }
            }
            var sorted = nodes.OrderBy(n => n.Box.Position[axis]).ToList();
            var half = sorted.Count / 2;
            return new Node(Build(sorted.GetRange(0, half)), Build(sorted.GetRange(half, sorted.Count - half)), box);
        }

        private static double Volume(IBoundingBox<V> box)
        {
            var size = box.Size;
            double volume = 1;
            for (int i = 0; i < size.Dimension; i++)
            {
                volume *= size[i];
            }
            return volume;
        }

        private static int CountLeaves(Node node)
        {
            return node.IsLeaf ? 1 : CountLeaves(node.Left) + CountLeaves(node.Right);
        }

        private sealed class Node
        {
            public Node(TItem item, IBoundingBox<V> box)
            {
                Item = item;
                Box = box;
                IsLeaf = true;
            }

            public Node(Node left, Node right, IBoundingBox<V> box)
            {
                Left = left;
                Right = right;
                Box = box;
            }

            public bool IsLeaf { get; }
            public TItem Item { get; }
            public IBoundingBox<V> Box { get; }
            public Node Left { get; }
            public Node Right { get; }
        }
    }
}
