/*
 * Range rule for a temperature stored in kelvin and shown in Celsius. Its bounds are 223.15 K and
 * 323.15 K with the lower bound excluded, so 323.15 passes, 223.15 fails, and "300" parses and
 * passes. The error text uses "(" for the open bound and "]" for the closed one, with both limits
 * converted to °C. Text that cannot be parsed, such as "warm", also returns an error.
 */
using System.Globalization;
using LorsaRa.Common.MVVM.Validation;
using LorsaRa.Common.Qualities;

namespace LorsaRa.Common.Tests
{
    public class AppValidationTests
    {
        [Fact]
        public void RangeValidationRule_ChecksBothBoundsAndShowsTheLimitsInTheDisplayUnit()
        {
            // As the default inlet temperature: stored in K, shown in °C, the lower bound excluded.
            var rule = new RangeValidationRule<double>(273.15 - 50.0, 273.15 + 50.0, false, true, SI.Base.Kelvin, SI.Derived.Celsius);

            Assert.Null(rule.Validate(273.15 + 50.0, CultureInfo.InvariantCulture));
            Assert.Null(rule.Validate("300", CultureInfo.InvariantCulture));
            string error = rule.Validate(273.15 - 50.0, CultureInfo.InvariantCulture);
            Assert.Contains("(-50 °C", error);
            Assert.Contains("50 °C]", error);
            Assert.NotNull(rule.Validate("warm", CultureInfo.InvariantCulture));
        }
    }
}
