/*
 * A templated control that holds a sequence of appearances, an InTabs switch that defaults to
 * true, and an item template. The default item template shows each appearance in a centred
 * AppearanceViewer. How these parts are laid out is left to the control's default style.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LorsaRa.Data;

namespace LorsaRa.UI.WPF
{
  /// <summary>
  /// Represents the appearance viewer control.
  /// </summary>
  public class AppearancesViewer : Control
  {
    #region Definitions

    public static readonly DependencyProperty AppearancesProperty =
      DependencyProperty.Register(
        nameof (Appearances),
        typeof (IEnumerable<IAppearance>),
        typeof (AppearancesViewer)
      );

    public static readonly DependencyProperty InTabsProperty =
      DependencyProperty.Register(
        nameof (InTabs),
        typeof (bool),
        typeof (AppearancesViewer),
        new PropertyMetadata(true)
      );

    /// <summary>
    /// This property is registered in the static constructor rather than in a field initializer, so
    /// the default template can be built first and passed in as metadata.
    /// </summary>
    public static readonly DependencyProperty AppearanceTemplateProperty;

    #endregion

    #region Constructors

    static AppearancesViewer()
    {
      DefaultStyleKeyProperty.OverrideMetadata(
        typeof (AppearancesViewer),
        new FrameworkPropertyMetadata(typeof (AppearancesViewer))
      );

      DataTemplate template = Helper.CreateTemplate<AppearanceViewer>(AppearanceViewer.AppearanceProperty, "");
      // The default template is a single object shared by every instance. Centering keeps each
      // viewer in the middle of its item area instead of stretching it.
      template.VisualTree.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
      template.VisualTree.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

      AppearanceTemplateProperty =
        DependencyProperty.Register(
          nameof (AppearanceTemplate),
          typeof (DataTemplate),
          typeof (AppearancesViewer),
          new PropertyMetadata(template)
        );
    }

    #endregion

    #region Properties

    public IEnumerable<IAppearance> Appearances
    {
      get => GetValue(AppearancesProperty) as IEnumerable<IAppearance>;
      set => SetValue(AppearancesProperty, value);
    }

    public bool InTabs
    {
      get => (bool) GetValue(InTabsProperty);
      set => SetValue(InTabsProperty, value);
    }

    public DataTemplate AppearanceTemplate { 
      get => (DataTemplate) GetValue(AppearanceTemplateProperty);
      set => SetValue(AppearanceTemplateProperty, value);
    }

    #endregion
  }
}
