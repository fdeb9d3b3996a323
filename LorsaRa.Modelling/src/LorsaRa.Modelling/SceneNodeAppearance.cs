using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Modelling
{
    /// <summary>
    /// An appearance (e.g. of a product) shown as a scene: its root node. The scene is made by
    /// whoever makes the appearance and is not stored with it.
    /// </summary>
    public class SceneNodeAppearance<V> : Appearance
        where V : struct, IVector<V, double>
    {
        private ISceneNode<V> _sceneNode;

        /// <summary>Creates an appearance without a scene.</summary>
        public SceneNodeAppearance()
        {
        }

        /// <summary>Creates the appearance shown as <paramref name="sceneNode"/>, tagged <paramref name="tag"/>.</summary>
        public SceneNodeAppearance(ISceneNode<V> sceneNode, object tag = null)
        {
            _sceneNode = sceneNode;
            Tag = tag;
        }

        /// <summary>The root node of the scene.</summary>
        public ISceneNode<V> SceneNode
        {
            get => _sceneNode;
            set => SetValue(nameof(SceneNode), !ReferenceEquals(_sceneNode, value), value, ref _sceneNode, false);
        }

        /// <summary>A copy with a copy of the scene.</summary>
        protected override object DoClone(object context)
        {
            var clone = (SceneNodeAppearance<V>)base.DoClone(context);
            clone._sceneNode = _sceneNode?.Clone(context as SceneNodeCloningContext) as ISceneNode<V>;
            return clone;
        }
    }
}
