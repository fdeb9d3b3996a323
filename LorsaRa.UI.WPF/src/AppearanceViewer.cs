/*
 * Shows one IAppearance through a template chosen by a DelegateTemplateSelector. It handles the
 * view command by opening a new viewer with the same appearance and selector inside a centred
 * popup. The selector first tries caller-registered predicates, then falls back to a built-in
 * Image template for ImageAppearance items. The shared Instance is the default TemplateSelector,
 * so predicates added to its DelegateToTemplate affect every viewer that keeps the default.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using LorsaRa.Common.Text;
using LorsaRa.Data;

namespace LorsaRa.UI.WPF
{
  /// <summary>
  /// Represents the appearance viewer control.
  /// </summary>
  public class AppearanceViewer : Control
  {
    #region Definitions

    public static readonly DependencyProperty AppearanceProperty =
      DependencyProperty.Register(
        nameof (Appearance),
        typeof (IAppearance),
        typeof (AppearanceViewer)
      );

    /// <summary>
    /// The default value is the single shared selector instance, not a new selector for each
    /// control.
    /// </summary>
    public static readonly DependencyProperty TemplateSelectorProperty =
      DependencyProperty.Register(
        nameof (TemplateSelector),
        typeof (DataTemplateSelector),
        typeof (AppearanceViewer),
        new UIPropertyMetadata(DelegateTemplateSelector.Instance)
      );

    #endregion

    #region Constructors

    static AppearanceViewer ()
    {
      DefaultStyleKeyProperty.OverrideMetadata(
        typeof (AppearanceViewer),
        new FrameworkPropertyMetadata(typeof(AppearanceViewer))
      );
    }

    public AppearanceViewer()
    {
      // This binding is added per instance, so a ViewCommand raised on this viewer or routed up
      // from its children is handled by OnView.
      CommandBindings.Add(
        new System.Windows.Input.CommandBinding(
          CommandHelper.ViewCommand,
          new System.Windows.Input.ExecutedRoutedEventHandler(OnView)
        )
      );
    }

    #endregion

    #region Properties

    public IAppearance Appearance
    {
      get => (IAppearance) GetValue(AppearanceProperty);
      set => SetValue(AppearanceProperty, value);
    }

    /// <summary>
    /// The getter reads the value with as, so any other DataTemplateSelector stored in the property
    /// reads back as null through this accessor.
    /// </summary>
    public DelegateTemplateSelector TemplateSelector
    {
      get => GetValue(TemplateSelectorProperty) as DelegateTemplateSelector;
      set => SetValue(TemplateSelectorProperty, value);
    }

    #endregion

    #region Methods

    #region Events

    private void OnView(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      System.Windows.Controls.Primitives.Popup popup =
        PopupHelper.ToPopup(
          new AppearanceViewer()
          {
            Appearance = Appearance,
            TemplateSelector = TemplateSelector
          },
          null, true, null, true, true, true);

      // The rectangle starts at the origin and has the main window's rendered size. Center
      // placement then puts the popup in the middle of that rectangle.
      popup.PlacementRectangle =
        new System.Windows.Rect(
          Application.Current.MainWindow.RenderSize
          );

      popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
      PopupHelper.OpenAndFocus(popup);
    }

    #endregion

    #endregion

    #region Definitions

    public class DelegateTemplateSelector : DataTemplateSelector
    {
      #region Static members

      public static readonly DelegateTemplateSelector Instance;
      public static DataTemplate ImageTemplate;

      #endregion

      #region Fields

      /// <summary>
      /// Predicates are the dictionary keys, so one delegate instance can be registered only once.
      /// SelectTemplate tries them in the dictionary's enumeration order and takes the first that
      /// returns true.
      /// </summary>
      private Dictionary<Predicate<IAppearance>, DataTemplate> _delegateToTemplate =
        new Dictionary<Predicate<IAppearance>, DataTemplate>();

      #endregion

      #region Constructors

      /// <summary>
      /// The constructor is protected, so outside code can only use the shared Instance or derive
      /// its own selector.
      /// </summary>
      protected DelegateTemplateSelector()
      {
        
      }

      static DelegateTemplateSelector()
      {
        Instance = new DelegateTemplateSelector();
        DependencyProperty property = Image.SourceProperty;
        // The image source is bound to Uri.Value.OriginalString on the data context. If that path
        // cannot be resolved, FallbackValue null leaves the image without a source.
        Binding binding = new Binding("Uri.Value.OriginalString")
        {
          FallbackValue = null
        };

        ImageTemplate = Helper.CreateTemplate<Image>(property, binding);
        // Uniform stretch scales the image to fit while keeping its aspect ratio.
        ImageTemplate.VisualTree.SetValue(Image.StretchProperty, System.Windows.Media.Stretch.Uniform);
      }

      #endregion

      #region Properties

      public Dictionary<Predicate<IAppearance>, DataTemplate> DelegateToTemplate
      {
        get => _delegateToTemplate;
      }

      #endregion

      #region Methods 

      /// <summary>
      /// Builds a predicate that matches only an ImageAppearance whose Uri text contains uriMask,
      /// ignoring case. Any other appearance type, or an image whose Uri is null, returns false.
      /// </summary>
      public static Predicate<IAppearance> CreateUriPredicate(string uriMask)
      {
        return (a) => {
          var image = a as ImageAppearance;

          if (image == null)
            return false;
          if (image.Uri == null)
            return false;

          return LorsaRa.Common.Text.Helper.Contains(image.Uri.ToString(), uriMask, FindTextTypes.CaseInsensitive, false, false);
        };
      }

      public override DataTemplate SelectTemplate(object item, DependencyObject container)
      {
        // Only items that are a LorsaRa.Data.Appearance are matched here. Any other IAppearance
        // implementation, null or other object goes straight to the base selector.
        if (item is LorsaRa.Data.Appearance appearance)
        { 
          foreach (var pair in DelegateToTemplate)
          {
            if (pair.Key(appearance))
              return pair.Value;            
          }

          // This check runs only after no registered predicate has matched, so a custom predicate
          // can override the image template.
          if (appearance is ImageAppearance)
            return ImageTemplate;
        }

        return base.SelectTemplate(item, container);
      }

      #endregion
    }

    #endregion
  }
}
