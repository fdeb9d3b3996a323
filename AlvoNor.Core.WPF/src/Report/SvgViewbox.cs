/*
 * Exposes a bindable Uri Source property on top of the SharpVectors SVG viewbox. Each change is
 * forwarded to the base control's own Source, which this class hides, by casting to the base type.
 * Any exception thrown while the base control loads the new source is written to the application
 * log instead of being thrown.
 */
using System;
using System.Windows;
using LorsaRa.Common;

namespace AlvoNor.Core.WPF.Report
{
  public class SvgViewbox : SharpVectors.Converters.SvgViewbox
  {
    #region Public Properties

    public Uri Source
    {
      get
      {
        return (Uri)GetValue(SourceProperty);
      }
      set
      {
        SetValue(SourceProperty, value);
      }
    }

    #endregion

    #region Private Static Methods

    private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      try
      {
        ((d as SharpVectors.Converters.SvgViewbox)).Source = e.NewValue as System.Uri;
      }
      catch (Exception ex)
      {
        ApplicationLog.Instance.AddException(ex);
      }
    }

    #endregion

    #region Public Static Fields

    /// <summary>
    /// Default is null, and OnSourceChanged runs on every change of value.
    /// </summary>
    public static readonly DependencyProperty SourceProperty =
      DependencyProperty.Register("Source", typeof(Uri), typeof(SvgViewbox),
      new PropertyMetadata(default(Uri), OnSourceChanged));

    #endregion
  }
}
