/*
 * Converts a recuperator type value to display text through the report data's formatter for WPF
 * bindings, and passes any other value through unchanged; converting back is not supported.
 */
namespace AlvoNor.Core.WPF
{
    public class RecuperatorTypeToTextConverter : System.Windows.Data.IValueConverter
    {
        public object? Convert(object? value, System.Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            if (value is LorsaRa.Products.HVAC.Components.Recuperator.Type type)
            {
                return AlvoNor.Core.Report.ProductData.RecuperatorData.RecuperatorTypeToText(type);
            }
            return value;
        }

        public object? ConvertBack(object? value, System.Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            throw new System.NotSupportedException();
        }


        /// <summary>
        /// Shared instance; the converter has no fields, so one object can serve every binding.
        /// </summary>
        public static AlvoNor.Core.WPF.RecuperatorTypeToTextConverter Instance = new RecuperatorTypeToTextConverter();
    }
}
