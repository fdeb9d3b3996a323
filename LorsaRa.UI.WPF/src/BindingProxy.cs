using System.Windows;

namespace LorsaRa.UI.WPF
{
  /// <summary>
  /// A proxy for bindings.
  /// </summary>
  public class BindingProxy : Freezable
  {
    #region DependencyProperty DataProperty

    /// <summary>
    /// The data.
    /// </summary>
    public object Data
    {
      get { return GetValue(DataProperty); }
      set { SetValue(DataProperty, value); }
    }

    // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register(
              "Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null)
            );

    #endregion

    /// <summary>
    /// Freezable requires this override so the object can be cloned.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return new BindingProxy();
    }
  }
}
