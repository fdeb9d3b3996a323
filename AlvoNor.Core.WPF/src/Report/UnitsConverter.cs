/*
 * Turns a project into one report page entry per non-empty unit, pairing each unit with the
 * project's report settings. A value that is not a Project gives null.
 */
using AlvoNor.Core.Project;
using AlvoNor.Core.Report;
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace AlvoNor.Core.WPF.Report
{
    public class UnitsConverter : IValueConverter
    {
        public static UnitsConverter Instance = new UnitsConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Core.Project.Project project = value as Core.Project.Project;

            if (project == null)
                return null;

            var pages = new List<Tuple<UnitData, ReportSettingsData>>();
            // A project with no non-empty units yields an empty list rather than null.
            foreach (var unit in project.NonEmptyUnits)
            {
                pages.Add(new Tuple<UnitData, ReportSettingsData>(unit, project.ReportSettings));
            }

            return pages;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
