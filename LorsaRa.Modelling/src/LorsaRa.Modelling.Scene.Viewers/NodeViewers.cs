using System.ComponentModel;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Views;

namespace LorsaRa.Modelling.Scene.Viewers
{
    /// <summary>
    /// Makes views of the scene nodes it is compatible with.
    /// </summary>
    public interface ISceneNodeViewer<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>True when this viewer can show <paramref name="sceneNode"/>.</summary>
        bool IsCompatible(ISceneNode<V> sceneNode);

        /// <summary>The view of <paramref name="node"/> in <paramref name="sceneViewer"/>.</summary>
        ISceneNodeView<V> CreateView(ISceneNode<V> node, ISceneViewer<V> sceneViewer);
    }

    /// <summary>
    /// Makes the geometry views of node views; a renderer provides them.
    /// </summary>
    public interface IGeometryViewer<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>True when this viewer can draw the geometry of <paramref name="sceneNodeView"/>.</summary>
        bool IsCompatible(ISceneNodeView<V> sceneNodeView);

        /// <summary>The geometry view of <paramref name="view"/>; null when there is nothing to draw.</summary>
        IGeometryView<V> Create(ISceneNodeView<V> view);

        /// <summary>Brings the geometry view up to date; false when it must be made again.</summary>
        bool Update(IGeometryView<V> viewGeometry);

        /// <summary>Tells the viewer a material changed; true when it handled the change.</summary>
        bool OnMaterialPropertyChanged(PropertyChangedEventArgs e);

        /// <summary>Refreshes the parameters (transformation, material) of the geometry view before the next frame.</summary>
        void EnqueParametersBlockUpdate(IGeometryView<V> geometryView);

        /// <summary>Frees what the viewer keeps for <paramref name="sceneViewerHost"/>.</summary>
        void Clear(IRenderWindowHost sceneViewerHost);
    }

    /// <summary>
    /// A geometry viewer making geometry views of type <typeparamref name="G"/>.
    /// </summary>
    public interface IGeometryViewer<G, V> : IGeometryViewer<V>
        where G : IGeometryView<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>The geometry view of <paramref name="view"/>; null when there is nothing to draw.</summary>
        new G Create(ISceneNodeView<V> view);

        /// <summary>Brings the geometry view up to date; false when it must be made again.</summary>
        bool Update(G geometryView);
    }

    /// <summary>
    /// A scene node viewer; by default compatible with every enabled node and making a plain view.
    /// </summary>
    public class SceneNodeViewer<V> : ISceneNodeViewer<V>
        where V : struct, IVector<V, double>
    {
        /// <inheritdoc/>
        public virtual bool IsCompatible(ISceneNode<V> sceneNode)
        {
            return sceneNode != null;
        }

        /// <inheritdoc/>
        public virtual ISceneNodeView<V> CreateView(ISceneNode<V> node, ISceneViewer<V> sceneViewer)
        {
            return new SceneNodeViewBase<V>(node, this, sceneViewer);
        }
    }

    /// <summary>
    /// The viewer of geometry nodes.
    /// </summary>
    public class GeometryNodeViewer<V> : SceneNodeViewer<V>
        where V : struct, IVector<V, double>
    {
        /// <inheritdoc/>
        public override bool IsCompatible(ISceneNode<V> sceneNode)
        {
            return sceneNode is IGeometryNode<V> geometryNode && geometryNode.Geometry != null;
        }

        /// <inheritdoc/>
        public override ISceneNodeView<V> CreateView(ISceneNode<V> node, ISceneViewer<V> sceneViewer)
        {
            return new GeometryNodeView<IGeometryView<V>, V>(node as IGeometryNode<V>, this, sceneViewer);
        }
    }
}
