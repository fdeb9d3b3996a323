/*
 * Exercises the static ServiceCache directly. A lookup succeeds when an input differs from a
 * cached key by less than a per-field tolerance. Class keys are cloned on insert, keys that cannot
 * be cloned are not stored, and the whole cache is cleared once it grows past 10000 entries. Every
 * test shares the cache, so each test uses keys that no other test creates.
 */
using AlvoNor.Service.Common;

namespace AlvoNor.Service.Tests
{
    public class ServiceCacheTests
    {
        /// <summary>
        /// Builds a base input in which only the diameter varies, so theory cases can get distinct
        /// keys.
        /// </summary>
        private static RVInputData Wheel(double diameter) => new RVInputData
        {
            Diameter = diameter,
            AtmosphericPressure = 101325,
            WarmAirVolumeFlow = 1.0,
            WarmAirTemperature = 20.0,
            WarmAirRelativeHumidity = 50.0,
            ColdAirVolumeFlow = 1.0,
            ColdAirTemperature = -5.0,
            ColdAirRelativeHumidity = 80.0,
        };

        [Theory]
        [InlineData(nameof(RVInputData.WarmAirTemperature), 0.5, 0.6)]
        [InlineData(nameof(RVInputData.ColdAirVolumeFlow), 0.005, 0.006)]
        [InlineData(nameof(RVInputData.AtmosphericPressure), 1.0, 1.1)]
        [InlineData(nameof(RVInputData.WarmAirRelativeHumidity), 0.5, 0.6)]
        public void CachedResultIsFoundWithinToleranceOnly(string field, double within, double beyond)
        {
            // The diameter depends on the field name's length, for example 1018 for
            // WarmAirTemperature and 1017 for ColdAirVolumeFlow. The four cases therefore store
            // separate keys and never match each other's entries.
            RVInputData key = Wheel(1000 + field.Length);
            ServiceCache.CacheValue(key, new RVInteroptResultData { IsValid = true });

            // Tolerance is set per field: a shift of 0.5 in temperature or humidity, 0.005 in
            // volume flow or 1.0 in pressure still hits.
            Assert.True(ServiceCache.GetCachedValue(Shifted(key, field, within), out RVInteroptResultData hit));
            Assert.True(hit.IsValid);
            // On a miss the out value is the default, so IsValid reads false.
            Assert.False(ServiceCache.GetCachedValue(Shifted(key, field, beyond), out RVInteroptResultData miss));
            Assert.False(miss.IsValid);
            // The same key asked for with another result type is not found, so entries are kept
            // per result type.
            Assert.False(ServiceCache.GetCachedValue(key, out DBCoilsResultData _));
        }

        private static RVInputData Shifted(RVInputData key, string field, double delta)
        {
            // The shift is applied through reflection by field name on the boxed value, and the
            // changed value is cast back out.
            object boxed = key;
            var info = typeof(RVInputData).GetField(field);
            info.SetValue(boxed, (double)info.GetValue(boxed) + delta);
            return (RVInputData)boxed;
        }

        [Fact]
        public void ClassKeysAreStoredAsClonesAndOthersNotAtAll()
        {
            var input = new FANSelectInputData { ArticleNumber = "clone-test", VolumeFlow = 1.0, StaticPressure = 200 };
            ServiceCache.CacheValue(input, new FANSelectResultData { IsValid = true });
            // Changing the caller's object after caching must not affect the stored key.
            input.VolumeFlow = 2.0;

            // A VolumeFlow of 2.0 is far outside tolerance, so the stored clone must have kept
            // 1.0.
            Assert.False(ServiceCache.GetCachedValue(input, out FANSelectResultData _));
            // A fresh instance 0.004 and 0.5 away from the original values still hits.
            Assert.True(ServiceCache.GetCachedValue(
                new FANSelectInputData { ArticleNumber = "clone-test", VolumeFlow = 1.004, StaticPressure = 200.5 },
                out FANSelectResultData _));

            var notCloneable = new object();
            ServiceCache.CacheValue(notCloneable, 1);
            // A plain object cannot be cloned, so it is not stored, and even the same reference
            // misses.
            Assert.False(ServiceCache.GetCachedValue(notCloneable, out int _));
        }

        [Fact]
        public void CacheIsEmptiedOnceItHoldsMoreThanTenThousandEntries()
        {
            // Fill until the first key is dropped: the cache was cleared by that insertion and
            // now holds exactly the key just added.
            int i = 0;
            // Tuple keys tagged "size" keep these entries apart from the keys of other tests.
            ServiceCache.CacheValue(("size", i), i);
            while (ServiceCache.GetCachedValue(("size", 0), out int _))
            {
                i++;
                ServiceCache.CacheValue(("size", i), i);
            }
            int first = i;

            // 10000 more entries bring the count to 10001, and nothing is dropped.
            for (int j = 1; j <= 10000; j++)
                ServiceCache.CacheValue(("size", first + j), first + j);
            Assert.True(ServiceCache.GetCachedValue(("size", first), out int kept));
            Assert.Equal(first, kept);

            // The next entry finds more than 10000 and empties the cache before it is added.
            ServiceCache.CacheValue(("size", -1), -1);
            Assert.False(ServiceCache.GetCachedValue(("size", first), out int _));
            // Both the oldest and the newest entries from before are gone, so the whole cache was
            // emptied rather than a few entries evicted.
            Assert.False(ServiceCache.GetCachedValue(("size", first + 10000), out int _));
            // The entry that triggered the clear is stored after it.
            Assert.True(ServiceCache.GetCachedValue(("size", -1), out int last));
            Assert.Equal(-1, last);
        }
    }
}
