/*
 * Turns a unit's data into a Visibility for the report. The result is visible unless both the
 * winter and the summer context have at least one component with a nonzero state, and it is
 * collapsed for any value that is not UnitData.
 */
using AlvoNor.Core.Project;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace AlvoNor.Core.WPF.Report
{
    public class BranchDescriptionVisibilityConverter : IValueConverter
    {
        public static readonly BranchDescriptionVisibilityConverter Instance = new BranchDescriptionVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            UnitData data = value as UnitData;
            if (data == null)
                return Visibility.Collapsed;

            // The count ends as 0, 1 or 2. With both contexts active it reaches 2 and the
            // description collapses; with one context or none it stays visible.
            int count = 0;

            bool winterEnabled = data.AllComponents.Any(c => ((LorsaRa.Physics.Flows.Helper.State(c.Specification, Contexts.WinterContextId) != 0.0)));
            if (winterEnabled)
                count++;

            bool summerEnabled = data.AllComponents.Any(c => ((LorsaRa.Physics.Flows.Helper.State(c.Specification, Contexts.SummerContextId) != 0.0)));
            if (summerEnabled)
                count++;

            return count < 2 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
