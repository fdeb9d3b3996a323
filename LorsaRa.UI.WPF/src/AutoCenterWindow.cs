/*
 * A window that centres itself on a rectangle: Bounds if it has been set, otherwise the screen of
 * the current window. Centring happens once the window has loaded and, unless
 * AutoCenterOnlyAfterLoaded is true, again on every size change. AutoCenterMode chooses which axes
 * are centred.
 */
using System.Windows;
using System.Windows.Controls;
using LorsaRa.Common;
using LorsaRa.Common.WPF;
using System.Drawing;

namespace LorsaRa.UI.WPF
{
  public class AutoCenterWindow : Window
  {
    #region Static members

    public static readonly DependencyProperty AutoCenterModeProperty =
      DependencyProperty.Register(
        nameof(AutoCenterMode),
        typeof (SizeModes),
        typeof (AutoCenterWindow),
        new PropertyMetadata(SizeModes.Both)
      );

    public static readonly DependencyProperty AutoCenterOnlyAfterLoadedProperty =
      DependencyProperty.Register(
        nameof (AutoCenterOnlyAfterLoaded),
        typeof (bool),
        typeof (AutoCenterWindow),
        new PropertyMetadata(false)
      );

    public static readonly DependencyProperty BoundsProperty =
      DependencyProperty.Register(
        nameof (Bounds),
        typeof (Rectangle),
        typeof (AutoCenterWindow),
        new PropertyMetadata(Rectangle.Empty)
      );

    #endregion

    #region Constructors

    public AutoCenterWindow()
    {
      Loaded += OnLoaded;
    }

    #endregion

    #region Properties

    public SizeModes AutoCenterMode
    {
      get => (SizeModes) GetValue(AutoCenterModeProperty);
      set => SetValue(AutoCenterModeProperty, value);
    }

    public bool AutoCenterOnlyAfterLoaded { 
      get => (bool) GetValue(AutoCenterOnlyAfterLoadedProperty); 
      set => SetValue(AutoCenterOnlyAfterLoadedProperty, value);
    }

    public Rectangle Bounds
    {
      get => (Rectangle) GetValue(BoundsProperty);
      set => SetValue(BoundsProperty, value);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // The handler is removed before it is added, so a repeated Loaded event cannot attach it
      // twice.
      SizeChanged -= OnSizeChanged;
      SizeChanged += OnSizeChanged;
            
      UpdatePosition();
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (!AutoCenterOnlyAfterLoaded)
      {
        UpdatePosition();
      }
    }

    private void UpdatePosition()
    {
      // Before loading, ActualWidth and ActualHeight are not final, so the window is not
      // positioned yet.
      if (!IsLoaded)
        return;

      SizeModes mode = AutoCenterMode;

      if (mode == SizeModes.None)
        return;

      Rectangle bounds = Bounds;

      if (bounds.IsEmpty)
      {
        Window window = Helper.GetCurrentWindow() ?? this;

        // An unloaded current window has no reliable screen, so this window's own screen is used
        // instead.
        if (!window.IsLoaded)
          window = this;

        bounds = Helper.GetScreenBounds(window);
      }

      // For example, with bounds X=0 and Width=1920 and an ActualWidth of 800, Left becomes 0 +
      // (1920 − 800) / 2 = 560.
      if (mode.HasFlag(SizeModes.Width))
        Left = bounds.X + (bounds.Width - ActualWidth) / 2;
      if (mode.HasFlag(SizeModes.Height))
        Top = bounds.Y + (bounds.Height - ActualHeight) / 2;
    }
    #endregion
  }
}
