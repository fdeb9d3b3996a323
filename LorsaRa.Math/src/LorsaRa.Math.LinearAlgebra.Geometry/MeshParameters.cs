using System.Collections.Generic;
using LorsaRa.Math.Geometry;

namespace LorsaRa.Math.LinearAlgebra.Geometry
{
    /// <summary>
    /// Decides into how many straight segments a curve is split.
    /// </summary>
    public abstract class Mesher
    {
        protected Mesher(int count, double tolerance)
        {
            Count = System.Math.Max(3, count);
            Tolerance = tolerance;
        }

        /// <summary>Segments of a full turn.</summary>
        public int Count { get; }

        /// <summary>Distance under which points of the mesh are merged.</summary>
        public double Tolerance { get; }

        /// <summary>Segments of an arc of <paramref name="angle"/> radians (at least 1).</summary>
        public int SegmentCount(double angle) => System.Math.Max(1, (int)System.Math.Ceiling(Count * System.Math.Abs(angle) / (2 * System.Math.PI) - 1e-9));
    }

    /// <summary>
    /// A named data channel of mesh vertices (position, normal, texture coordinate).
    /// </summary>
    public sealed class Channel
    {
        public Channel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// The channels a mesh's vertices carry.
    /// </summary>
    public class ChannelSetDeclaration<T>
        where T : struct, IVector<T, double>
    {
        public ChannelSetDeclaration(params Channel[] channels)
        {
            Channels = channels;
        }

        public IReadOnlyList<Channel> Channels { get; }

        public bool Contains(Channel channel) => System.Array.IndexOf((Channel[])Channels, channel) >= 0;
    }

    /// <summary>
    /// Parameters of turning curves into polylines.
    /// </summary>
    public interface ICurveMeshParameters<T>
        where T : struct, IVector<T, double>
    {
        /// <summary>Mesher of curves.</summary>
        Mesher CurveMesher { get; }
    }

    /// <summary>
    /// Parameters of turning surfaces into polygons.
    /// </summary>
    public interface ISurfaceMeshParameters<T> : ICurveMeshParameters<T>
        where T : struct, IVector<T, double>
    {
        /// <summary>Mesher of curved surfaces.</summary>
        Mesher SurfaceMesher { get; }

        /// <summary>Channels of surface vertices.</summary>
        ChannelSetDeclaration<T> SurfaceChannels { get; }

        /// <summary>Channels of curve vertices.</summary>
        ChannelSetDeclaration<T> CurveChannels { get; }

        /// <summary>Upper bound of the segments of one curve.</summary>
        int MaxCount { get; }

        /// <summary>A value identifying the parameters (for caches of meshes).</summary>
        int ValueHash { get; }
    }

    /// <summary>
    /// Parameters of meshing surfaces and curves.
    /// </summary>
    public class SurfaceMeshParameters<T> : ISurfaceMeshParameters<T>
        where T : struct, IVector<T, double>
    {
        /// <summary>48 segments a turn, positions only.</summary>
        public static readonly SurfaceMeshParameters<T> Default = new SurfaceMeshParameters<T>(new FixedCountMesher(48, 1e-6), new FixedCountMesher(48, 1e-6), null, null, 100);

        public SurfaceMeshParameters(Mesher surfaceMesher, Mesher curveMesher, ChannelSetDeclaration<T> surfaceChannels, ChannelSetDeclaration<T> curveChannels, int maxCount)
        {
            SurfaceMesher = surfaceMesher;
            CurveMesher = curveMesher;
            SurfaceChannels = surfaceChannels;
            CurveChannels = curveChannels;
            MaxCount = maxCount;
        }

        public Mesher SurfaceMesher { get; }

        public Mesher CurveMesher { get; }

        public ChannelSetDeclaration<T> SurfaceChannels { get; }

        public ChannelSetDeclaration<T> CurveChannels { get; }

        public int MaxCount { get; }

        public int ValueHash => System.HashCode.Combine(SurfaceMesher?.Count, SurfaceMesher?.Tolerance, CurveMesher?.Count, CurveMesher?.Tolerance, MaxCount);

        /// <summary>Segments of a full turn under these parameters.</summary>
        public static int SegmentsOfTurn(ICurveMeshParameters<T> parameters)
        {
            var count = (parameters as ISurfaceMeshParameters<T>)?.SurfaceMesher?.Count ?? parameters?.CurveMesher?.Count ?? 48;
            var max = (parameters as ISurfaceMeshParameters<T>)?.MaxCount ?? 0;
            return max > 0 ? System.Math.Min(count, max) : count;
        }

        private sealed class FixedCountMesher : Mesher
        {
            public FixedCountMesher(int count, double tolerance)
                : base(count, tolerance)
            {
            }
        }
    }

    /// <summary>
    /// Options of <see cref="Mesh{TIndex, T}.Optimize"/>.
    /// </summary>
    public class MeshOptimizationParameters
    {
        public MeshOptimizationParameters()
            : this(true, true, new Tolerances(1e-9, 0, 0))
        {
        }

        /// <param name="mergePoints">Merge points closer than the distance tolerance.</param>
        /// <param name="removeUnusedPoints">Drop the points no child uses.</param>
        /// <param name="tolerances">Tolerances of the comparisons.</param>
        public MeshOptimizationParameters(bool mergePoints, bool removeUnusedPoints, Tolerances tolerances)
        {
            MergePoints = mergePoints;
            RemoveUnusedPoints = removeUnusedPoints;
            Tolerances = tolerances;
        }

        public bool MergePoints { get; }

        public bool RemoveUnusedPoints { get; }

        public Tolerances Tolerances { get; }
    }

    /// <summary>
    /// Options of optimizing a polygon mesh.
    /// </summary>
    public class SurfaceMeshOptimizationParameters : MeshOptimizationParameters
    {
        public SurfaceMeshOptimizationParameters()
        {
        }

        /// <param name="removeDegeneratePolygons">Drop polygons with fewer than three distinct points.</param>
        public SurfaceMeshOptimizationParameters(bool mergePoints, bool removeUnusedPoints, Tolerances tolerances, bool removeDegeneratePolygons = true)
            : base(mergePoints, removeUnusedPoints, tolerances)
        {
            RemoveDegeneratePolygons = removeDegeneratePolygons;
        }

        public bool RemoveDegeneratePolygons { get; } = true;
    }
}
