/*
 * Gives the height of a unit's render window as a share of the page height. The share is 40
 * percent when at most one of the winter and summer contexts has a component with a nonzero state,
 * and 20 percent when both do. The share is handed to PageHeightPercentageConverter and its result
 * is returned; values that are not UnitData give 0.
 */
using LorsaRa.UI.WPF.Reports;
using AlvoNor.Core.Project;
using System;
using System.Linq;
using System.Windows.Data;

namespace AlvoNor.Core.WPF.Report
{
    public class RenderWindowHeightConverter : IValueConverter
    {
        public static readonly RenderWindowHeightConverter Instance = new RenderWindowHeightConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            UnitData data = value as UnitData;
            if (data == null)
                return 0;

            int count = 0;

            bool winterEnabled = data.AllComponents.Any(c => ((LorsaRa.Physics.Flows.Helper.State(c.Specification, Contexts.WinterContextId) != 0.0)));
            if (winterEnabled)
                count++;

            bool summerEnabled = data.AllComponents.Any(c => ((LorsaRa.Physics.Flows.Helper.State(c.Specification, Contexts.SummerContextId) != 0.0)));
            if (summerEnabled)
                count++;

            double percentage = 0.4;
            if (count > 1)
                percentage = 0.20;

            // Only the parameter carries information here, since the value passed is null. For two
            // active contexts the parameter is 0.20.
            return PageHeightPercentageConverter.Instance.Convert(null, typeof(double), percentage, System.Globalization.CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
