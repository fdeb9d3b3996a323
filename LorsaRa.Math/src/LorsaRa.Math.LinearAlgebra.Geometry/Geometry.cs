namespace LorsaRa.Math.LinearAlgebra.Geometry
{
    /// <summary>
    /// Base of all geometries: a shape in its own frame, placed by a transformation.
    /// </summary>
    public abstract class Geometry<T> : IGeometryWithTransformation<T>, System.ICloneable
        where T : struct, IVector<T, double>
    {
        /// <summary>The placement of the geometry's own frame (null = identity).</summary>
        public virtual ITransformation<T, double> Transformation { get; set; }

        /// <summary>True when a transformation other than the identity places the geometry.</summary>
        public bool HasTransformation => Transformation != null && !Transformation.IsIdentity;

        /// <summary>The bounding box in placed coordinates.</summary>
        public abstract IBoundingBox<T> BoundingBox { get; }

        /// <summary>Appends <paramref name="transformation"/> to the placement.</summary>
        public virtual void Transform(ITransformation<T, double> transformation)
        {
            if (transformation == null)
            {
                return;
            }
            if (Transformation == null)
            {
                Transformation = transformation.Clone();
            }
            else
            {
                Transformation.Append(transformation);
            }
        }

        /// <summary>A point of the geometry's own frame in placed coordinates.</summary>
        protected T Place(T point) => Transformation == null ? point : Transformation.TransformPoint(point);

        /// <summary>A copy with its own transformation (and its own point lists, see the overrides).</summary>
        public virtual Geometry<T> Clone()
        {
            var clone = (Geometry<T>)MemberwiseClone();
            clone.Transformation = Transformation?.Clone();
            return clone;
        }

        object System.ICloneable.Clone() => Clone();
    }

    /// <summary>
    /// A geometry placed by a transformation (the name the serialized documents and the scene use).
    /// </summary>
    public abstract partial class GeometryWithTransformation<T> : Geometry<T>
        where T : struct, IVector<T, double>
    {
    }

    /// <summary>
    /// A geometry whose surface is meshed for drawing: its polygons give its bounding box.
    /// </summary>
    public abstract class SurfaceGeometry<T> : GeometryWithTransformation<T>, IMeshable<ISurfaceMeshParameters<T>, T>
        where T : struct, IVector<T, double>
    {
        /// <summary>Which of interior and border the geometry shows.</summary>
        public GeometryWithBorderModes Mode { get; set; } = GeometryWithBorderModes.Fill;

        /// <summary>The surface as polygons of the geometry's own frame (not placed).</summary>
        protected abstract PolygonMesh<T> CreateLocalMesh(ISurfaceMeshParameters<T> parameters);

        public PolygonMesh<T> GetPolygonMesh(ISurfaceMeshParameters<T> parameters)
        {
            var mesh = CreateLocalMesh(parameters);
            mesh.Transform(Transformation);
            mesh.ApplyTransformation();
            return mesh;
        }

        public virtual PolylineMesh<T> GetPolylineMesh(ICurveMeshParameters<T> parameters) =>
            GetPolygonMesh(parameters as ISurfaceMeshParameters<T> ?? SurfaceMeshParameters<T>.Default).ToPolylines(parameters);

        public override IBoundingBox<T> BoundingBox => new BoundingBox<T>(GetPolygonMesh(SurfaceMeshParameters<T>.Default).Points);
    }
}
