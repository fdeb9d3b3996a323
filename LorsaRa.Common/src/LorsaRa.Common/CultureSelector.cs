using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using LorsaRa.Common.Events;

namespace LorsaRa.Common
{
    /// <summary>
    /// The culture the program shows its texts and numbers in, and the cultures it offers.
    /// Setting <see cref="Culture"/> raises PropertyChanged with the old and new culture.
    /// </summary>
    public class CultureSelector : NotifyPropertyChange
    {
        #region Fields

        private static CultureSelector _instance;
        private CultureInfo _culture;

        #endregion

        #region Constructors

        private CultureSelector(CultureInfo culture)
        {
            _culture = culture;
            Apply(culture);
        }

        #endregion

        #region Properties

        public static CultureSelector Instance => _instance;

        /// <summary>
        /// Names of the cultures the program offers; set before <see cref="Initialize"/>.
        /// </summary>
        public static string[] UsableCultureNames { get; set; } = new[] { "cs", "sk", "en" };

        /// <summary>
        /// Name of the culture <see cref="Initialize"/> selects; null or empty keeps the culture
        /// of the system.
        /// </summary>
        public static string InitialCultureName { get; set; }

        public CultureInfo Culture
        {
            get => _culture;
            set
            {
                ValidationHelper.ValidateNonNullArgument(value, nameof(value));
                if (!Equals(_culture, value))
                {
                    Apply(value);
                }
                SetValue(nameof(Culture), !Equals(_culture, value), value, ref _culture, false);
            }
        }

        /// <summary>
        /// The invariant culture, then the offered ones.
        /// </summary>
        public IEnumerable<CultureInfo> UsableCultures
        {
            get
            {
                yield return CultureInfo.InvariantCulture;
                foreach (var culture in UsableCulturesWithoutInvariant)
                {
                    yield return culture;
                }
            }
        }

        public IEnumerable<CultureInfo> UsableCulturesWithoutInvariant => (UsableCultureNames ?? new string[0])
            .Where(name => !string.IsNullOrEmpty(name))
            .Select(CultureInfo.GetCultureInfo);

        #endregion

        #region Methods

        /// <summary>
        /// Makes <see cref="Instance"/> with <see cref="InitialCultureName"/> or the system's
        /// culture; a second call keeps the first instance.
        /// </summary>
        public static void Initialize()
        {
            if (_instance != null)
            {
                return;
            }
            CultureInfo culture = string.IsNullOrEmpty(InitialCultureName)
                ? CultureInfo.CurrentUICulture
                : CultureInfo.GetCultureInfo(InitialCultureName);
            _instance = new CultureSelector(culture);
        }

        /// <summary>
        /// Switches the current thread to <paramref name="culture"/> until the result is disposed;
        /// null keeps the culture.
        /// </summary>
        public IDisposable SetTemporaryCulture(CultureInfo culture)
        {
            return new TemporaryCulture(culture);
        }

        private static void Apply(CultureInfo culture)
        {
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        #endregion

        #region Nested

        private sealed class TemporaryCulture : IDisposable
        {
            private readonly CultureInfo _culture;
            private readonly CultureInfo _uiCulture;
            private readonly bool _changed;

            public TemporaryCulture(CultureInfo culture)
            {
                _culture = Thread.CurrentThread.CurrentCulture;
                _uiCulture = Thread.CurrentThread.CurrentUICulture;
                if (culture != null)
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;
                    _changed = true;
                }
            }

            public void Dispose()
            {
                if (_changed)
                {
                    Thread.CurrentThread.CurrentCulture = _culture;
                    Thread.CurrentThread.CurrentUICulture = _uiCulture;
                }
            }
        }

        #endregion
    }
}
