/*
 * Shows one render window of the scene viewer host inside the "_border" element of the control
 * template, choosing the window by the inherited RenderWindowIndex. The window is attached on
 * template application, host change, render-window addition, becoming visible and Loaded, since
 * any of these may come first. Every path goes through AddRenderWindowHostToUI, which waits for a
 * border and, outside report controls, for visibility. In scene mode, layout sizes the border from
 * the viewer's view of the scene bounding box. With AddRenderWindowWhenLoaded set, the control
 * also creates the window on Loaded and disposes the host on Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using LorsaRa.Common;
using LorsaRa.Common.Events;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.UI.WPF.Reports;

namespace LorsaRa.Modelling.WPF.Scene;

public class SingleRenderWindowContainer<V> : RenderWindowContainerBase<V>
    where V : struct, IVector<V, double>
{
    /// <summary>
    /// Null until OnApplyTemplate finds it; every member that uses it returns early while it is
    /// null.
    /// </summary>
    private Border _border;

    #region Fields

    /// <summary>
    /// Identifies the <see cref="AddRenderWindowWhenLoaded"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty AddRenderWindowWhenLoadedProperty =
        DependencyProperty.Register(
            "AddRenderWindowWhenLoaded",
            typeof(bool),
            typeof(SingleRenderWindowContainer<V>),
            new PropertyMetadata(false));

    #endregion

    public SingleRenderWindowContainer()
    {
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
        // Report controls don't wait for visibility, so they get no IsVisibleChanged handler, and
        // AddRenderWindowHostToUI skips its visibility check for them.
        if (!(this is IReportControl))
        {
            IsVisibleChanged += OnIsVisibleChanged;
        }
    }

    #region Public Properties

    /// <summary>
    /// When true, the control owns the host's lifetime: it creates and adds a render window on
    /// Loaded and disposes the host on Unloaded.
    /// </summary>
    public bool AddRenderWindowWhenLoaded
    {
        get { return (bool)this.GetValue(AddRenderWindowWhenLoadedProperty); }
        set { this.SetValue(AddRenderWindowWhenLoadedProperty, value); }
    }
    #endregion

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _border = LorsaRa.UI.WPF.Helper.FindChild(this, "_border", false, false) as Border;

        // The host may have been set before the template existed, so the window is attached now
        // that the border is known.
        this.AddRenderWindowHostToUI(this.GetRenderWindow(this.SceneViewerHost));
    }

    /// <summary>
    /// Toggling hit testing on the border is how an open context menu keeps mouse input away from
    /// the render window.
    /// </summary>
    public void EnableMouseEvents()
    {
        if (_border == null) return;
        _border.IsHitTestVisible = true;
        _border.IsEnabled = true;
    }

    public void DisableMouseEvents()
    {
        if (_border == null) return;
        _border.IsHitTestVisible = false;
        _border.IsEnabled = false;
    }

    protected virtual void AddRenderWindowHostToUI(RenderWindow<V> renderWindow)
    {
        if ((_border == null) || !(renderWindow?.Host is FrameworkElement))
        {
            return;
        }
        // A hidden container defers the attach, and OnIsVisibleChanged attaches the window once
        // the control shows.
        if (!(this is IReportControl) && !IsVisible)
        {
            return;
        }

        var host = renderWindow.Host as FrameworkElement;
        // A WPF element can have only one parent, so the host is first removed from a previous
        // Border. A parent of any other type isn't handled.
        if (host.Parent is Border)
        {
            (host.Parent as Border).Child = null;
        }
        _border.Child = renderWindow.Host as FrameworkElement;
    }

    /// <summary>
    /// In scene mode this zooms the viewer onto the scene bounding box at the constraint's aspect
    /// ratio, so measuring changes the zoom. It then clamps the view size to MinWidth and
    /// MinHeight, truncates it, scales it down uniformly to fit, and sizes the border to the
    /// result. For example, with 400x300 available and an 800x500 view, width gives 0.5 and height
    /// 0.6. The smaller factor, 0.5, wins, so both the border size and the result are 400x250.
    /// </summary>
    protected override Size MeasureOverride(Size constraint)
    {
        if ((_border == null) || (this.SceneViewerHost == null))
        {
            return Size.Empty;
        }

        var renderWindow = this.SceneViewerHost?.CurrentRenderWindow;
        if (this.SceneViewerHost.ContentViewMode == ContentViewMode.SceneContent && renderWindow != null)
        {
            Size size = Size.Empty;
            var ratio = 1d;

            // An infinite constraint keeps the ratio at 1, and the fit checks below never scale
            // against it.
            if (!double.IsInfinity(constraint.Width) && !double.IsInfinity(constraint.Height))
            {
                ratio = constraint.Width / constraint.Height;
            }
            renderWindow.SceneViewer.Zoom(
                renderWindow.SceneViewer.SceneBoundingBox,
                SizeModes3D.PreserveBoth,
                ratio);
            size = renderWindow.SceneViewer.GetSizeOfCurrentView().Convert();
            if (size.Width < this.MinWidth)
            {
                size.Width = this.MinWidth;
            }
            if (size.Height < this.MinHeight)
            {
                size.Height = this.MinHeight;
            }
            //--- rounding to integer for avoiding blurred images
            size.Width = (int)size.Width;
            size.Height = (int)size.Height;
            var factor = 1d;
            var factorHeight = 1d;
            if (size.Width > constraint.Width)
            {
                factor = constraint.Width / size.Width;
            }
            if (size.Height > constraint.Height)
            {
                factorHeight = constraint.Height / size.Height;
            }
            if (factorHeight < factor)
            {
                factor = factorHeight;
            }
            size.Width *= factor;
            size.Height *= factor;
            _border.Width = size.Width;
            _border.Height = size.Height;
            if (size.Width < constraint.Width)
            {
                constraint.Width = size.Width;
            }
            if (size.Height < constraint.Height)
            {
                constraint.Height = size.Height;
            }
        }
        else
        {
            // NaN restores automatic sizing, so in the other modes the template is measured
            // freely.
            _border.Width = double.NaN;
            _border.Height = double.NaN;
            constraint = base.MeasureOverride(constraint);
        }
        return constraint;
    }

    protected override void OnSceneViewerHostChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnSceneViewerHostChanged(e);

        ISceneViewerHost<V> newHost = e.NewValue as ISceneViewerHost<V>;
        if (newHost != null)
        {
            this.AddRenderWindowHostToUI(this.GetRenderWindow(newHost));
        }
    }

    protected override void OnRenderWindowAdded(object sender, ValueEventArgs<RenderWindow<V>> e)
    {
        // The window shown is the one at this control's index, not necessarily the window just
        // added.
        this.AddRenderWindowHostToUI(this.GetRenderWindow(this.SceneViewerHost));
    }

    protected override void OnRenderWindowRemoved(object sender, ValueEventArgs<RenderWindow<V>> e)
    {
        if (_border != null)
        {
            if (_border.Child == e.Value.Host)
                _border.Child = null;
        }
    }

    protected override void OnInvalidateMeasure(object sender, EventArgs e)
    {
        this.InvalidateMeasure();
    }

    #region Event Handling and Dispatching - ContentViewMode

    /// <summary>
    /// Scene content is centred, with automatic scroll bars, around the border sized in
    /// MeasureOverride. Image content stretches with scroll bars disabled. Help content only
    /// remeasures and keeps the previous alignment.
    /// </summary>
    protected override void OnHostContentViewModeChanged(ContentViewMode contentViewMode)
    {
        if (_border == null)
        {
            return;
        }

        switch (contentViewMode)
        {
            case ContentViewMode.SceneContent:
                _border.HorizontalAlignment = HorizontalAlignment.Center;
                _border.VerticalAlignment = VerticalAlignment.Center;
                ScrollViewer.SetHorizontalScrollBarVisibility(_border, ScrollBarVisibility.Auto);
                ScrollViewer.SetVerticalScrollBarVisibility(_border, ScrollBarVisibility.Auto);
                this.InvalidateMeasure();
                break;

            case ContentViewMode.HelpContent:
                this.InvalidateMeasure();
                break;

            case ContentViewMode.ImageContent:
                _border.HorizontalAlignment = HorizontalAlignment.Stretch;
                _border.VerticalAlignment = VerticalAlignment.Stretch;
                ScrollViewer.SetHorizontalScrollBarVisibility(_border, ScrollBarVisibility.Disabled);
                ScrollViewer.SetVerticalScrollBarVisibility(_border, ScrollBarVisibility.Disabled);
                this.InvalidateMeasure();
                break;

            default:
                break;
        }
    }

    #endregion

    #region Events overrides

    protected override void OnContextMenuOpening(ContextMenuEventArgs e)
    {
        base.OnContextMenuOpening(e);

        // Mouse input is turned off only when a context menu exists, but closing a menu turns it
        // back on in any case.
        if (ContextMenu != null)
        {
            this.DisableMouseEvents();
        }

    }

    protected override void OnContextMenuClosing(ContextMenuEventArgs e)
    {
        base.OnContextMenuClosing(e);

        this.EnableMouseEvents();
    }

    #endregion

    #region Event Receivers

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (!this.AddRenderWindowWhenLoaded || (this.SceneViewerHost == null))
        {
            return;
        }
        // A window that is already shown, for example when the control loads again, isn't created
        // a second time.
        if (_border?.Child != null)
        {
            return;
        }

        var renderWindow = this.SceneViewerHost.CreateRenderWindow();
        if (renderWindow == null)
        {
            return;
        }
        this.SceneViewerHost.AddRenderWindow(renderWindow);
        this.AddRenderWindowHostToUI(renderWindow);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (!this.AddRenderWindowWhenLoaded || (this.SceneViewerHost == null))
        {
            return;
        }
        this.SceneViewerHost.Dispose();
        if (_border != null)
        {
            _border.Child = null;
        }
    }

    private RenderWindow<V> GetRenderWindow(ISceneViewerHost<V> host)
    {
        if (host == null) return null;
        // Reads the inherited attached index. With index 1 and a single render window, the result
        // is null and nothing is shown.
        var index = (int)this.GetValue(Helper.RenderWindowIndexProperty);
        if (host.RenderWindows.Length > index)
        {
            return host.RenderWindows[index];
        }
        return null;
    }
    #endregion

    #region IsVisible

    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Becoming visible attaches a window that AddRenderWindowHostToUI deferred while the
        // control was hidden.
        if (IsVisible)
        {
            this.AddRenderWindowHostToUI(this.GetRenderWindow(this.SceneViewerHost));
        }
    }
    #endregion
}
