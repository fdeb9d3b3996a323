using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using LorsaRa.Common;
using LorsaRa.Common.WPF;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.WPF;
using FontWeights = LorsaRa.Modelling.Materials.FontWeights;
using FontStyles = LorsaRa.Modelling.Materials.FontStyles;

namespace LorsaRa.Modelling.WPF.Scene
{
  /// <summary>
  /// Measures text with WPF and returns its extent in scene units; caches the last resolved font
  /// family so repeated calls with the same name skip the lookup.
  /// </summary>
  public class TextMeasurement : ITextMeasurement
  {
    FontFamily _lastUsedFontFamily;
    FontFamily _fallbackFontFamily;
    string _fallbackFont;

    public TextMeasurement(string fallbackFont)
    {
      _fallbackFont = fallbackFont;
    }

    /// <summary>
    /// Measures the given text with given parameters.
    /// </summary>
    /// <param name="text">The text to measure.</param>
    /// <param name="fontFamily">The font family name.</param>
    /// <param name="fontSize">The font size in site coordinate system.</param>
    /// <param name="fontWeight">The font weight to use.</param>
    /// <param name="fontStyle">The font style to use.</param>
    /// <param name="dpi">The dpi, this is not used here.</param>
    /// <param name="fontRatio">The exact size of character height to font size, this is not used here.</param>
    /// <returns>The text size in site coordinate system.</returns>
    public Size2 Measure(string text, string fontFamily, double fontSize, FontWeights fontWeight, FontStyles fontStyle,
      double dpi = 0, double fontRatio = 1)
    {
      // Null or empty text and non-positive sizes give a zero size without touching WPF.
      if (string.IsNullOrEmpty(text) || fontSize <= 0)
        return Size2.Zero;

      try
      {
        double emSize = fontSize.ComputeEmSize();
        // The em size is clamped to 35791 before it reaches FormattedText; larger values are
        // logged after clamping, so the entry shows the limit, not the requested size.
        if (emSize > 35791)
        {
          emSize = 35791;
          ApplicationLog.Instance.AddEntry($"Em size is too big:{emSize}.");
        }

        FontFamily fontFam;
        // The cached family is reused only when its source matches the requested name, ignoring
        // case.
        if (_lastUsedFontFamily != null &&
            string.Equals(_lastUsedFontFamily.Source, fontFamily, StringComparison.InvariantCultureIgnoreCase))
          fontFam = _lastUsedFontFamily;
        else
          fontFam = Helper.GetFontFamily(fontFamily);

        // An unresolved family falls back to the fallback font, resolved once and cached; if that
        // also fails, the size is zero.
        if (fontFam == null)
        {
          if (_fallbackFontFamily == null)
            _fallbackFontFamily = Helper.GetFontFamily(_fallbackFont);
          fontFam = _fallbackFontFamily;
          if (fontFam == null)
            return Size2.Zero;
        }
        else
          _lastUsedFontFamily = fontFam;

        var wpfFStyle = Helper.Convert(fontStyle);
        var wpfFWeight = Helper.Convert(fontWeight);

        FontStretch wpfFStretch = FontStretches.Normal;

        var typeface = new Typeface(fontFam, wpfFStyle, wpfFWeight, wpfFStretch);

        // The pixels-per-dip argument is fixed at 1, so dpi and fontRatio have no effect on the
        // result.
        var formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface,
          emSize, Brushes.Black, 1);
        var width = formattedText.Width;
        var height = formattedText.Height;

        // WPF returns width and height in WPF points; both are converted to metres for the scene.
        return new Size2(width * Common.Helper.WPFPointToMeter, height * Common.Helper.WPFPointToMeter);
      }
      catch (Exception ex)
      {
        ApplicationLog.Instance.AddException(ex);
        return Size2.Zero;
      }
    }
  }
}
