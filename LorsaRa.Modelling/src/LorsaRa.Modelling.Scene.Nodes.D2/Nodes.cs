using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Materials;

namespace LorsaRa.Modelling.Scene.Nodes.D2
{
    /// <summary>
    /// A 2D group node.
    /// </summary>
    public class GroupNode : GroupNode<Vector2>
    {
        /// <summary>Creates a group of the given children.</summary>
        public GroupNode(params ISceneNode<Vector2>[] children)
            : base(children)
        {
        }

        /// <summary>Creates a group of the given children.</summary>
        public GroupNode(IEnumerable<ISceneNode<Vector2>> children)
            : base(children)
        {
        }

        /// <inheritdoc/>
        protected override SceneNode<Vector2> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new GroupNode();
        }
    }

    /// <summary>
    /// A 2D node drawing a geometry of type <typeparamref name="G"/>.
    /// </summary>
    public class GeometryNode<G> : GeometryNode<G, Vector2>
        where G : IGeometry<Vector2>
    {
        /// <summary>Creates a node drawing <paramref name="geometry"/>.</summary>
        public GeometryNode(G geometry, IMaterial<Vector2> material = null)
            : base(geometry, material)
        {
        }

        /// <inheritdoc/>
        protected override SceneNode<Vector2> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new GeometryNode<G>(CloneGeometry(context), Material);
        }
    }

    /// <summary>
    /// A 2D text node.
    /// </summary>
    public class TextNode : TextNode<Vector2>
    {
        /// <summary>Creates a node drawing <paramref name="value"/>.</summary>
        public TextNode(string value, TextMaterial<Vector2> material)
            : base(value, material)
        {
        }

        /// <inheritdoc/>
        protected override SceneNode<Vector2> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new TextNode(Value, Material);
        }
    }

    /// <summary>
    /// A 2D camera looking at a window of the plane <see cref="Width"/> wide, centred on the
    /// camera's position (its transformation).
    /// </summary>
    public class CameraNode : SceneNode<Vector2>, ICameraNode<Vector2>
    {
        private double _width;

        /// <summary>Creates a camera seeing <paramref name="width"/> scene units across.</summary>
        public CameraNode(double width)
        {
            _width = width;
        }

        /// <summary>Width of the world seen, in scene units.</summary>
        public double Width
        {
            get { return _width; }
            set { SetField(ref _width, value, nameof(Width)); }
        }

        /// <inheritdoc/>
        public ITransformation<Vector2, double> View => GlobalTransformation?.Inverse;

        /// <inheritdoc/>
        public Size2 GetViewportSize(double aspectRatio)
        {
            return new Size2(Width, aspectRatio == 0 ? 0 : Width / aspectRatio);
        }

        /// <inheritdoc/>
        public void Zoom(IBoundingBox<Vector2> boundingBox, Vector2 padding, double aspectRatio)
        {
            Zoom(boundingBox, padding, true, true, aspectRatio);
        }

        /// <inheritdoc/>
        public void Zoom(IBoundingBox<Vector2> boundingBox, Vector2 padding, SizeModes3D sizeMode, double aspectRatio)
        {
            Zoom(boundingBox, padding, sizeMode != SizeModes3D.Height, true, aspectRatio);
        }

        /// <summary>
        /// Looks at the centre of <paramref name="boundingBox"/> and sees its width and/or its
        /// height (with the padding), as the flags say, in a view of the given ratio.
        /// </summary>
        public void Zoom(IBoundingBox<Vector2> boundingBox, Vector2 padding, bool fitWidth, bool fitHeight, double aspectRatio)
        {
            if (boundingBox == null || boundingBox.IsEmpty)
            {
                return;
            }
            var size = boundingBox.Size;
            var width = size.X1 + 2 * padding.X1;
            var height = size.X2 + 2 * padding.X2;
            Width = ZoomHelper.SeenWidth(width, height, fitWidth, fitHeight, aspectRatio);
            var parent = Parent?.GlobalTransformation;
            var position = parent == null ? boundingBox.Position : parent.Inverse.TransformPoint(boundingBox.Position);
            Transformation = MatrixD2.Translation(position);
        }

        /// <inheritdoc/>
        protected override SceneNode<Vector2> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new CameraNode(Width);
        }
    }
}
