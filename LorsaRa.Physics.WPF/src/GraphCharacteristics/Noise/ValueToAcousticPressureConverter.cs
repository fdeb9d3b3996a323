using System.Globalization;
using System.Windows.Data;

namespace LorsaRa.Physics.WPF.GraphCharacteristics.Noise;

/// <summary>
/// Represents the converted form <see cref="Physics.Noises.Noise"/> to acoustic pressure <see cref="double"/>.
/// </summary>
public class ValueToAcousticPressureConverter : IValueConverter
{
    /// <summary>
    /// Gets the shared <see cref="ValueToAcousticPressureConverter"/> instance.
    /// </summary>
    public static ValueToAcousticPressureConverter Instance = new ValueToAcousticPressureConverter();

    /// <summary>
    /// Returns the acoustic value of the noise at the index given as the converter parameter; a
    /// missing parameter or a value that is not a Noise gives NaN.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (parameter == null)
        {
            return double.NaN;
        }

        // The parameter must convert to double, such as a numeric string from XAML; a non-numeric
        // string throws here.
        var index = System.Convert.ToDouble(parameter);
        if (value is Physics.Noises.Noise noise)
        {
            return noise.AcousticData[index];
        }
        return double.NaN;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
