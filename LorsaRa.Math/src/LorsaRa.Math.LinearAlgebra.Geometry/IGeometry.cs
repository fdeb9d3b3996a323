namespace LorsaRa.Math.LinearAlgebra.Geometry
{
    /// <summary>
    /// A geometry over points of type <typeparamref name="T"/>.
    /// </summary>
    public interface IGeometry<T> : IHaveBoundingRegion<T>
        where T : struct, IVector<T, double>
    {
        /// <summary>Moves the geometry by <paramref name="transformation"/>.</summary>
        void Transform(ITransformation<T, double> transformation);
    }

    /// <summary>
    /// A geometry whose shape is kept in its own frame and placed by <see cref="Transformation"/>.
    /// </summary>
    public interface IGeometryWithTransformation<T> : IGeometry<T>
        where T : struct, IVector<T, double>
    {
        /// <summary>The placement of the geometry's own frame (null = identity).</summary>
        ITransformation<T, double> Transformation { get; set; }
    }

    /// <summary>
    /// Something with a bounding box.
    /// </summary>
    public interface IHaveBoundingRegion<T>
        where T : struct, IVector<T, double>
    {
        IBoundingBox<T> BoundingBox { get; }
    }

    /// <summary>
    /// A plane region with an area (e.g. the cross-section of a port).
    /// </summary>
    public interface IRegion
    {
        /// <summary>Area of the region.</summary>
        double Area { get; }
    }

    /// <summary>
    /// A geometry that can be turned into polygon and polyline meshes.
    /// </summary>
    public interface IMeshable<TParameters, T>
        where T : struct, IVector<T, double>
    {
        /// <summary>The surface of the geometry as polygons, in the geometry's placed coordinates.</summary>
        PolygonMesh<T> GetPolygonMesh(ISurfaceMeshParameters<T> parameters);

        /// <summary>The outline of the geometry as polylines, in the geometry's placed coordinates.</summary>
        PolylineMesh<T> GetPolylineMesh(ICurveMeshParameters<T> parameters);
    }
}
