using System;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

namespace LorsaRa.Common.Qualities
{
    /// <summary>
    /// Conversion of values between units, and the making and showing of units.
    /// </summary>
    public static class Helper
    {
        #region Methods

        /// <summary>
        /// Converts <paramref name="value"/> from <paramref name="fromQuality"/> into
        /// <paramref name="toQuality"/>, e.g. 3600 m³/h into 1 m³/s or 20 °C into 293.15 K.
        /// A value without a unit on either side stays as it is.
        /// </summary>
        /// <exception cref="ArgumentException">A unit is not one for values of type <typeparamref name="T"/>.</exception>
        /// <exception cref="InvalidOperationException">The units measure different dimensions, e.g. Pa and m³/s.</exception>
        public static T Convert<T>(this T value, IQuality fromQuality, IQuality toQuality)
        {
            if (fromQuality == null || toQuality == null || fromQuality.Id == toQuality.Id)
            {
                return value;
            }

            var from = fromQuality as IQuality<T>;
            var to = toQuality as IQuality<T>;
            if (from == null || to == null)
            {
                throw new ArgumentException(string.Format("{0} and {1} must both be units of {2} values.", fromQuality.Shortcut, toQuality.Shortcut, typeof(T).Name));
            }
            if (from.Dimension != to.Dimension)
            {
                throw new InvalidOperationException(string.Format("{0} ({1}) cannot be converted into {2} ({3}).", from.Shortcut, from.Dimension, to.Shortcut, to.Dimension));
            }

            return to.FromBase(from.ToBase(value));
        }

        /// <summary>The unit with a prefix, e.g. m and milli give mm.</summary>
        public static Quality<T> Multiply<T>(Quality<T> quality, Prefix prefix, string name = null, string shortcut = null, double offset = 0.0) where T : INumber<T>
        {
            ValidationHelper.ValidateNonNullArgument(quality, nameof(quality));

            return quality.Multiply(prefix, name, shortcut, offset);
        }

        /// <summary>The unit of differences of <paramref name="quality"/>, e.g. °C gives the unit of a temperature difference.</summary>
        public static Quality<T> Difference<T>(Quality<T> quality, string name = null, string shortcut = null, double offset = 0.0) where T : INumber<T>
        {
            ValidationHelper.ValidateNonNullArgument(quality, nameof(quality));

            return quality.Difference(name, shortcut, offset);
        }

        /// <summary>The symbol as it is shown after a value; no symbol gives an empty text.</summary>
        public static string FormatQualityShortcut(string shortcut)
        {
            return shortcut ?? string.Empty;
        }

        /// <summary>A stable id made from a text, so the same unit made twice gets the same id.</summary>
        internal static Guid CreateId(string key)
        {
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(key)));
        }

        #endregion
    }
}
