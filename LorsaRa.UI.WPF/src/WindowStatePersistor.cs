/*
 * Saves a window's position, size and state when it closes and restores them when it is
 * initialized, keyed by an id the caller supplies. RegisterWindowStatePersistence records the id
 * and hooks Initialized and Closed. Configuration waits until AppInitialization reports that user
 * settings are loaded; windows initialized earlier wait in _initializedWindows until
 * OnUserSettingsLoaded configures them together. On close, the three values replace whatever was
 * stored under the id.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using LorsaRa.Common;
using LorsaRa.Common.UserSettings;

namespace LorsaRa.UI.WPF
{
 public static class WindowStatePersistor
 {
  /// <summary>
  /// Maps each registered window that has not yet closed to its id; registering the same window a
  /// second time throws.
  /// </summary>
  private static Dictionary<Window, string> _windowToId = new Dictionary<Window, string>();
  private static List<Window> _initializedWindows = new List<Window>();

  // determines whether minimize state will be persisted as normal state
  // otherwise whole minimization process would be pretty much useless
  public static bool PersistMinimizedStateAsNormal = true;

  public static void RegisterWindowStatePersistence(this Window window, string windowId)
  {
   ValidationHelper.ValidateNonNullArgument(window, "Window");
   ValidationHelper.ValidateNonNullArgument(windowId, "windowId");

   if (_windowToId.ContainsKey(window))
   {
    throw new InvalidOperationException("Window state persistance for given window is already registered.");
   }
   _windowToId[window] = windowId;

   // A window that is already initialized will not raise Initialized again, so it is configured
   // straight away.
   if (window.IsInitialized)
   {
    OnWindowInitialized(window, EventArgs.Empty);
   }
   else
   {
    window.Initialized += OnWindowInitialized;
   }
   window.Closed += OnWindowClosed;
  }

  private static void OnWindowInitialized(object sender, EventArgs e)
  {
   Window window = sender as Window;
   if (!AppInitialization.Instance.IsUserSettingsLoaded())
   {
    _initializedWindows.Add(window);
    AppInitialization.Instance.UserSettingsLoaded += OnUserSettingsLoaded;
    return;
   }

   ConfigureWindow(window);
  }

  private static void ConfigureWindow(Window window)
  {
   IEnumerable<IUserSettings> userSettings = AppInitialization.Instance.TryGetUserSettings(_windowToId[window]);

   if (userSettings == null)
   {
    return;
   }
   // The NaN defaults mark values that were not stored, and the checks below then leave the
   // window's own values in place.
   Point origin = LorsaRa.Common.UserSettings.Helper.GetSettingsValue(userSettings, "Origin", new Point(double.NaN, double.NaN));
   Size size = LorsaRa.Common.UserSettings.Helper.GetSettingsValue(userSettings, "Size", new Size(double.NaN, double.NaN));
   WindowState state = LorsaRa.Common.UserSettings.Helper.GetSettingsValue(userSettings, "State", WindowState.Normal);

   if (!double.IsNaN(origin.X))
   {
    window.Left = origin.X;
   }
   if (!double.IsNaN(origin.Y))
   {
    window.Top = origin.Y;
   }
   if (!size.IsEmpty && !double.IsNaN(size.Width))
   {
    window.Width = size.Width;
   }
   if (!size.IsEmpty && !double.IsNaN(size.Height))
   {
    window.Height = size.Height;
   }

   // Moves a window back when it lies fully outside the virtual screen horizontally. For example,
   // with VirtualScreenLeft 0 and width 1920, both Left 2500 and Left -900 with Width 800 (right
   // edge at -100) reset Left to 0.
   if (!double.IsNaN(window.Left) && !double.IsNaN(window.Width))
   {
    if (window.Left > (SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft)
     || window.Left + window.Width < SystemParameters.VirtualScreenLeft)
    {
     window.Left = SystemParameters.VirtualScreenLeft;
    }
   }

   // Applies the same check vertically, resetting Top to VirtualScreenTop.
   if (!double.IsNaN(window.Top) && !double.IsNaN(window.Height))
   {
    if (window.Top > (SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop)
     || window.Top + window.Height < SystemParameters.VirtualScreenTop)
    {
     window.Top = SystemParameters.VirtualScreenTop;
    }
   }

   // if we should maximized window - don't maximize immediately, instead
   // delay maximization untill window is loaded
   // this is to ensure that WS_MAXIMIZE window style is set only when window is loaded - so that it
   // properly updates taskbar (by default WS_MAXIMIZE style is set by OS when Maximized WindowState if forced automatically when shown)
   if (state == WindowState.Maximized && !window.IsLoaded)
   {
    window.Loaded += MaximizeWindowOnLoaded;
   }
   else
   {
    window.WindowState = state;
   }
  }

  private static void OnUserSettingsLoaded(object sender, EventArgs e)
  {
   AppInitialization.Instance.UserSettingsLoaded -= OnUserSettingsLoaded;

   foreach (Window window in _initializedWindows)
   {
    ConfigureWindow(window);
   }
   _initializedWindows.Clear();
  }

  private static void OnWindowClosed(object sender, EventArgs e)
  {
   Window window = sender as Window;
   string id = _windowToId[window];

   WindowState state = window.WindowState;
   // While the flag is set, Minimized is saved as Normal, so the next start does not open the
   // window minimized.
   if (PersistMinimizedStateAsNormal && state == WindowState.Minimized)
   {
    state = WindowState.Normal;
   }

   AppInitialization.Instance.UserSettings[id] =
    new IUserSettings[]
    {
     new ValueUserSettings<Point>("Origin", new Point(window.Left, window.Top)),
     new ValueUserSettings<Size>("Size", new Size(window.Width, window.Height)),
     new ValueUserSettings<WindowState>("State", state),
    };

   // The static collections hold strong references, so dropping the window and unhooking both
   // handlers lets it be garbage collected.
   _windowToId.Remove(window);
   _initializedWindows.Remove(window);
   window.Initialized -= OnWindowInitialized;
   window.Closed -= OnWindowClosed;
  }

  private static void MaximizeWindowOnLoaded(object sender, RoutedEventArgs e)
  {
   Window window = sender as Window;
   (sender as Window).Loaded -= MaximizeWindowOnLoaded;
   window.WindowState = WindowState.Maximized;
  }
 }
}
