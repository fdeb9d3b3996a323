/*
 * Describes a set of flows as an optional material interval plus a list of flow conditions, all of
 * which must hold. Contains checks a flow against both parts. Intersects combines two such sets:
 * conditions from both are gathered, and where two interval conditions refer to the same property
 * they are merged into their overlap. The material interval is serialized here; the conditions go
 * through the children handling of the base class.
 */
#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Materials.Intervals;

#endregion

namespace LorsaRa.Physics.Flows.Intervals
{
    /// <summary>
    /// The flows of the media of a material interval whose values satisfy all of
    /// <see cref="ChildrenWritable{T}.Children"/> (e.g. <see cref="Helper.ToFlowContainment{T}"/>
    /// of a volume-flow interval).
    /// </summary>
    public class FlowInterval : ChildrenWritable<IContainment<Flow>>, IFlowInterval
    {
        #region Constructors

        public FlowInterval(IMaterialInterval materialInterval)
        {
            MaterialInterval = materialInterval;
        }

        #endregion

        #region Properties

        public IMaterialInterval MaterialInterval { get; }

        public IEnumerable<IContainment<Flow>> Conditions => Children;

        #endregion

        #region Methods

        /// <summary>
        /// A null flow is never contained. A null MaterialInterval skips the material check, and
        /// with no conditions All yields true, so an empty interval accepts any non-null flow.
        /// </summary>
        public bool Contains(Flow flow)
        {
            return flow != null
                   && (MaterialInterval == null || MaterialInterval.Contains(flow))
                   && Children.All(c => c.Contains(flow));
        }

        /// <summary>
        /// Conditions on the same property whose containments are both intervals are replaced by
        /// the intersection of the intervals; all other conditions of both are kept.
        /// </summary>
        public IFlowInterval Intersects(IFlowInterval other)
        {
            // Returns this instance itself, not a copy, so later edits to the result change this
            // interval too.
            if (other == null)
            {
                return this;
            }
            // The result always has a material interval, even when neither side has one; an empty
            // one accepts any non-null medium.
            var material = new MaterialInterval();
            foreach (var condition in Intersect(MaterialInterval?.Conditions, other.MaterialInterval?.Conditions))
            {
                material.Children.Add(condition);
            }
            var result = new FlowInterval(material);
            foreach (var condition in Intersect(Conditions, other.Conditions))
            {
                result.Children.Add(condition);
            }
            return result;
        }

        /// <summary>
        /// Starts from a copy of the first list and merges each condition of the second into it. A
        /// second-list condition is merged into the first matching entry already in the result,
        /// including one that came from the second list itself. Conditions that are not interval
        /// conditions on a double property are just appended.
        /// </summary>
        private static IEnumerable<IContainment<T>> Intersect<T>(IEnumerable<IContainment<T>> first, IEnumerable<IContainment<T>> second)
        {
            var result = new List<IContainment<T>>(first ?? Enumerable.Empty<IContainment<T>>());
            foreach (IContainment<T> condition in second ?? Enumerable.Empty<IContainment<T>>())
            {
                // A match needs both to be property conditions on the same property with interval
                // containments on both sides.
                int index = result.FindIndex(c => c is PropertyValueContainment<T, double> a
                                                  && condition is PropertyValueContainment<T, double> b
                                                  && a.Property == b.Property
                                                  && a.Containment is IInterval<double>
                                                  && b.Containment is IInterval<double>);
                if (index < 0)
                {
                    result.Add(condition);
                    continue;
                }
                var existing = (PropertyValueContainment<T, double>)result[index];
                var i1 = (IInterval<double>)existing.Containment;
                var i2 = (IInterval<double>)((PropertyValueContainment<T, double>)condition).Containment;
                // The overlap takes the larger lower bound and the smaller upper bound.
                double from = System.Math.Max(i1.FromValue, i2.FromValue);
                double to = System.Math.Min(i1.ToValue, i2.ToValue);
                // Each bound keeps the inclusion of the interval it came from; equal bounds stay
                // inclusive only if both are. For example, [0, 10] and (5, 20] give (5, 10].
                bool includingFrom = i1.FromValue == i2.FromValue ? i1.IncludingFrom && i2.IncludingFrom : (i1.FromValue > i2.FromValue ? i1.IncludingFrom : i2.IncludingFrom);
                bool includingTo = i1.ToValue == i2.ToValue ? i1.IncludingTo && i2.IncludingTo : (i1.ToValue < i2.ToValue ? i1.IncludingTo : i2.IncludingTo);
                // Replaces the entry with a new containment instead of changing the existing one,
                // so neither input interval is altered.
                result[index] = new PropertyValueContainment<T, double>(existing.Property, new Interval<double>(from, includingFrom, to, includingTo));
            }
            return result;
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // Only the material interval is added here; the conditions are written by the base.
            data.Add(MaterialInterval, nameof(MaterialInterval));
        }

        #endregion

        #region Nested Types

        public new class Activator : ChildrenWritable<IContainment<Flow>>.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                // A missing material interval comes back as null, which Contains treats as no
                // material restriction.
                return new FlowInterval(data.GetPropertyValue<IMaterialInterval>(nameof(MaterialInterval), null));
            }
        }

        #endregion
    }
}
