/*
 * A validation rule that fails when the input equals BadValue, optionally after passing it back
 * through a converter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Globalization;

namespace LorsaRa.UI.WPF
{
  public class BadValueValidationRule : ValidationRule
  {
    #region Fields

    private IValueConverter _converter;
    private object _converterParameter;
    private Type _converterTargetType;
    /// <summary>
    /// BadValue starts as UnsetValue, so a null input passes until BadValue is set to null.
    /// </summary>
    private object _badValue = DependencyProperty.UnsetValue;

    #endregion

    #region Constructors

    public BadValueValidationRule()
    {

    }

    public BadValueValidationRule(
      IValueConverter converter, object converterParameter, Type converterTargetType)
    {
      Converter = converter;
      ConverterParameter = converterParameter;
      ConverterTargetType = converterTargetType;
    }


    #endregion

    #region Properties

    public IValueConverter Converter
    {
      get => _converter;
      set => _converter = value;
    }

    public object ConverterParameter {
      get => _converterParameter;
      set => _converterParameter = value;
    }

    public Type ConverterTargetType
    {
      get => _converterTargetType;
      set => _converterTargetType = value;
    }

    public object BadValue
    {
      get { return _badValue; }
      set { _badValue = value; }
    }

    #endregion

    #region Methods

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      if (Converter != null)
      {
        try
        {
          // If the converter throws, the input is invalid and the exception becomes the error
          // content.
          value = Converter.ConvertBack(value, ConverterTargetType, ConverterParameter, cultureInfo);
        }
        catch (Exception ex) { return new ValidationResult(false, ex); }
      }

      // object.Equals handles nulls on either side. For example, with BadValue 0 and a converter
      // that turns "0" into 0, the result is invalid with null error content.
      return new ValidationResult(!object.Equals(value, BadValue), null);
    }

    #endregion
  }
}
