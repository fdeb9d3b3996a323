using LorsaRa.Common;
using LorsaRa.Common.MVVM.Validation;
using System.Globalization;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// A validation rule implementation which is using an <see cref="IValueValidator"/>
    /// interface.
    /// </summary>
    public class ValidatorValidationRule : ValidationRule
    {
        private IValueValidator _validator;

        /// <summary>
        /// Constructs a new <see cref="ValidatorValidationRule"/>.
        /// </summary>
        /// <param name="validator">The validator.</param>
        public ValidatorValidationRule(IValueValidator validator)
        {
            ValidationHelper.ValidateNonNullArgument(validator, nameof(validator));
            _validator = validator;
            // Also validates when the target is updated from the source, not only when the user
            // enters a value.
            ValidatesOnTargetUpdated = true;
        }


        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A null or empty message means the value is valid; any other text is shown as the
            // error.
            var result = _validator.Validate(value, null);

            return string.IsNullOrEmpty(result) ? ValidationResult.ValidResult : new ValidationResult(false, result);
        }
    }
}
