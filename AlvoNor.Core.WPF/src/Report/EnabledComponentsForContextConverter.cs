/*
 * Answers whether a unit has any component with a nonzero state in one climate context. A winter
 * instance and a summer instance are built through the private constructor. The summer instance
 * also answers false for inlet units, and any value that is not UnitData gives false.
 */
using AlvoNor.Core.Project;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace AlvoNor.Core.WPF.Report
{
    public class EnabledComponentsForContextConverter : IValueConverter
    {
        private string _context;

        private EnabledComponentsForContextConverter(string contextId)
        {
            _context = contextId;
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            UnitData data = value as UnitData;
            if (data == null || (_context == Contexts.SummerContextId && data.HVACUnitIsInletUnit))
                return false;

            // For a unit with three components whose summer states are 0, 0 and 1, the third
            // component makes the summer instance return true.
            bool anyEnabled = data.AllComponents.Any(c => ((LorsaRa.Physics.Flows.Helper.State(c.Specification, _context) != 0.0)));
            if (anyEnabled)
                return true;

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static readonly IValueConverter WinterInstance = new EnabledComponentsForContextConverter(Contexts.WinterContextId);
        public static readonly IValueConverter SummerInstance = new EnabledComponentsForContextConverter(Contexts.SummerContextId);
    }
}
