/*
 * Shows the validation error that a ViewModelValidator reports for one named property. Setting
 * Validator moves a PropertyChanged subscription from the old validator to the new one. That
 * handler, and any change to Property, calls Update. Update copies GetError for the property into
 * Error and hides the control when the text is empty.
 */
using LorsaRa.Common.MVVM.Validation;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF.MVVM
{
  public class ValidatorViewer : Control
  {
    public static readonly DependencyProperty PropertyProperty = DependencyProperty.Register(nameof(Property), typeof(string), typeof(ValidatorViewer), new PropertyMetadata(null, OnPropertyChanged));
    public static readonly DependencyProperty ErrorProperty = DependencyProperty.Register(nameof(Error), typeof(string), typeof(ValidatorViewer), new PropertyMetadata(null));
    public static readonly DependencyProperty ValidatorProperty = DependencyProperty.Register(nameof(Validator), typeof(ViewModelValidator), typeof(ValidatorViewer), new PropertyMetadata(null, OnValidatorChanged));
    public static readonly DependencyProperty IconNameProperty = DependencyProperty.Register(nameof(IconName), typeof(string), typeof(ValidatorViewer), new PropertyMetadata("ValidationError"));

    /// <summary>
    /// Makes the control use the default style keyed by its own type instead of Control's.
    /// </summary>
    static ValidatorViewer()
    {
      // Override the metadata built for dependency properties in the base class
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ValidatorViewer), new FrameworkPropertyMetadata(typeof(ValidatorViewer)));
    }

    #region IconName

    public string IconName
    {
      get => (string)GetValue(IconNameProperty);
      set => SetValue(IconNameProperty, value);
    }
    #endregion

    #region Validator

    public ViewModelValidator Validator
    {
      get => (ViewModelValidator)GetValue(ValidatorProperty);
      set => SetValue(ValidatorProperty, value);
    }

    #endregion

    #region Property 

    public string Property
    {
      get => (string)GetValue(PropertyProperty);
      set => SetValue(PropertyProperty, value);
    }

    #endregion

    #region Error

    public string Error
    {
      get => (string)GetValue(ErrorProperty);
      set => SetValue(ErrorProperty, value);
    }

    #endregion

    #region Methods - Private

    /// <summary>
    /// With no validator or an empty property name, Error is cleared and Visibility is left as it
    /// was. Otherwise a null or empty error hides the control, and Hidden keeps its layout space,
    /// while any other text shows it.
    /// </summary>
    private void Update()
    {
      if (Validator == null ||
         string.IsNullOrEmpty(Property))
      {
        Error = null;
        return;
      }
      Error = Validator.GetError(Property);
      if (string.IsNullOrEmpty(Error))
      {
        Visibility = Visibility.Hidden;
      }
      else
      {
        Visibility = Visibility.Visible;
      }
    }

    /// <summary>
    /// Notifications for other names, including a null or empty name that signals all properties,
    /// are ignored unless they equal Property.
    /// </summary>
    private void OnValidatorPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == Property)
      {
        Update();
      }
    }

    #endregion

    #region Methods - Static

    /// <summary>
    /// Reads the error again whenever the watched property name changes.
    /// </summary>
    private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as ValidatorViewer).Update();
    }

    /// <summary>
    /// Unsubscribing from the old validator before subscribing to the new one stops a replaced
    /// validator from calling back into this control. Update then refreshes Error for the new
    /// validator, or clears it when the new value is null.
    /// </summary>
    private static void OnValidatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var self = d as ValidatorViewer;
      var oldValidator = e.OldValue as ViewModelValidator;
      if (oldValidator != null)
      {
        oldValidator.PropertyChanged -= self.OnValidatorPropertyChanged;
      }
      var newValidator = e.NewValue as ViewModelValidator;
      if (newValidator != null)
      {
        newValidator.PropertyChanged += self.OnValidatorPropertyChanged;
      }
      self.Update();
    }
    #endregion
  }
}
