using System;
using LorsaRa.Common.Events;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Modelling.Scene.Factories
{
    /// <summary>
    /// A tool that puts new nodes into the scene of a host: while enabled, a click of the left
    /// button adds the node it makes at the cursor (in world coordinates), then the tool turns
    /// itself off.
    /// </summary>
    public abstract class SceneNodeFactory<V> : ObserverBase<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>Raised when a node was added to the scene.</summary>
        public event EventHandler<ValueEventArgs<ISceneNode<V>>> NodeCreated;

        /// <summary>Name of the tool, as shown on its button.</summary>
        public string Name { get; set; }

        /// <summary>The node to add at <paramref name="position"/> (world coordinates); null for none.</summary>
        protected abstract ISceneNode<V> CreateNode(V position);

        /// <inheritdoc/>
        protected override void DoSubscribe(ISceneViewerHost<V> observable)
        {
            observable.SceneViewerMouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        /// <inheritdoc/>
        protected override void DoUnsubscribe(ISceneViewerHost<V> observable)
        {
            observable.SceneViewerMouseLeftButtonUp -= OnMouseLeftButtonUp;
        }

        private void OnMouseLeftButtonUp(object sender, EventArgs e)
        {
            var scene = Observable?.SceneManager.Scene;
            if (!IsEnabled || scene == null)
            {
                return;
            }
            var node = CreateNode(Observable.CursorPositionInWorld);
            if (node != null)
            {
                scene.Children.Add(node);
                NodeCreated?.Invoke(this, new ValueEventArgs<ISceneNode<V>>(node));
            }
            IsEnabled = false;
        }
    }
}
