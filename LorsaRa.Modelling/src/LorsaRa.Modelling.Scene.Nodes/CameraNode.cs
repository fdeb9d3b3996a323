using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;

namespace LorsaRa.Modelling.Scene.Nodes
{
    /// <summary>
    /// A camera: <see cref="View"/> maps world coordinates to the camera's (the camera looks
    /// along its negative third axis, or in 2D at the plane, with the second axis up).
    /// </summary>
    public interface ICameraNode<V> : ISceneNode<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>From world coordinates to the camera's.</summary>
        ITransformation<V, double> View { get; }

        /// <summary>
        /// The size of the world seen, in scene units, for a view of the given width to height
        /// ratio.
        /// </summary>
        Size2 GetViewportSize(double aspectRatio);

        /// <summary>
        /// Moves the camera to look at the centre of <paramref name="boundingBox"/> (world
        /// coordinates) and sets what it sees so that the box, with <paramref name="padding"/>
        /// around it, fills a view of the given width to height ratio.
        /// </summary>
        void Zoom(IBoundingBox<V> boundingBox, V padding, double aspectRatio);

        /// <summary>
        /// As <see cref="Zoom(IBoundingBox{V}, V, double)"/>, fitting only the height of the box
        /// when <paramref name="sizeMode"/> is <see cref="SizeModes3D.Height"/>.
        /// </summary>
        void Zoom(IBoundingBox<V> boundingBox, V padding, SizeModes3D sizeMode, double aspectRatio);
    }

    /// <summary>
    /// A plane on which the user places things (e.g. with the mouse).
    /// </summary>
    public class WorkingPlane<V> : SceneNode<V>
        where V : struct, IVector<V, double>
    {
        private bool _isVisible = true;

        /// <summary>
        /// Creates the plane through <paramref name="origin"/> with the given normal (ignored in 2D).
        /// </summary>
        public WorkingPlane(V origin, V normal)
        {
            Origin = origin;
            Normal = normal;
        }

        /// <summary>A point of the plane.</summary>
        public V Origin { get; set; }

        /// <summary>The normal of the plane.</summary>
        public V Normal { get; set; }

        /// <summary>Whether the plane (its grid) is drawn.</summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetField(ref _isVisible, value, nameof(IsVisible)); }
        }

        /// <inheritdoc/>
        protected override SceneNode<V> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new WorkingPlane<V>(Origin, Normal) { IsVisible = IsVisible };
        }
    }
}
