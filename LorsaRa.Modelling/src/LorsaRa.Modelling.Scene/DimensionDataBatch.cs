using System;
using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;

namespace LorsaRa.Modelling.Scene
{
    /// <summary>
    /// Dimensions placed together over a scene: their data (world coordinates), how they are
    /// drawn, and how they are moved away from the scene and from each other until they fit.
    /// </summary>
    public class DimensionDataBatch<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a batch whose labels (one-point dimensions) are made by
        /// <paramref name="dimension1Factory"/> from the text and line materials.
        /// </summary>
        public DimensionDataBatch(Func<TextMaterial<Vector2>, SurfaceMaterial<Vector2>, Dimension1> dimension1Factory)
        {
            Dimension1Factory = dimension1Factory;
        }

        /// <summary>Creates a batch with plain labels.</summary>
        public DimensionDataBatch()
            : this((textMaterial, material) => new Dimension1(textMaterial, material))
        {
        }

        /// <summary>A batch meant for one-point dimensions (labels).</summary>
        public static DimensionDataBatch<V> CreateDimension1Batch()
        {
            return new DimensionDataBatch<V> { TestSceneIntersections = false };
        }

        /// <summary>A batch meant for two-point dimensions (measures).</summary>
        public static DimensionDataBatch<V> CreateDimension2Batch()
        {
            return new DimensionDataBatch<V>();
        }

        /// <summary>Makes the labels.</summary>
        public Func<TextMaterial<Vector2>, SurfaceMaterial<Vector2>, Dimension1> Dimension1Factory { get; }

        /// <summary>The dimensions, in world coordinates.</summary>
        public IEnumerable<IDimensionData<V>> DimensionsData { get; set; }

        /// <summary>Material of the texts.</summary>
        public TextMaterial<Vector2> TextMaterial { get; set; }

        /// <summary>Material of the lines.</summary>
        public SurfaceMaterial<Vector2> Material { get; set; }

        /// <summary>Layer of the nodes made.</summary>
        public ISceneNodeLayer Layer { get; set; }

        /// <summary>How far a dimension is moved each time it does not fit, in scene units.</summary>
        public double Step { get; set; } = 0.002;

        /// <summary>The least distance of a dimension from what it measures, in scene units.</summary>
        public double MinimalDistance { get; set; } = 0.004;

        /// <summary>How many times a dimension is moved before giving up.</summary>
        public int MaxSteps { get; set; } = 20;

        /// <summary>Whether a dimension whose points are hidden by the scene is left out.</summary>
        public bool TestVisibility { get; set; }

        /// <summary>Whether dimensions are moved off the scene.</summary>
        public bool TestSceneIntersections { get; set; } = true;

        /// <summary>Whether dimensions are moved off each other.</summary>
        public bool TestDimensionIntersections { get; set; } = true;

        /// <summary>Whether a dimension that still does not fit after <see cref="MaxSteps"/> is drawn anyway.</summary>
        public bool AddDimensionIfMaxStepIsReached { get; set; } = true;

        /// <summary>Whether the first distance tried counts from the edge of the scene (else from the points).</summary>
        public bool ComputeInitialDimensionDistance { get; set; } = true;

        /// <summary>
        /// The first distance tried for a dimension whose points are <paramref name="distanceToScene"/>
        /// away from the edge of the scene (along the outgoing direction).
        /// </summary>
        public virtual double InitialDimensionDistance(double distanceToScene)
        {
            return ComputeInitialDimensionDistance ? System.Math.Max(MinimalDistance, distanceToScene + MinimalDistance) : MinimalDistance;
        }
    }
}
