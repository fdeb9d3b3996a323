/*
 * WPF converter that shows a RelayCommandBase's registered shortcuts, looked up by its Name. A
 * non-command passes a null name and gets null, and a command without gestures gets an empty
 * string. ConvertBack throws.
 */
using LorsaRa.Common.MVVM;
using System;
using System.Globalization;
using System.Windows.Data;

namespace LorsaRa.UI.WPF.MVVM
{
    public class CommandShortcutsConverter : IValueConverter
    {
        //Public properties
        public static readonly CommandShortcutsConverter Instance = new();

        //IValueConverter implementation.
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return CommandInputBindings.Instance.FormatShortcuts((value as RelayCommandBase)?.Name);
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
