using System;
using System.Collections.ObjectModel;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Modelling.Scene.Nodes
{
    /// <summary>
    /// The children of a scene node: adding a node sets its parent, removing it clears it. A node
    /// belongs to one parent at a time: adding it elsewhere takes it out of its old parent.
    /// </summary>
    public class SceneNodeCollection<V> : ObservableCollection<ISceneNode<V>>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates the collection of <paramref name="owner"/>'s children.
        /// </summary>
        public SceneNodeCollection(ISceneNode<V> owner)
        {
            Owner = owner;
        }

        /// <summary>The node whose children these are.</summary>
        public ISceneNode<V> Owner { get; }

        /// <summary>Adds each of <paramref name="nodes"/>, in order.</summary>
        public void AddRange(System.Collections.Generic.IEnumerable<ISceneNode<V>> nodes)
        {
            foreach (var node in nodes)
            {
                Add(node);
            }
        }

        /// <inheritdoc/>
        protected override void InsertItem(int index, ISceneNode<V> item)
        {
            Attach(item);
            base.InsertItem(index, item);
        }

        /// <inheritdoc/>
        protected override void SetItem(int index, ISceneNode<V> item)
        {
            Detach(this[index]);
            Attach(item);
            base.SetItem(index, item);
        }

        /// <inheritdoc/>
        protected override void RemoveItem(int index)
        {
            Detach(this[index]);
            base.RemoveItem(index);
        }

        /// <inheritdoc/>
        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                Detach(item);
            }
            base.ClearItems();
        }

        private void Attach(ISceneNode<V> item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            for (var n = Owner; n != null; n = n.Parent)
            {
                if (n == item)
                {
                    throw new InvalidOperationException("A node can't be its own descendant.");
                }
            }
            if (item.Parent != null && item.Parent != Owner)
            {
                item.Parent.Children.Remove(item);
            }
            (item as SceneNode<V>)?.SetParent(Owner);
        }

        private void Detach(ISceneNode<V> item)
        {
            if (item?.Parent == Owner)
            {
                (item as SceneNode<V>)?.SetParent(null);
            }
        }
    }
}
