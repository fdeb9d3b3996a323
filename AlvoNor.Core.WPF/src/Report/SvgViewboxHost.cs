/*
 * Holds an SVG image as a block in a report flow document. Construction registers the block with
 * Report as a report control, and the block stays empty until the report calls
 * OnFlowDocumentReady. At that point it creates an SvgViewbox sized to the page's printable area
 * and makes it the child, passing its own Source on to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using LorsaRa.Common;
using LorsaRa.Common.Reports;
using LorsaRa.UI.WPF.Reports;

namespace AlvoNor.Core.WPF.Report
{

  public class SvgViewboxHost : BlockUIContainer, IReportControl
  {
    #region Construction and Destruction

    public SvgViewboxHost()
    {
      // Registration is what gets OnFlowDocumentReady called later; without it the block would
      // never receive its image.
      Report.AddReportControl(this);

      Margin = new Thickness(0.0D);
      Padding = new Thickness(0.0D);
    }

    #endregion

    #region IReportControl Members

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

    public void OnFlowDocumentReady()
    {
      // Without a source no child is created, so the block stays empty.
      if (Source == null)
        return;

      PageSize ps = Report.Current.ReportSettings.ActualPageWithoutMarginAndBorderSize;
      // Stretch is Uniform and StretchDirection is DownOnly, so the image keeps its aspect ratio
      // and is only ever shrunk to fit the page area, never enlarged. The height is the page area
      // minus 35.
      SvgViewbox svgViewbox = new SvgViewbox()
      {
        Margin = new Thickness(),
        Width = ps.Width,
        Height = ps.Height - 35,
        Stretch = Stretch.Uniform,
        StretchDirection = StretchDirection.DownOnly,
        Source = Source,
      };

      Child = svgViewbox;
    }

    public void OnPageConnected()
    {
    }

    public void OnPageDisconnected()
    {
    }

    #endregion

    #region Public Static Fields

    public static readonly DependencyProperty SourceProperty =
      DependencyProperty.Register("Source", typeof(Uri), typeof(SvgViewboxHost), new PropertyMetadata());

    #endregion
  }
}
