/*
 * A binding validation rule for one page-size component (width or height). It converts the input
 * to Double and passes it to PageSizeWithName.ValidateSizeComponent, treating any exception as a
 * failure.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using LorsaRa.Common;
using LorsaRa.Common.Reports;


namespace LorsaRa.UI.WPF.Reports
{
	public class PageSizeComponentValidationRule : ValidationRule
	{
		public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
		{
			Boolean isValid;
			Object errorContentOfInvalidReason = null;
			try
			{
				PageSizeWithName.ValidateSizeComponent(value.ConvertTo<Double>(), null);
				isValid = true;
			}
			catch (Exception ex)
			{
				isValid = false;
				// The exception object itself becomes the error content, so the binding's
				// validation error carries the thrown exception.
				errorContentOfInvalidReason = ex;
			}
			return new ValidationResult(isValid, errorContentOfInvalidReason);
		}
	}
}
