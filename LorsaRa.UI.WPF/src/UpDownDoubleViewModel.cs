using LorsaRa.Common;
using LorsaRa.Common.Qualities;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// A built-in up down view model for <see langword="double"/> values.
    /// </summary>
    public class UpDownDoubleViewModel : UpDownViewModel<double>
    {
        /// <summary>
        /// Constructs a new <see cref="UpDownDoubleViewModel"/>.
        /// </summary>
        public UpDownDoubleViewModel() : base("0")
        {
        }

        /// <summary>
        /// Constructs a new <see cref="UpDownDoubleViewModel"/>.
        /// </summary>
        /// <param name="model">The model.</param>
        public UpDownDoubleViewModel(double model) : base(model, model.ToString())
        {
        }

        /// <summary>
        /// Gets the step change for the specified <paramref name="quality"/>.
        /// </summary>
        /// <param name="quality">The quality.</param>
        /// <returns>The step change.</returns>
        public static double GetStepChange(IQuality<double> quality)
        {
            // Stays 0 when the quality is null or has no registered step, and a step of 0 hides
            // the up/down buttons.
            double result = 0;

            // TryGetValue writes default(double), which is 0, on a miss, so the result is 0 either
            // way.
            if (!TypeHelper.IsNull(quality))
                QualityContextIdToStep.TryGetValue(quality.Context.Id, out result);

            return result;
        }

        /// <inheritdoc />
        protected override double AddValues(double first, double second)
        {
            return first + second;
        }

        /// <inheritdoc />
        protected override double SubtractValues(double first, double second)
        {
            return first - second;
        }

        /// <inheritdoc />
        protected override bool TryParse(string textValue, out double value)
        {
            // Parses with the current culture, so "1,5" reads as 1.5 only where the comma is the
            // decimal separator.
            return double.TryParse(textValue, out value);
        }
    }
}
