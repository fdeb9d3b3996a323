using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;

namespace LorsaRa.Modelling.Scene.Nodes.D3
{
    /// <summary>
    /// A 3D camera at a position, looking in a direction with an up direction, seeing between a
    /// near and a far plane.
    /// </summary>
    public abstract class ProjectionCameraNode : SceneNode<Vector3>, ICameraNode<Vector3>, ISerializable
    {
        private Vector3 _position;
        private Vector3 _lookDirection;
        private Vector3 _upDirection;
        private double _nearPlaneDistance;
        private double _farPlaneDistance;

        /// <summary>
        /// Creates a camera.
        /// </summary>
        protected ProjectionCameraNode(Vector3 position, Vector3 lookDirection, Vector3 upDirection, double nearPlaneDistance, double farPlaneDistance)
        {
            _position = position;
            _lookDirection = lookDirection;
            _upDirection = upDirection;
            _nearPlaneDistance = nearPlaneDistance;
            _farPlaneDistance = farPlaneDistance;
        }

        /// <summary>Where the camera is.</summary>
        public Vector3 Position
        {
            get { return _position; }
            set { SetField(ref _position, value, nameof(Position)); }
        }

        /// <summary>Where the camera looks.</summary>
        public Vector3 LookDirection
        {
            get { return _lookDirection; }
            set { SetField(ref _lookDirection, value, nameof(LookDirection)); }
        }

        /// <summary>Which way is up on the screen.</summary>
        public Vector3 UpDirection
        {
            get { return _upDirection; }
            set { SetField(ref _upDirection, value, nameof(UpDirection)); }
        }

        /// <summary>Distance of the nearest plane seen.</summary>
        public double NearPlaneDistance
        {
            get { return _nearPlaneDistance; }
            set { SetField(ref _nearPlaneDistance, value, nameof(NearPlaneDistance)); }
        }

        /// <summary>Distance of the farthest plane seen.</summary>
        public double FarPlaneDistance
        {
            get { return _farPlaneDistance; }
            set { SetField(ref _farPlaneDistance, value, nameof(FarPlaneDistance)); }
        }

        /// <summary>Turns the camera to look along <paramref name="lookDirection"/> with <paramref name="upDirection"/> up.</summary>
        public void SetView(Vector3 lookDirection, Vector3 upDirection)
        {
            LookDirection = lookDirection;
            UpDirection = upDirection;
        }

        /// <summary>
        /// From world coordinates to the camera's: the camera at the origin, looking along the
        /// negative third axis, with the second axis up.
        /// </summary>
        public ITransformation<Vector3, double> View
        {
            get
            {
                var back = LookDirection.Negated.Normalized;
                var right = LookDirection.CrossProduct(UpDirection).Normalized;
                var up = back.CrossProduct(right);
                var position = Position;
                var global = GlobalTransformation;
                if (global != null)
                {
                    position = global.TransformPoint(position);
                    back = global.TransformVector(back).Normalized;
                    right = global.TransformVector(right).Normalized;
                    up = global.TransformVector(up).Normalized;
                }
                return new MatrixD3(
                    right.X1, up.X1, back.X1, 0,
                    right.X2, up.X2, back.X2, 0,
                    right.X3, up.X3, back.X3, 0,
                    -position.DotProduct(right), -position.DotProduct(up), -position.DotProduct(back), 1);
            }
        }

        /// <inheritdoc/>
        public abstract Size2 GetViewportSize(double aspectRatio);

        /// <inheritdoc/>
        public void Zoom(IBoundingBox<Vector3> boundingBox, Vector3 padding, double aspectRatio)
        {
            Zoom(boundingBox, padding, true, true, aspectRatio);
        }

        /// <inheritdoc/>
        public void Zoom(IBoundingBox<Vector3> boundingBox, Vector3 padding, SizeModes3D sizeMode, double aspectRatio)
        {
            Zoom(boundingBox, padding, sizeMode != SizeModes3D.Height, true, aspectRatio);
        }

        /// <summary>
        /// Moves the camera to look at the centre of <paramref name="boundingBox"/> and sees its
        /// width and/or its height across the view (with the padding), as the flags say, in a view
        /// of the given ratio.
        /// </summary>
        public void Zoom(IBoundingBox<Vector3> boundingBox, Vector3 padding, bool fitWidth, bool fitHeight, double aspectRatio)
        {
            if (boundingBox == null || boundingBox.IsEmpty)
            {
                return;
            }
            var view = View;
            var inView = new BoundingBox<Vector3>(boundingBox.Corners.Select(c => view.TransformPoint(c)));
            var width = inView.Size.X1 + 2 * padding.X1;
            var height = inView.Size.X2 + 2 * padding.X2;
            var seen = ZoomHelper.SeenWidth(width, height, fitWidth, fitHeight, aspectRatio);
            var look = LookDirection.Normalized;
            var distance = SetSeenWidth(seen, inView.Size.X3 / 2 + padding.X3);
            var position = boundingBox.Position - look * distance;
            var global = GlobalTransformation;
            Position = global == null ? position : global.Inverse.TransformPoint(position);
        }

        /// <summary>Writes the camera's placement and view.</summary>
        public virtual void Serialize(ISerializationData data)
        {
            data.AddValueType(Position, nameof(Position));
            data.AddValueType(LookDirection, nameof(LookDirection));
            data.AddValueType(UpDirection, nameof(UpDirection));
            data.AddValueType(NearPlaneDistance, nameof(NearPlaneDistance));
            data.AddValueType(FarPlaneDistance, nameof(FarPlaneDistance));
            if (Transformation != null)
            {
                data.Add(Transformation, nameof(Transformation));
            }
        }

        /// <summary>Reads what <see cref="Serialize"/> wrote into a camera made by the subclass.</summary>
        public abstract class Activator : IObjectActivator
        {
            /// <inheritdoc/>
            public bool CanFillProperties => false;

            /// <inheritdoc/>
            public object CreateObject(IDeserializationData data)
            {
                var camera = Create(data,
                    data.GetPropertyValue(nameof(Position), Vector3.Zero),
                    data.GetPropertyValue(nameof(LookDirection), Vector3.E3Negated),
                    data.GetPropertyValue(nameof(UpDirection), Vector3.E2),
                    data.GetPropertyValue(nameof(NearPlaneDistance), 0.125),
                    data.GetPropertyValue(nameof(FarPlaneDistance), 1000.0));
                camera.Transformation = data.GetPropertyValue<ITransformation<Vector3, double>>(nameof(Transformation), null);
                return camera;
            }

            /// <inheritdoc/>
            public void FillProperties(IDeserializationData data, object item)
            {
            }

            /// <summary>The camera with the values read.</summary>
            protected abstract ProjectionCameraNode Create(IDeserializationData data, Vector3 position, Vector3 lookDirection, Vector3 upDirection, double near, double far);
        }

        /// <summary>
        /// Makes the camera see <paramref name="width"/> across at the box; returns how far from
        /// the box centre the camera must be, given the box's half depth.
        /// </summary>
        protected abstract double SetSeenWidth(double width, double halfDepth);
    }

    /// <summary>
    /// A camera without perspective, seeing a window <see cref="Width"/> wide.
    /// </summary>
    public class OrthographicCameraNode : ProjectionCameraNode
    {
        private double _width;

        /// <summary>Creates a camera.</summary>
        public OrthographicCameraNode(Vector3 position, Vector3 lookDirection, Vector3 upDirection, double width, double nearPlaneDistance, double farPlaneDistance)
            : base(position, lookDirection, upDirection, nearPlaneDistance, farPlaneDistance)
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
        public override Size2 GetViewportSize(double aspectRatio)
        {
            return new Size2(Width, aspectRatio == 0 ? 0 : Width / aspectRatio);
        }

        /// <inheritdoc/>
        protected override double SetSeenWidth(double width, double halfDepth)
        {
            Width = width;
            return halfDepth + NearPlaneDistance;
        }

        /// <inheritdoc/>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddValueType(Width, nameof(Width));
        }

        /// <summary>Reads an orthographic camera.</summary>
        public new class Activator : ProjectionCameraNode.Activator
        {
            /// <inheritdoc/>
            protected override ProjectionCameraNode Create(IDeserializationData data, Vector3 position, Vector3 lookDirection, Vector3 upDirection, double near, double far)
            {
                return new OrthographicCameraNode(position, lookDirection, upDirection, data.GetPropertyValue(nameof(Width), 1.0), near, far);
            }
        }

        /// <inheritdoc/>
        protected override SceneNode<Vector3> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new OrthographicCameraNode(Position, LookDirection, UpDirection, Width, NearPlaneDistance, FarPlaneDistance);
        }
    }

    /// <summary>
    /// A camera with perspective, seeing <see cref="FieldOfView"/> degrees across.
    /// </summary>
    public class PerspectiveCameraNode : ProjectionCameraNode
    {
        private double _fieldOfView;

        /// <summary>Creates a camera.</summary>
        public PerspectiveCameraNode(Vector3 position, Vector3 lookDirection, Vector3 upDirection, double fieldOfView, double nearPlaneDistance, double farPlaneDistance)
            : base(position, lookDirection, upDirection, nearPlaneDistance, farPlaneDistance)
        {
            _fieldOfView = fieldOfView;
        }

        /// <summary>Horizontal field of view in degrees.</summary>
        public double FieldOfView
        {
            get { return _fieldOfView; }
            set { SetField(ref _fieldOfView, value, nameof(FieldOfView)); }
        }

        /// <summary>The size seen at the distance of the camera's position from the origin.</summary>
        public override Size2 GetViewportSize(double aspectRatio)
        {
            var width = 2 * Position.Norm * System.Math.Tan(FieldOfView * System.Math.PI / 360);
            return new Size2(width, aspectRatio == 0 ? 0 : width / aspectRatio);
        }

        /// <inheritdoc/>
        protected override double SetSeenWidth(double width, double halfDepth)
        {
            return halfDepth + width / 2 / System.Math.Tan(FieldOfView * System.Math.PI / 360);
        }

        /// <inheritdoc/>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddValueType(FieldOfView, nameof(FieldOfView));
        }

        /// <summary>Reads a perspective camera.</summary>
        public new class Activator : ProjectionCameraNode.Activator
        {
            /// <inheritdoc/>
            protected override ProjectionCameraNode Create(IDeserializationData data, Vector3 position, Vector3 lookDirection, Vector3 upDirection, double near, double far)
            {
                return new PerspectiveCameraNode(position, lookDirection, upDirection, data.GetPropertyValue(nameof(FieldOfView), 45.0), near, far);
            }
        }

        /// <inheritdoc/>
        protected override SceneNode<Vector3> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new PerspectiveCameraNode(Position, LookDirection, UpDirection, FieldOfView, NearPlaneDistance, FarPlaneDistance);
        }
    }
}
