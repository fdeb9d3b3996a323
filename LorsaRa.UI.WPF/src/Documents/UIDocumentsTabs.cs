using LorsaRa.Common.Documents;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF.Documents
{
  /// <summary>
  /// Tab control for documents (<see cref="DocumentsViewModel"/> class).
  /// </summary>
  public class UIDocumentsTabs : TabControlEx
  {
    #region Ctor 

    static UIDocumentsTabs()
    {
      DocumentsProperty = DependencyProperty.Register(nameof(Documents),
        typeof(DocumentsViewModel), typeof(UIDocumentsTabs), new UIPropertyMetadata());
      // Override the metadata built for dependency properties in the base class
      DefaultStyleKeyProperty.OverrideMetadata(typeof(UIDocumentsTabs), new FrameworkPropertyMetadata(typeof(UIDocumentsTabs)));
    }
    #endregion

    #region Documents Property

    public static readonly DependencyProperty DocumentsProperty;

    public DocumentsViewModel Documents
    {
      get => (DocumentsViewModel)GetValue(DocumentsProperty);
      set => SetValue(DocumentsProperty, value);
    }
    #endregion
  };
}
