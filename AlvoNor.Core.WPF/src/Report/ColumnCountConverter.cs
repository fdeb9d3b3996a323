/*
 * Counts how many of the two climate contexts, winter and summer, have any component of the unit
 * with a nonzero state, giving 0, 1 or 2 as the report's column count. A value that is not
 * UnitData gives 0.
 */
using AlvoNor.Core.Project;
using System;
using System.Linq;
using System.Windows.Data;

namespace AlvoNor.Core.WPF.Report
{
    public class ColumnCountConverter : IValueConverter
    {
        public static readonly ColumnCountConverter Instance = new ColumnCountConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            UnitData data = value as UnitData;
            if (data == null)
                return 0;

            int count = 0;

            // Any stops at the first component whose winter state is nonzero. An empty component
            // list makes the context count as unused.
            bool winterEnabled = data.AllComponents.Any(c => ((LorsaRa.Physics.Flows.Helper.State(c.Specification, Contexts.WinterContextId) != 0.0)));
            if (winterEnabled)
                count++;

            bool summerEnabled = data.AllComponents.Any(c => ((LorsaRa.Physics.Flows.Helper.State(c.Specification, Contexts.SummerContextId) != 0.0)));
            if (summerEnabled)
                count++;

            return count;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
