/*
 * WPF converter that turns a RelayCommandBase into info text by passing its name, text and
 * description to the shared CommandInputBindings instance. Conversion runs one way only, and
 * ConvertBack throws.
 */
using LorsaRa.Common.MVVM;
using System;
using System.Globalization;
using System.Windows.Data;

namespace LorsaRa.UI.WPF.MVVM
{
    public class CommandInfoTextConverter : IValueConverter
    {
        //Public properties
        public static readonly CommandInfoTextConverter Instance = new();

        //IValueConverter implementation
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Any value that is not a RelayCommandBase, including null, gives a null result.
            if (value is not RelayCommandBase command) 
                return null;
            return CommandInputBindings.Instance.FormatInfoText(command.Name, command.Text, command.Description);
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }   
    }
}
