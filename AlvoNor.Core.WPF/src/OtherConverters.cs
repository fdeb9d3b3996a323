/*
 * One-way WPF value converters for bindings: every ConvertBack throws, and the static Instance
 * fields give shared objects for the stateless ones. They reshape bound data: a scene node is
 * re-rooted under a factory-made parent, a width is reduced by a margin, a culture becomes its
 * language name, and report settings are reduced to a yes/no check.
 */
using LorsaRa.Modelling.Scene.Nodes;
using AlvoNor.Core.Properties;
using AlvoNor.Core.Report;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using LorsaRa.Math.LinearAlgebra;

namespace AlvoNor.Core.WPF
{
    public class SceneNodeConverter<V> : IValueConverter where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Factory for the parent node; it is called on every Convert, so each conversion gets its
        /// own parent.
        /// </summary>
        private Func<ISceneNode<V>> _createNodeFunc;

        public SceneNodeConverter(Func<ISceneNode<V>> createNodeFunc)
        {
            _createNodeFunc = createNodeFunc;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ISceneNode<V> node = value as ISceneNode<V>;
            if (node == null)
            {
                return null;
            }
            ISceneNode<V> node2 = _createNodeFunc();
            // The clone, not the bound node, loses its transformation and is added under the new
            // parent.
            node = node.Clone() as ISceneNode<V>;
            node.Transformation = null;
            node2.Children.Add(node);
            return node2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class WidthConverter : IValueConverter
    {
        public static readonly WidthConverter Instance = new WidthConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double, or the cast throws.
            double num = (double)value;
            if (parameter is double)
            {
                // A double parameter is subtracted with no lower bound, so the result can be
                // negative.
                return num - (double)parameter;
            }
            if (parameter is string)
            {
                // A string parameter is parsed with the thread's current culture and the result is
                // floored at zero: width 300 with "20" gives 280, and with "400" gives 0.
                return Math.Max(num - double.Parse(parameter as string), 0.0);
            }
            // Any other parameter, including none, returns the width unchanged.
            return num;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class CultureToTranslatedNameConverter : IValueConverter
    {
        public static readonly CultureToTranslatedNameConverter Instance = new CultureToTranslatedNameConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            CultureInfo cultureInfo = value as CultureInfo;
            if (cultureInfo == null)
            {
                return value;
            }
            // Climbs from a specific culture to its neutral parent, for example cs-CZ to cs. The
            // LCID test stops at the invariant culture, whose Parent is itself and never null.
            while (cultureInfo.Parent != null && (!cultureInfo.IsNeutralCulture && cultureInfo.LCID != CultureInfo.InvariantCulture.LCID))
            {
                cultureInfo = cultureInfo.Parent;
            }
            // Czech, Slovak and English use localized resource names; other languages fall back to
            // the framework's DisplayName.
            switch (cultureInfo.TwoLetterISOLanguageName)
            {
                case "cs":
                    return Resources.CzechLanguage;
                case "sk":
                    return Resources.SlovakLanguage;
                case "en":
                    return Resources.EnglishLanguage;
                default:
                    return cultureInfo.DisplayName;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class SummaryInformationVerificationConverter : IValueConverter
    {
        public static readonly SummaryInformationVerificationConverter Instance = new SummaryInformationVerificationConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ReportSettingsData settings = value as ReportSettingsData;
            if (settings == null)
            {
                // With no settings object the check passes.
                return true;
            }
            Item[] array = settings.Items.Where((Item i) => i.IsEnabled).ToArray();
            // Exactly three enabled items are required; a fourth enabled item fails the check even
            // if the three Ids below are present.
            if (array.Length != 3)
            {
                return false;
            }
            // Each of the three Ids must occur among the enabled items, so three enabled items
            // with a repeated Id fail.
            return array.Any((Item i) => i.Id == "UnitTechnicalData") && array.Any((Item i) => i.Id == "Report_ShowDimensions") && array.Any((Item i) => i.Id == "SummaryInformation");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
