using System.Globalization;

namespace LorsaRa.Common.MVVM.Validation
{
    /// <summary>
    /// Checks a value a user entered.
    /// </summary>
    public interface IValueValidator
    {
        /// <summary>
        /// Null or empty when <paramref name="value"/> is valid, else the text of the error.
        /// </summary>
        string Validate(object value, CultureInfo culture);
    }
}
