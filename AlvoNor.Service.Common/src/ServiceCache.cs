/*
 * Process-wide memo of service results keyed by input objects, plus the tolerance helpers the
 * input types use in Equals. The dictionary looks keys up through their Equals and GetHashCode
 * overrides, so an input within tolerance of a stored key returns that key's result.
 * GetCachedValue reads what CacheValue wrote, and CacheValue empties the whole store once it grows
 * past its limit.
 */
using System;
using System.Collections.Generic;

namespace AlvoNor.Service.Common
{
    public static class ServiceCache
    {
        /// <summary>
        /// Each tolerance exists as a float and a double, so each overload compares without
        /// conversion. A difference exactly equal to the tolerance still counts as equal.
        /// </summary>
        public const float TemperatureToleranceF = 0.5f;
        public const double TemperatureTolerance = 0.5;

        public const float VolumeFlowToleranceF = 0.005f;
        public const double VolumeFlowTolerance = 0.005;

        public const float StaticPressureToleranceF = 1.0f;
        public const double StaticPressureTolerance = 1.0;

        public const float RelativeHumidityToleranceF = 0.5f;
        public const double RelativeHumidityTolerance = 0.5;

        /// <summary>
        /// Example: 20.0 and 20.5 differ by 0.5, which is not above 0.5, so they match. 20.0 and
        /// 20.6 do not.
        /// </summary>
        public static bool EqualTemperatures(float x, float y)
        {
            return Math.Abs(x - y) <= ServiceCache.TemperatureToleranceF;
        }

        public static bool EqualTemperatures(double x, double y)
        {
            return Math.Abs(x - y) <= ServiceCache.TemperatureTolerance;
        }

        public static bool EqualVolumeFlow(float x, float y)
        {
            return Math.Abs(x - y) <= ServiceCache.VolumeFlowToleranceF;
        }

        public static bool EqualVolumeFlow(double x, double y)
        {
            return Math.Abs(x - y) <= ServiceCache.VolumeFlowTolerance;
        }

        public static bool EqualStaticPressure(float x, float y)
        {
            return Math.Abs(x - y) <= ServiceCache.StaticPressureToleranceF;
        }

        public static bool EqualStaticPressure(double x, double y)
        {
            return Math.Abs(x - y) <= ServiceCache.StaticPressureTolerance;
        }

        public static bool EqualRelativeHumidity(float x, float y)
        {
            return Math.Abs(x - y) <= ServiceCache.RelativeHumidityToleranceF;
        }

        public static bool EqualRelativeHumidity(double x, double y)
        {
            return Math.Abs(x - y) <= ServiceCache.RelativeHumidityTolerance;
        }

        /// <summary>
        /// Returns false, with value set to default, when the key is null, absent, or stored with a
        /// result of another type. The is-check prevents an invalid cast when different result
        /// types are cached under one key.
        /// </summary>
        public static bool GetCachedValue<ResultType>(object key, out ResultType value)
        {
            object cached;

            if (key != null && ServiceCache._cache.TryGetValue(key, out cached) && cached is ResultType)
            {
                value = (ResultType)cached;

                return true;
            }

            value = default(ResultType);

            return false;
        }

        /// <summary>
        /// When more than 10000 entries exist, everything is dropped before inserting. With 10000
        /// entries the insert still goes in, so the cache holds at most 10001.
        /// </summary>
        public static void CacheValue<ResultType>(object key, ResultType value)
        {
            if (ServiceCache._cache.Count > 10000)
                ServiceCache._cache.Clear();

            // Struct keys are boxed, which is a copy, and cloneable keys are stored as their
            // clone, so later changes to the caller's object cannot alter a stored key. Keys that
            // are neither are silently not cached.
            if (key is ValueType)
                ServiceCache._cache[key] = value;
            else if (key is ICloneable)
                ServiceCache._cache[((ICloneable)key).Clone()] = value;
        }

        /// <summary>
        /// One dictionary shared by every caller in the process, comparing keys with their own
        /// Equals and GetHashCode overrides.
        /// </summary>
        private static Dictionary<object, object> _cache
            = new Dictionary<object, object>();
    }
}
