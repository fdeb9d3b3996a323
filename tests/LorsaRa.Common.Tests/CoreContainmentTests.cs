/*
 * Checks interval and tolerance containments on doubles. Flags decide whether each bound of an
 * interval is included, and an optional last flag makes the interval refuse changes. Extension
 * methods turn a single value or an array into a containment.
 */
using LorsaRa.Common.Containments;

namespace LorsaRa.Common.Tests
{
    public class CoreContainmentTests
    {
        /// <summary>
        /// Each row gives the two inclusion flags and whether 0.2 and 1.0 are then contained; the
        /// middle point and points just outside are checked alike in every row.
        /// </summary>
        [Theory]
        [InlineData(true, true, true, true)]
        [InlineData(false, true, false, true)]
        [InlineData(true, false, true, false)]
        public void IntervalContainsItsBoundsOnlyWhenIncluded(bool includingFrom, bool includingTo, bool containsFrom, bool containsTo)
        {
            var interval = new Interval<double>(0.2, includingFrom, 1.0, includingTo);

            Assert.Equal(containsFrom, interval.Contains(0.2));
            Assert.Equal(containsTo, interval.Contains(1.0));
            Assert.True(interval.Contains(0.5));
            Assert.False(interval.Contains(1.0000001));
            Assert.False(interval.Contains(0.1999999));
        }

        [Fact]
        public void IntervalMadeReadOnlyRefusesChangesAndOneMadeWithFalseTakesThem()
        {
            // The last argument true makes Set throw, while false leaves ToValue writable.
            var fixedInterval = new Interval<double>(0, true, 1, true, true);
            Assert.Throws<InvalidOperationException>(() => fixedInterval.Set(0, true, 2, true));
            var domain = new Interval<double>(0, true, double.MaxValue, true, false);
            domain.ToValue = 0.5;
            Assert.Equal(0.5, domain.ToValue);

            // The clone of a read-only interval accepts Set, so that state does not carry over;
            // (2, 4] has length 2 and leaves out 2.
            var copy = fixedInterval.Clone();
            copy.Set(2, false, 4, true);
            Assert.Equal(2.0, copy.Length());
            Assert.False(copy.Contains(2));
        }

        [Fact]
        public void OpenEndedDomainAndToleranceContainments()
        {
            // With a lower bound of 0 and no upper limit, very large values are inside and any
            // negative value is outside.
            var domain = new DoubleInterval(0, true, false);
            Assert.True(domain.Contains(1e12));
            Assert.False(domain.Contains(-1e-9));

            // Around 20 with tolerance 5, 15 is accepted and 25.1 is refused.
            var tolerance = new DoubleToleranceContainment(20.0, 5.0);
            Assert.True(tolerance.Contains(15.0));
            Assert.False(tolerance.Contains(25.1));

            Assert.True(1d.ToContainment().Contains(1.0));
            // An array becomes a containment of its listed values only, so 1.0 is refused.
            Assert.False(new[] { 0.33, 0.66 }.ToContainment().Contains(1.0));
        }
    }
}
