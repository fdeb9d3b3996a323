/*
 * Tells a report binding whether mixing-valve schemes should be shown. It reads the
 * report-settings item whose Id is "ValveSchemes" and returns its IsEnabled flag.
 */
using System;
using System.Linq;
using System.Windows.Data;
using AlvoNor.Core.Report;

namespace AlvoNor.Core.WPF.Report
{
    public class AddMixingValvesConverter : IValueConverter
    {
        #region Constants
        public static readonly AddMixingValvesConverter Instance = new AddMixingValvesConverter();
        #endregion

        #region Operations
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // When the value is not a ReportSettingsData, has no Items, or has no "ValveSchemes"
            // entry, the null chain ends in true, so the schemes are shown by default.
            var ReportSettingsData = value as ReportSettingsData;
            var Item = ReportSettingsData?.Items?.FirstOrDefault(i => i.Id == "ValveSchemes");
            return Item?.IsEnabled ?? true;
        }

        /// <summary>
        /// The converter is one-way; binding back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
