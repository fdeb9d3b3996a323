using LorsaRa.Common.Qualities;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Editor of a number with its quality (unit); the plain value and its quality make a
    /// <see cref="QualifiedValue{T}"/> of double.
    /// </summary>
    public class QualifiedDoubleEditor : QualifiedValueEditor<double>
    {
        protected override IQualifiedValue<double> CreateQualifiedValue(double value, IQuality quality)
        {
            return new QualifiedValue<double>(value, quality);
        }
    }
}
