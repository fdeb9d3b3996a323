/*
 * Holds a report's print settings as change-notifying properties, exposed through the static
 * IProperty descriptors that AvailableProperties yields, and stores them through ISerializable and
 * the nested Activator. Each setter passes its own change test to SetValue. The two setters that
 * shape the page also announce ActualPageSize, which is computed on each read from the stored size
 * and orientation. Only page, margin, orientation, copy, colour, duplex, stapling, range and
 * culture values are written; the printer, the content area and the Available* lists are not, so
 * after reading they keep their defaults. The static FillSkippedPages and GetPageIndex turn a
 * typed page range into skipped indexes and map printed page positions back to document pages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Properties;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Reports
{
    /// <summary>
    /// How a report is printed: the paper, margins and orientation, the printer and its options,
    /// the pages to print and the language of the report. The Available* lists are what the
    /// selected printer offers; the view fills them.
    /// </summary>
    public class ReportSettingsData : NotifyPropertyChange, ISerializable, IHaveAvailableProperties
    {
        #region Fields

        /// <summary>
        /// These descriptors are built once in the static constructor, and AvailableProperties
        /// returns them in a fixed order.
        /// </summary>
        public static readonly IProperty PageSizeProperty;
        public static readonly IProperty PageMarginProperty;
        public static readonly IProperty PageOrientationProperty;
        public static readonly IProperty CopyCountProperty;
        public static readonly IProperty OutputColorProperty;
        public static readonly IProperty DuplexingProperty;
        public static readonly IProperty StaplingProperty;
        public static readonly IProperty PrintRangeProperty;
        public static readonly IProperty ReportCultureProperty;

        /// <summary>
        /// The defaults are A4 portrait with 20 mm margins, one colour copy, one-sided printing and
        /// no stapling; the activator keeps these values for anything that was not stored.
        /// </summary>
        private PageSize _pageSize = PageSize.Default;
        private Margin _pageMargin = Margin.Default;
        private PageOrientation _pageOrientation = PageOrientation.Portrait;
        private string _printer;
        private int _copyCount = 1;
        private OutputColor _outputColor = OutputColor.Color;
        private Duplexing _duplexing = Duplexing.OneSided;
        private Stapling _stapling = Stapling.None;
        private string _printRange;
        private CultureInfo _reportCulture;
        /// <summary>
        /// This stays at its default of 0 × 0 until it is set.
        /// </summary>
        private PageSize _actualPageWithoutMarginAndBorderSize;
        private OutputColor[] _availableOutputColors;
        private Duplexing[] _availableDuplexing;
        private Stapling[] _availableStaplings;
        private PageSizeWithName[] _availablePageSizes;

        #endregion

        #region Constructors

        static ReportSettingsData()
        {
            PageSizeProperty = PropertyDefinitions.Helper.PropertyOf<ReportSettingsData>(nameof(PageSize), true, false, nameof(PageSize));
            PageMarginProperty = PropertyDefinitions.Helper.PropertyOf<ReportSettingsData>(nameof(PageMargin), true, false, nameof(PageMargin));
            PageOrientationProperty = PropertyDefinitions.Helper.PropertyOf<ReportSettingsData>(nameof(PageOrientation), true, false, nameof(PageOrientation));
            CopyCountProperty = PropertyDefinitions.Helper.PropertyOf<ReportSettingsData>(nameof(CopyCount), true, false, nameof(CopyCount));
            OutputColorProperty = PropertyDefinitions.Helper.PropertyOf<ReportSettingsData>(nameof(OutputColor), true, false, nameof(OutputColor));
            DuplexingProperty = PropertyDefinitions.Helper.PropertyOf<ReportSettingsData>(nameof(Duplexing), true, false, nameof(Duplexing));
            StaplingProperty = PropertyDefinitions.Helper.PropertyOf<ReportSettingsData>(nameof(Stapling), true, false, nameof(Stapling));
            PrintRangeProperty = PropertyDefinitions.Helper.PropertyOf<ReportSettingsData>(nameof(PrintRange), true, false, nameof(PrintRange));
            ReportCultureProperty = PropertyDefinitions.Helper.PropertyOf<ReportSettingsData>(nameof(ReportCulture), true, false, nameof(ReportCulture));
            // Every descriptor is placed in the settings group, so a new descriptor must be added
            // to this array and to AvailableProperties to appear with the others.
            foreach (var property in new[] { PageSizeProperty, PageMarginProperty, PageOrientationProperty, CopyCountProperty, OutputColorProperty, DuplexingProperty, StaplingProperty, PrintRangeProperty, ReportCultureProperty })
            {
                Metadata.Group[property.Metadata] = Resources.Group_Settings;
            }
        }

        #endregion

        #region Properties - static

        /// <summary>
        /// The paper sizes the program offers; a printer's list is cut to these.
        /// </summary>
        public static PageSizeWithName[] SupportedPageSizes { get; set; }

        #endregion

        #region Properties

        public PageSize PageSize
        {
            get => _pageSize;
            set
            {
                // ActualPageSize has no field of its own, so its change is announced here, and in
                // PageOrientation, only when SetValue reports that the value really changed.
                if (SetValue(nameof(PageSize), !_pageSize.Equals(value), value, ref _pageSize, false))
                {
                    OnPropertyChanged(nameof(ActualPageSize));
                }
            }
        }

        public Margin PageMargin
        {
            get => _pageMargin;
            set => SetValue(nameof(PageMargin), !_pageMargin.Equals(value), value, ref _pageMargin, false);
        }

        public PageOrientation PageOrientation
        {
            get => _pageOrientation;
            set
            {
                // Switching between Landscape and ReverseLandscape also announces ActualPageSize,
                // although its value stays the same.
                if (SetValue(nameof(PageOrientation), _pageOrientation != value, value, ref _pageOrientation, false))
                {
                    OnPropertyChanged(nameof(ActualPageSize));
                }
            }
        }

        /// <summary>
        /// The page size turned as <see cref="PageOrientation"/> says: landscape pages are wider
        /// than high.
        /// </summary>
        public PageSize ActualPageSize
        {
            get
            {
                // The sides are sorted first, so the way round of the stored PageSize does not
                // matter: 1122.5 × 793.7 with Portrait still gives 793.7 × 1122.5, and with
                // Landscape gives 1122.5 × 793.7.
                double shortSide = System.Math.Min(_pageSize.Width, _pageSize.Height);
                double longSide = System.Math.Max(_pageSize.Width, _pageSize.Height);
                bool landscape = _pageOrientation == PageOrientation.Landscape || _pageOrientation == PageOrientation.ReverseLandscape;
                return landscape ? new PageSize(longSide, shortSide) : new PageSize(shortSide, longSide);
            }
        }

        /// <summary>
        /// The area left for content on a page; the report template sets it.
        /// </summary>
        public PageSize ActualPageWithoutMarginAndBorderSize
        {
            get => _actualPageWithoutMarginAndBorderSize;
            set => SetValue(nameof(ActualPageWithoutMarginAndBorderSize), !_actualPageWithoutMarginAndBorderSize.Equals(value), value, ref _actualPageWithoutMarginAndBorderSize, false);
        }

        /// <summary>
        /// The name of the printer; null for the default printer.
        /// </summary>
        public string Printer
        {
            get => _printer;
            set => SetValue(nameof(Printer), _printer != value, value, ref _printer, false);
        }

        public int CopyCount
        {
            get => _copyCount;
            set => SetValue(nameof(CopyCount), _copyCount != value, value, ref _copyCount, false);
        }

        public OutputColor OutputColor
        {
            get => _outputColor;
            set => SetValue(nameof(OutputColor), _outputColor != value, value, ref _outputColor, false);
        }

        public Duplexing Duplexing
        {
            get => _duplexing;
            set => SetValue(nameof(Duplexing), _duplexing != value, value, ref _duplexing, false);
        }

        public Stapling Stapling
        {
            get => _stapling;
            set => SetValue(nameof(Stapling), _stapling != value, value, ref _stapling, false);
        }

        /// <summary>
        /// The pages to print, e.g. "1-3, 5" (numbered from 1); empty prints all.
        /// </summary>
        public string PrintRange
        {
            get => _printRange;
            set => SetValue(nameof(PrintRange), _printRange != value, value, ref _printRange, false);
        }

        /// <summary>
        /// The language of the report; null for the program's.
        /// </summary>
        public CultureInfo ReportCulture
        {
            get => _reportCulture;
            // The static object.Equals handles null on either side, so switching between null and
            // a culture counts as a change.
            set => SetValue(nameof(ReportCulture), !Equals(_reportCulture, value), value, ref _reportCulture, false);
        }

        public OutputColor[] AvailableOutputColors
        {
            get => _availableOutputColors;
            // Arrays are compared by reference: a new array with the same items counts as a
            // change, while editing the current array in place raises nothing.
            set => SetValue(nameof(AvailableOutputColors), _availableOutputColors != value, value, ref _availableOutputColors, false);
        }

        public Duplexing[] AvailableDuplexing
        {
            get => _availableDuplexing;
            set => SetValue(nameof(AvailableDuplexing), _availableDuplexing != value, value, ref _availableDuplexing, false);
        }

        public Stapling[] AvailableStaplings
        {
            get => _availableStaplings;
            set => SetValue(nameof(AvailableStaplings), _availableStaplings != value, value, ref _availableStaplings, false);
        }

        public PageSizeWithName[] AvailablePageSizes
        {
            get => _availablePageSizes;
            set => SetValue(nameof(AvailablePageSizes), _availablePageSizes != value, value, ref _availablePageSizes, false);
        }

        /// <summary>
        /// The settings a user edits.
        /// </summary>
        public virtual IEnumerable<IProperty> AvailableProperties
        {
            // A derived class can override this property to yield more or fewer descriptors.
            get
            {
                yield return PageSizeProperty;
                yield return PageMarginProperty;
                yield return PageOrientationProperty;
                yield return CopyCountProperty;
                yield return OutputColorProperty;
                yield return DuplexingProperty;
                yield return StaplingProperty;
                yield return PrintRangeProperty;
                yield return ReportCultureProperty;
            }
        }

        #endregion

        #region Methods - static

        /// <summary>
        /// Fills <paramref name="skippedPages"/> with the indexes (from 0) of the pages that
        /// <paramref name="printRange"/> leaves out, of <paramref name="pageCount"/> pages. An
        /// empty range leaves none out; a part that is not a page number or a range of them is
        /// ignored.
        /// </summary>
        public static void FillSkippedPages(string printRange, List<int> skippedPages, int pageCount)
        {
            // The argument is validated before Clear, so a null list fails at once; any earlier
            // contents of the list are always discarded.
            ValidationHelper.ValidateNonNullArgument(skippedPages, nameof(skippedPages));
            skippedPages.Clear();
            // A null, empty or blank range prints every page, so the list stays empty.
            if (string.IsNullOrWhiteSpace(printRange))
            {
                return;
            }
            var printed = new HashSet<int>();
            // Commas and semicolons both separate parts, and the empty parts left by doubled
            // separators are dropped.
            foreach (string part in printRange.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Example with 6 pages and "1-3, 5": the parts "1-3" and " 5" give pages 1, 2, 3
                // and 5, stored as indexes 0, 1, 2 and 4. A part such as "-3" has an empty lower
                // bound and is ignored, as is "1-2-3".
                string[] bounds = part.Split('-');
                if (bounds.Length == 1 && int.TryParse(bounds[0].Trim(), out int page))
                {
                    printed.Add(page - 1);
                }
                else if (bounds.Length == 2
                    && int.TryParse(bounds[0].Trim(), out int from)
                    && (int.TryParse(bounds[1].Trim(), out int to) || (bounds[1].Trim().Length == 0 && (to = pageCount) > 0)))
                {
                    // An open range such as "4-" runs to pageCount, so with 6 pages it prints
                    // pages 4 to 6; with pageCount 0 the open range is ignored. A reversed range
                    // such as "5-3" adds nothing.
                    for (int i = from; i <= to; i++)
                    {
                        printed.Add(i - 1);
                    }
                }
            }
            // Only indexes 0 to pageCount - 1 are checked, so page numbers below 1 or beyond the
            // document have no effect, and the skipped list comes out in ascending order. In the
            // example above, the skipped indexes are 3 and 5.
            for (int i = 0; i < pageCount; i++)
            {
                if (!printed.Contains(i))
                {
                    skippedPages.Add(i);
                }
            }
        }

        /// <summary>
        /// The index of the <paramref name="pageIndex"/>-th printed page among all pages, passing
        /// over the skipped ones (ascending); without skipped pages the index itself.
        /// </summary>
        public static int GetPageIndex(int pageIndex, IList<int> skippedPageNumbers)
        {
            // With no skipped pages, printed and document indexes are the same.
            if (skippedPageNumbers == null || skippedPageNumbers.Count == 0)
            {
                return pageIndex;
            }
            // The skipped indexes are walked in ascending order, and the position moves past each
            // one that lies at or before it. Example: pageIndex 2 with skipped {3, 0} sorts to 0,
            // 3; 0 ≤ 2 gives 3, then 3 ≤ 3 gives 4, so the third printed page is document index 4,
            // since the printed indexes are 1, 2, 4 and 5.
            int index = pageIndex;
            foreach (int skipped in skippedPageNumbers.OrderBy(i => i))
            {
                if (skipped <= index)
                {
                    index++;
                }
                else
                {
                    // Because the indexes are sorted, the loop can stop at the first skipped index
                    // past the position.
                    break;
                }
            }
            return index;
        }

        #endregion

        #region Methods

        public virtual void Serialize(ISerializationData data)
        {
            // Size and margin are written as separate doubles under fixed names that
            // FillProperties reads back; renaming one of these names loses the stored value.
            data.AddValueType(_pageSize.Width, "PageWidth");
            data.AddValueType(_pageSize.Height, "PageHeight");
            data.AddValueType(_pageMargin.Left, "MarginLeft");
            data.AddValueType(_pageMargin.Top, "MarginTop");
            data.AddValueType(_pageMargin.Right, "MarginRight");
            data.AddValueType(_pageMargin.Bottom, "MarginBottom");
            // Enums are written as their names and read back with Enum.TryParse, so renaming an
            // enum member makes its stored value fall back to the default.
            data.Add(_pageOrientation.ToString(), nameof(PageOrientation));
            data.AddValueType(_copyCount, nameof(CopyCount));
            data.Add(_outputColor.ToString(), nameof(OutputColor));
            data.Add(_duplexing.ToString(), nameof(Duplexing));
            data.Add(_stapling.ToString(), nameof(Stapling));
            data.Add(_printRange, nameof(PrintRange));
            // A culture is stored by its name, or as null when it is unset.
            data.Add(_reportCulture?.Name, nameof(ReportCulture));
        }

        #endregion

        #region Nested

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            public virtual object CreateObject(IDeserializationData data)
            {
                // The fresh object supplies the defaults that FillProperties falls back to.
                return new ReportSettingsData();
            }

            /// <summary>
            /// Sets the stored values without raising changes; a value not stored keeps its
            /// default.
            /// </summary>
            public virtual void FillProperties(IDeserializationData data, object item)
            {
                var settings = (ReportSettingsData)item;
                // Assigning the fields directly skips SetValue; ActualPageSize still reflects the
                // new values because it is computed on each read.
                settings._pageSize = new PageSize(
                    data.GetPropertyValue("PageWidth", settings._pageSize.Width),
                    data.GetPropertyValue("PageHeight", settings._pageSize.Height));
                settings._pageMargin = new Margin(
                    data.GetPropertyValue("MarginLeft", settings._pageMargin.Left),
                    data.GetPropertyValue("MarginTop", settings._pageMargin.Top),
                    data.GetPropertyValue("MarginRight", settings._pageMargin.Right),
                    data.GetPropertyValue("MarginBottom", settings._pageMargin.Bottom));
                settings._pageOrientation = ParseEnum(data, nameof(PageOrientation), settings._pageOrientation);
                settings._copyCount = data.GetPropertyValue(nameof(CopyCount), settings._copyCount);
                settings._outputColor = ParseEnum(data, nameof(OutputColor), settings._outputColor);
                settings._duplexing = ParseEnum(data, nameof(Duplexing), settings._duplexing);
                settings._stapling = ParseEnum(data, nameof(Stapling), settings._stapling);
                // Unlike the other values, a missing range falls back to null rather than to the
                // object's current value.
                settings._printRange = data.GetPropertyValue<string>(nameof(PrintRange), null);
                string cultureName = data.GetPropertyValue<string>(nameof(ReportCulture), null);
                // An empty or missing name restores the program's language;
                // CultureInfo.GetCultureInfo throws CultureNotFoundException for a name this
                // system does not know.
                settings._reportCulture = string.IsNullOrEmpty(cultureName) ? null : CultureInfo.GetCultureInfo(cultureName);
            }

            private static T ParseEnum<T>(IDeserializationData data, string name, T defaultValue) where T : struct, Enum
            {
                string text = data.GetPropertyValue<string>(name, null);
                // A missing value gives null text, which Enum.TryParse rejects, so the default is
                // kept; an unknown name is handled the same way.
                return Enum.TryParse(text, out T value) ? value : defaultValue;
            }
        }

        #endregion
    }
}
