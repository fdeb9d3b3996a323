using System.Windows;

namespace LorsaRa.UI.WPF.Reports;

/// <summary>
/// Container element for displaying UI blocks
/// </summary>
[System.Windows.Markup.ContentProperty(nameof(Content))]
public class UIBlockContainer : FrameworkElement
{
    /// <summary>
    /// Content that contains a UI block to display
    /// </summary>
    public FrameworkContentElement Content
    {
        get => (FrameworkContentElement)GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
    }

    /// <summary>
    /// The field is private, so callers reach the value only through Content; no default value or
    /// change callback is registered, so it starts as null.
    /// </summary>
    private static readonly DependencyProperty ContentProperty =
        DependencyProperty.Register(nameof(Content), typeof(FrameworkContentElement), typeof(UIBlockContainer));
}
