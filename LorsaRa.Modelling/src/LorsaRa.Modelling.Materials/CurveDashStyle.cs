using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.XML;

namespace LorsaRa.Modelling.Materials
{
    /// <summary>
    /// A dash pattern: lengths of dashes and gaps in turn, in multiples of the line thickness, and
    /// the offset where the pattern starts. No dashes means a solid line.
    /// </summary>
    public class CurveDashStyle : IEquatable<CurveDashStyle>, ISerializable
    {
        /// <summary>
        /// Creates a dash style.
        /// </summary>
        public CurveDashStyle(IEnumerable<double> dashes, double offset = 0)
        {
            Dashes = (dashes ?? Enumerable.Empty<double>()).ToArray();
            Offset = offset;
        }

        /// <summary>Dash and gap lengths in turn.</summary>
        public IReadOnlyList<double> Dashes { get; }

        /// <summary>Where in the pattern the line starts.</summary>
        public double Offset { get; }

        /// <summary>True when the pattern has no gap.</summary>
        public bool IsSolid()
        {
            return Dashes.Count < 2;
        }

        /// <summary>The length of one whole pattern.</summary>
        public double DashesSum()
        {
            return Dashes.Sum();
        }

        /// <inheritdoc/>
        public bool Equals(CurveDashStyle other)
        {
            return other != null && Offset == other.Offset && Dashes.SequenceEqual(other.Dashes);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return Equals(obj as CurveDashStyle);
        }

        /// <inheritdoc/>
        public void Serialize(ISerializationData data)
        {
            data.AddArray(Dashes, nameof(Dashes));
            data.AddValueType(Offset, nameof(Offset));
        }

        /// <summary>Reads a dash style.</summary>
        public class Activator : IObjectActivator
        {
            /// <inheritdoc/>
            public bool CanFillProperties => false;

            /// <inheritdoc/>
            public object CreateObject(IDeserializationData data)
            {
                return new CurveDashStyle(data.GetPropertyValue<double[]>(nameof(Dashes), null), data.GetPropertyValue(nameof(Offset), 0.0));
            }

            /// <inheritdoc/>
            public void FillProperties(IDeserializationData data, object item)
            {
            }
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            var hash = Offset.GetHashCode();
            foreach (var d in Dashes)
            {
                hash = hash * 31 + d.GetHashCode();
            }
            return hash;
        }
    }

    /// <summary>
    /// The dash styles the program uses; <see cref="Init"/> sets their lengths at start-up.
    /// </summary>
    public static class CurveDashStyles
    {
        static CurveDashStyles()
        {
            Init(10, 3);
        }

        /// <summary>A solid line.</summary>
        public static CurveDashStyle Solid { get; private set; }

        /// <summary>Dashes of the dash length with gaps of the gap length.</summary>
        public static CurveDashStyle Dash { get; private set; }

        /// <summary>Dots (one gap long) with gaps.</summary>
        public static CurveDashStyle Dot { get; private set; }

        /// <summary>A dash, a gap, a dot, a gap.</summary>
        public static CurveDashStyle DashDot { get; private set; }

        /// <summary>
        /// Builds the styles from the length of a dash and of a gap.
        /// </summary>
        public static void Init(double dash, double gap)
        {
            Solid = new CurveDashStyle(null);
            Dash = new CurveDashStyle(new[] { dash, gap });
            Dot = new CurveDashStyle(new[] { gap, gap });
            DashDot = new CurveDashStyle(new[] { dash, gap, gap, gap });
        }
    }
}
