/*
 * Serves as the base control that forwards keyboard and mouse input to an ISceneViewerHost and
 * follows that host's events. Setting SceneViewerHost runs OnSceneViewerHostChanged. That method
 * weakly subscribes to the new host's render-window, measure, disposal and property notifications
 * and unsubscribes from the old host, so a host doesn't keep the control alive. Property
 * notifications come back through ReceiveWeakEvent, and a ContentViewMode change reaches the
 * abstract OnHostContentViewModeChanged. The other host events go directly to the abstract
 * handlers that derived containers implement.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

using LorsaRa.Common;
using LorsaRa.Common.Events;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;

namespace LorsaRa.Modelling.WPF.Scene;

/// <summary>
/// Base class for all containers that present <see cref="RenderWindow{V}"/>s of a <see cref="ISceneViewerHost{V}"/>.
/// </summary>
[ContentProperty("SceneViewerHost")]
public abstract class RenderWindowContainerBase<V> : Control, IWeakEventListener
    where V : struct, IVector<V, double>
{
    #region Fields

    /// <summary>
    /// Identifies the <see cref="SceneViewerHost"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SceneViewerHostProperty =
        DependencyProperty.Register(
            "SceneViewerHost",
            typeof(ISceneViewerHost<V>),
            typeof(RenderWindowContainerBase<V>),
            new PropertyMetadata(null, new PropertyChangedCallback(
                OnSceneViewerHostPropertyChanged)));


    /// <summary>
    /// Each flag records whether this control saw the press of that button, so a release is
    /// forwarded only after a press the control forwarded. OnMouseMove resyncs the flags from the
    /// device state.
    /// </summary>
    private bool _isLeftMouseButtonDown, _isRightMouseButtonDown, _isMiddleMouseButtonDown;

    #endregion

    #region Public Properties

    public ISceneViewerHost<V> SceneViewerHost
    {
        get { return (ISceneViewerHost<V>)GetValue(SceneViewerHostProperty); }
        set { SetValue(SceneViewerHostProperty, value); }
    }

    #endregion

    #region IWeakEventListener Members

    /// <summary>
    /// Called by PropertyChangedEventManager for the listener registered in
    /// OnSceneViewerHostChanged. Returning true tells the manager the event was handled.
    /// </summary>
    public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
        DoReceiveWeakEvent(sender, e);

        return (true);
    }

    #endregion

    #region Virtual Methods

    protected virtual void DoReceiveWeakEvent(object sender, EventArgs e)
    {
        // Notifications from any object other than the current host are ignored.
        if (sender == SceneViewerHost)
        {
            OnHostPropertyChanged(e);
        }
    }
    #endregion

    #region Events

    protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);

        // Only the left, right and middle buttons are forwarded; other buttons fall through every
        // branch.
        if (e.ChangedButton == MouseButton.Left)
        {
            SceneViewerHost?.OnSceneViewerMouseLeftButtonDown();

            _isLeftMouseButtonDown = true;
        }
        else if (e.ChangedButton == MouseButton.Right)
        {
            SceneViewerHost?.OnSceneViewerMouseRightButtonDown();

            _isRightMouseButtonDown = true;
        }
        else if (e.ChangedButton == MouseButton.Middle)
        {
            SceneViewerHost?.OnSceneViewerMouseMiddleButtonDown();

            _isMiddleMouseButtonDown = true;
        }
    }

    protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
    {
        base.OnMouseUp(e);

        if (e.ChangedButton == MouseButton.Left)
        {
            // A release whose press happened outside this control isn't forwarded to the host.
            if (_isLeftMouseButtonDown)
            {
                SceneViewerHost?.OnSceneViewerMouseLeftButtonUp();
            }
            _isLeftMouseButtonDown = false;
        }
        else if (e.ChangedButton == MouseButton.Right)
        {
            if (_isRightMouseButtonDown)
            {
                SceneViewerHost?.OnSceneViewerMouseRightButtonUp();
            }
            _isRightMouseButtonDown = false;
        }
        else if (e.ChangedButton == MouseButton.Middle)
        {
            if (_isMiddleMouseButtonDown)
            {
                SceneViewerHost?.OnSceneViewerMouseMiddleButtonUp();
            }
            _isMiddleMouseButtonDown = false;
        }
    }

    protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
    {
        base.OnMouseMove(e);

        if (SceneViewerHost != null)
        {
            var rw = SceneViewerHost.CurrentRenderWindow;
            if (rw == null)
            {
                // Without a current render window there is nothing to map the cursor onto, so even
                // the button flags stay unchanged.
                return;
            }
            // Resyncing here clears a flag whose release happened outside the control, so a later
            // release isn't forwarded without a matching press.
            _isLeftMouseButtonDown = (e.MouseDevice.LeftButton == MouseButtonState.Pressed);
            _isRightMouseButtonDown = (e.MouseDevice.RightButton == MouseButtonState.Pressed);
            _isMiddleMouseButtonDown = (e.MouseDevice.MiddleButton == MouseButtonState.Pressed);
            // The position is taken relative to the render window's host element, so its top-left
            // corner is (0, 0). It is stored with X1 as x and X2 as y.
            var p = e.GetPosition(rw.Host as IInputElement);
            SceneViewerHost.CursorPositionOnViewportWithoutSnap = new Vector2(p.X, p.Y);
        }
    }

    protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
    {
        base.OnMouseEnter(e);

        SceneViewerHost?.OnSceneViewerMouseEnter();
    }

    protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
    {
        base.OnMouseLeave(e);

        SceneViewerHost?.OnSceneViewerMouseLeave();
    }

    protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
    {
        base.OnKeyDown(e);

        SceneViewerHost?.OnSceneViewerKeyDown(e.Key);
    }

    protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
    {
        base.OnKeyUp(e);
        
        SceneViewerHost?.OnSceneViewerKeyUp(e.Key);
    }

    protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
    {
        base.OnMouseWheel(e);

        SceneViewerHost?.OnSceneViewerMouseWheel(e.Delta);
    }

    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
        base.OnMouseDoubleClick(e);

        // A double click of any button is forwarded as a left-button double click.
        SceneViewerHost?.OnSceneViewerMouseLeftButtonDoubleClick();
    }

    #endregion

    #region Event Handling and Dispatching - SceneViewerHost

    /// <summary>
    /// WeakEventManager resolves the event names by reflection, so the strings must match the
    /// host's event names exactly. Passing string.Empty makes the PropertyChanged listener receive
    /// every property. The new host is subscribed before the old one is released.
    /// </summary>
    protected virtual void OnSceneViewerHostChanged(DependencyPropertyChangedEventArgs e)
    {
        ISceneViewerHost<V> newHost = e.NewValue as ISceneViewerHost<V>;
        if (newHost != null)
        {
            WeakEventManager<ISceneViewerHost<V>, ValueEventArgs<RenderWindow<V>>>.AddHandler(newHost, "RenderWindowAdded", this.OnRenderWindowAdded);
            WeakEventManager<ISceneViewerHost<V>, ValueEventArgs<RenderWindow<V>>>.AddHandler(newHost, "RenderWindowRemoved", this.OnRenderWindowRemoved);
            WeakEventManager<ISceneViewerHost<V>, EventArgs>.AddHandler(newHost, "InvalidateMeasure", this.OnInvalidateMeasure);
            WeakEventManager<ISceneViewerHost<V>, EventArgs>.AddHandler(newHost, "Disposed", this.OnHostDisposed);
            PropertyChangedEventManager.AddListener(newHost, this, string.Empty);
        }
        ISceneViewerHost<V> oldHost = e.OldValue as ISceneViewerHost<V>;
        if (oldHost != null)
        {
            WeakEventManager<ISceneViewerHost<V>, ValueEventArgs<RenderWindow<V>>>.RemoveHandler(oldHost, "RenderWindowAdded", this.OnRenderWindowAdded);
            WeakEventManager<ISceneViewerHost<V>, ValueEventArgs<RenderWindow<V>>>.RemoveHandler(oldHost, "RenderWindowRemoved", this.OnRenderWindowRemoved);
            WeakEventManager<ISceneViewerHost<V>, EventArgs>.RemoveHandler(oldHost, "InvalidateMeasure", this.OnInvalidateMeasure);
            WeakEventManager<ISceneViewerHost<V>, EventArgs>.RemoveHandler(oldHost, "Disposed", this.OnHostDisposed);
            PropertyChangedEventManager.RemoveListener(oldHost, this, string.Empty);
        }            
    }

    protected virtual void OnHostPropertyChanged(EventArgs e)
    {
        // Only a notification that resolves to ContentViewMode is passed on, with the value read
        // from the current host.
        if (LorsaRa.Common.Events.Helper.SinglePropertyName(e) == "ContentViewMode")
        {
            this.OnHostContentViewModeChanged(this.SceneViewerHost.ContentViewMode);
        }
    }

    protected abstract void OnHostContentViewModeChanged(ContentViewMode contentViewMode);

    protected abstract void OnRenderWindowAdded(object sender, ValueEventArgs<RenderWindow<V>> e);
    protected abstract void OnRenderWindowRemoved(object sender, ValueEventArgs<RenderWindow<V>> e);
    protected abstract void OnInvalidateMeasure(object sender, EventArgs e);

    private void OnHostDisposed(object sender, EventArgs e)
    {
        // Clearing the property reruns OnSceneViewerHostChanged with the disposed host as the old
        // value, which removes every subscription to that host.
        this.SceneViewerHost = null;
    }

    private static void OnSceneViewerHostPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // This static callback is required by the property metadata. It dispatches to the instance
        // whose property changed.
        var c = (d as RenderWindowContainerBase<V>);
        c.OnSceneViewerHostChanged(e);
    }

    #endregion
}
