/*
 * Accepts text scene nodes and gives each one a plain SceneNodeViewBase view that carries this
 * viewer and the scene viewer. A node qualifies only when the base check passes and it is a
 * TextNode of Vector2.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.Scene.Views;

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
    /// <summary>
    /// class for viewing scene text nodes
    /// </summary>
    public class TextNodeViewer : SceneNodeViewer<Vector2>
    {
        ///<inheritdoc cref="ISceneNodeViewer{Vector2}.IsCompatible(Modelling.Scene.Nodes.ISceneNode{Vector2})"/>
        public override bool IsCompatible(ISceneNode<Vector2> sceneNode)
        {
            return base.IsCompatible(sceneNode) && sceneNode is TextNode<Vector2>;
        }

        ///<inheritdoc cref="ISceneNodeViewer{Vector2}.CreateView(Modelling.Scene.Nodes.ISceneNode{Vector2}, Modelling.Scene.Viewers.ISceneViewer{Vector2})"/>
        public override ISceneNodeView<Vector2> CreateView(ISceneNode<Vector2> node, ISceneViewer<Vector2> sceneViewer)
        {
            // The view is the generic base type, and no text-specific state is attached here.
            return new SceneNodeViewBase<Vector2>(node, this, sceneViewer);
        }
   }
}
