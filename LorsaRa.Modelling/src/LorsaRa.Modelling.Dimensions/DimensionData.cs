using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Modelling.Dimensions
{
    /// <summary>
    /// What a dimension (a measure or a label drawn over a scene) shows and where, in the
    /// coordinates of the scene node that holds it.
    /// </summary>
    public interface IDimensionData<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>What the dimension belongs to (a group name, a port, ...).</summary>
        object Tag { get; set; }

        /// <summary>Moves the dimension's points by <paramref name="transformation"/>.</summary>
        void Transform(ITransformation<V, double> transformation);

        /// <summary>A copy.</summary>
        IDimensionData<V> Clone();
    }

    /// <summary>
    /// One point a one-point dimension (a label) points at, and the directions in which its text
    /// may be put away from it (the first that fits is used).
    /// </summary>
    public class Dimension1Position<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a position; with no direction the text sits on the point.
        /// </summary>
        public Dimension1Position(V position, params V[] outgoingDirections)
        {
            Position = position;
            OutgoingDirections = new List<V>(outgoingDirections ?? new V[0]);
        }

        /// <summary>The point.</summary>
        public V Position { get; set; }

        /// <summary>Directions in which the text may be put away from the point.</summary>
        public IList<V> OutgoingDirections { get; }

        /// <summary>Moves the point and turns the directions.</summary>
        public void Transform(ITransformation<V, double> transformation)
        {
            Position = transformation.TransformPoint(Position);
            for (int i = 0; i < OutgoingDirections.Count; i++)
            {
                OutgoingDirections[i] = transformation.TransformVector(OutgoingDirections[i]);
            }
        }

        /// <summary>A copy.</summary>
        public Dimension1Position<V> Clone()
        {
            return new Dimension1Position<V>(Position, OutgoingDirections.ToArray());
        }
    }

    /// <summary>
    /// A one-point dimension: a text drawn at each of its positions.
    /// </summary>
    public class Dimension1Data<V> : IDimensionData<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>The text.</summary>
        public string Value { get; set; }

        /// <inheritdoc/>
        public object Tag { get; set; }

        /// <summary>The points labelled.</summary>
        public IList<Dimension1Position<V>> Positions { get; } = new List<Dimension1Position<V>>();

        /// <inheritdoc/>
        public void Transform(ITransformation<V, double> transformation)
        {
            if (transformation == null)
            {
                return;
            }
            foreach (var position in Positions)
            {
                position.Transform(transformation);
            }
        }

        /// <inheritdoc/>
        public IDimensionData<V> Clone()
        {
            var clone = new Dimension1Data<V> { Value = Value, Tag = Tag };
            foreach (var position in Positions)
            {
                clone.Positions.Add(position.Clone());
            }
            return clone;
        }
    }

    /// <summary>
    /// One measure of a two-point dimension: the two points measured and the directions in which
    /// its line may be put away from them (the first that fits is used).
    /// </summary>
    public class Dimension2Position<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a position measuring from <paramref name="start"/> to <paramref name="end"/>.
        /// </summary>
        public Dimension2Position(V start, V end, params V[] outgoingDirections)
        {
            Start = start;
            End = end;
            OutgoingDirections = new List<V>(outgoingDirections ?? new V[0]);
        }

        /// <summary>First point.</summary>
        public V Start { get; set; }

        /// <summary>Second point.</summary>
        public V End { get; set; }

        /// <summary>Directions in which the dimension line may be put away from the points.</summary>
        public IList<V> OutgoingDirections { get; }

        /// <summary>The distance measured.</summary>
        public double Length
        {
            get
            {
                double sum = 0;
                for (int i = 0; i < Start.Dimension; i++)
                {
                    var d = End[i] - Start[i];
                    sum += d * d;
                }
                return System.Math.Sqrt(sum);
            }
        }

        /// <summary>Moves the points and turns the directions.</summary>
        public void Transform(ITransformation<V, double> transformation)
        {
            Start = transformation.TransformPoint(Start);
            End = transformation.TransformPoint(End);
            for (int i = 0; i < OutgoingDirections.Count; i++)
            {
                OutgoingDirections[i] = transformation.TransformVector(OutgoingDirections[i]);
            }
        }

        /// <summary>A copy.</summary>
        public Dimension2Position<V> Clone()
        {
            return new Dimension2Position<V>(Start, End, OutgoingDirections.ToArray());
        }
    }

    /// <summary>
    /// A two-point dimension: the lengths of its positions, each written by
    /// <see cref="ValueDelegate"/>.
    /// </summary>
    public class Dimension2Data<V> : IDimensionData<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a dimension writing lengths with <paramref name="valueDelegate"/> (null: the
        /// number as it is).
        /// </summary>
        public Dimension2Data(Func<double, string> valueDelegate = null)
        {
            ValueDelegate = valueDelegate;
        }

        /// <summary>Writes a length.</summary>
        public Func<double, string> ValueDelegate { get; set; }

        /// <inheritdoc/>
        public object Tag { get; set; }

        /// <summary>The measures.</summary>
        public IList<Dimension2Position<V>> Positions { get; } = new List<Dimension2Position<V>>();

        /// <summary>The text of the dimension at <paramref name="position"/>.</summary>
        public string GetValue(Dimension2Position<V> position)
        {
            var length = position.Length;
            return ValueDelegate != null ? ValueDelegate(length) : length.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <inheritdoc/>
        public void Transform(ITransformation<V, double> transformation)
        {
            if (transformation == null)
            {
                return;
            }
            foreach (var position in Positions)
            {
                position.Transform(transformation);
            }
        }

        /// <inheritdoc/>
        public IDimensionData<V> Clone()
        {
            var clone = new Dimension2Data<V>(ValueDelegate) { Tag = Tag };
            foreach (var position in Positions)
            {
                clone.Positions.Add(position.Clone());
            }
            return clone;
        }
    }
}
