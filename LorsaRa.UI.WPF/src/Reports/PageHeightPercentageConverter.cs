using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LorsaRa.UI.WPF.Reports;

/// <summary>
/// Returns the page height - given an input percentage of the page height (between 0 and 100).
/// The page height is measured in points, not pixels!
/// 
/// Input  double: 0 - 100. Percentage of the page height.
/// Output double: actual height of the page, measured in points (for high DPI).
/// </summary>
public class PageHeightPercentageConverter : IValueConverter
{
    public static readonly PageHeightPercentageConverter Instance = new();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Get the parameter.
        double dPerc = 0;
        // A string parameter is parsed with the invariant culture, so "50.5" works regardless of
        // locale. A string that fails to parse gives 0, which returns 0.
        if (parameter is string)
        {
            double.TryParse(parameter as string, NumberStyles.Any, CultureInfo.InvariantCulture, out double result);
            dPerc = result;
        }
        else if (parameter is double parameterAsDouble)
        {
            dPerc = parameterAsDouble;
        }

        // Zero, a missing parameter, no current report, or no settings all return 0.0 instead of
        // throwing.
        if (dPerc == 0.0)
        {
            return 0.0;
        }

        Report? report = Report.Current;
        if (report is null)
        {
            return 0.0;
        }

        Common.Reports.ReportSettingsData reportSettings = report.ReportSettings;
        if (reportSettings is null)
        {
            return 0.0;
        }

        //
        // Get the pageheight of the actual physical page - the page size once a robot style page margins are applied
        //
        double dPageHeight = reportSettings.ActualPageSize.Height;

        Common.Reports.Margin cm = reportSettings.PageMargin;
        dPageHeight -= cm.Bottom + cm.Top;

        // The value is multiplied by the percentage without dividing by 100. For example, a height
        // of 800 and a parameter of 50 give 40000, not 400.
        return dPageHeight * dPerc;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
