/*
 * Hosts a Canvas from the control's template and drives 2D scene viewers from the WPF per-frame
 * CompositionTarget.Rendering callback. A frame does work only when NeedsRedraw is set and
 * RenderingEnabled is true. Size changes, background changes and outside callers set NeedsRedraw.
 * Each such frame raises BeforeRendering, Rendering, AfterRendering and RenderingDone in that
 * order. Registered viewers are hooked to BeforeRendering and Rendering and get this host as their
 * RenderWindowHost. The Canvas and the frame hook exist only after OnApplyTemplate, so UIElements
 * and the background brush have no effect before then, and Dispose undoes both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorsaRa.Common;
using LorsaRa.Common.Colors;
using LorsaRa.Common.Events;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.WPF.Scene;
using LorsaRa.UI.WPF;
using PropertyChangedEventArgs = LorsaRa.Common.Events.PropertyChangedEventArgs;

namespace LorsaRa.Modelling.WPF
{
    public class Canvas2DViewerHost : Control, IRenderWindowHost, INotifyPropertyChanged, IDisposable
    {
        #region Attributes
        /// <summary>
        /// Registered viewers in registration order; AddSceneViewer keeps duplicates out, so each
        /// viewer's handlers are attached at most once.
        /// </summary>
        private  List<ISceneViewer>                  _sceneViewers;
        /// <summary>
        /// Canvas found in the applied template; null until OnApplyTemplate has run or if the
        /// template has none.
        /// </summary>
        private Canvas                               _canvas; 
        private double                               _dpi;
        private IColor                               _backgroundColor;
        private bool                                 _isReady;
        /// <summary>
        /// Dirty flag read by OnRendering on every frame and cleared there before any event is
        /// raised.
        /// </summary>
        private bool                                 _needsRedraw;
        #endregion

        #region Constructor & overrides
        /// <summary>
        /// Points the default style key at this type so the theme template is used; OnApplyTemplate
        /// expects a Canvas somewhere inside it.
        /// </summary>
        static Canvas2DViewerHost()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Canvas2DViewerHost), new FrameworkPropertyMetadata(typeof(Canvas2DViewerHost)));
        }

        public Canvas2DViewerHost()
        {
            _sceneViewers                    = new List<ISceneViewer>();
            UseLayoutRounding                = true;
            SnapsToDevicePixels              = false;
            // Rendering starts enabled, but nothing is drawn until something sets NeedsRedraw.
            RenderingEnabled                 = true;
            CanBeAsync                       = true;
        }

        /// <inheritdoc />
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Lets listeners of the host interface react when the pointer enters the control,
            // after the base WPF handling.
            RenderWindowMouseEnter?.Invoke(this, EventArgs.Empty);
        }
        #endregion 

        #region Events

        /// <inheritdoc />
        public event EventHandler Rendering;

        /// <inheritdoc />
        public event EventHandler RenderingDone;

        /// <summary>
        /// Raised before Rendering on each redraw frame; viewers get their OnBeforeRendering call
        /// through this event.
        /// </summary>
        public event EventHandler BeforeRendering;
        /// <summary>
        /// Raised after all Rendering handlers and before RenderingDone.
        /// </summary>
        public event EventHandler AfterRendering;

        /// <inheritdoc />
        public event EventHandler RenderWindowMouseEnter;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;


        #endregion

        #region Properties

        /// <summary>
        /// Uses the laid-out size; with a zero height the double division gives infinity, or NaN
        /// when both sides are zero.
        /// </summary>
        public double       AspectRatio => ActualWidth / ActualHeight;

        public IColor       BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                // Setting the same value does nothing: the canvas is left alone and no event is
                // raised.
                if (value == _backgroundColor)
                    return;
                IColor oldValue         = _backgroundColor;
                _backgroundColor        = value;
                // The canvas brush is updated and a redraw is scheduled before listeners are told,
                // so handlers already see the new background.
                SetBackgroundColorToCanvas();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BackgroundColor), value, oldValue));
            }
        }
        public double DPI
        {
            get => _dpi;
            set
            {
                if (value == _dpi)
                    return;
                double oldValue = _dpi;
                _dpi            = value;
                // Only stored and announced; nothing in this class reads the DPI.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DPI), value, oldValue));
            }
        }
        /// <summary>
        /// Both dimensions must be positive. For example, a 300 by 0 layout is not yet considered
        /// sized.
        /// </summary>
        public bool HasSize => ActualWidth > 0 && ActualHeight > 0;

        public bool IsReady
        {
            get => _isReady;
            set
            {
                // The event fires only on a real change, so repeated readiness checks in
                // OnRenderSizeChanged stay silent.
                if (value == _isReady)
                    return;
                bool oldValue = _isReady;
                _isReady = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsReady), value, oldValue));
            }
        }

        public bool NeedsRedraw
        {
            get => _needsRedraw;
            // No change event is raised; the next frame callback polls this flag.
            set { _needsRedraw = value; }
        }

        /// <summary>
        /// When false, frames are skipped but NeedsRedraw stays set, so one redraw happens once
        /// rendering is enabled again.
        /// </summary>
        public bool RenderingEnabled { get; set; }

        public bool CanBeAsync { get; set; }

        public Size2 Size => new Size2(ActualWidth, ActualHeight);
        #endregion

        #region Methods


        /// <summary>
        /// Rejects null through ValidationHelper and ignores a viewer that is already registered.
        /// Otherwise it subscribes the viewer to both frame events and gives it this host before
        /// storing it.
        /// </summary>
        public void AddSceneViewer(ISceneViewer sceneViewer)
        {
            ValidationHelper.ValidateNonNullArgument(sceneViewer, nameof(sceneViewer));
            if (_sceneViewers.Contains(sceneViewer))
                return;
            Rendering                     += sceneViewer.OnRendering;
            BeforeRendering               += sceneViewer.OnBeforeRendering;
            sceneViewer.RenderWindowHost   = this;
            _sceneViewers.Add(sceneViewer);
        }

        /// <inheritdoc />
        public void RemoveSceneViewer(ISceneViewer sceneViewer)
        {
            ValidationHelper.ValidateNonNullArgument(sceneViewer, nameof(sceneViewer));
            if (!_sceneViewers.Contains(sceneViewer))
                return;
            Rendering                     -= sceneViewer.OnRendering;
            BeforeRendering               -= sceneViewer.OnBeforeRendering;
            sceneViewer.RenderWindowHost   = null;
            _sceneViewers.Remove(sceneViewer);
        }

        /// <inheritdoc />
        public void Dispose() { Dispose(true); }

        /// <summary>
        /// Null before a Canvas has been found, so callers must handle a missing collection.
        /// </summary>
        public UIElementCollection UIElements => _canvas?.Children;

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _canvas = LorsaRa.UI.WPF.Helper.FindChild<Canvas>(this, false);
            SetBackgroundColorToCanvas();
            // If layout has not produced a size yet, IsReady stays false here and
            // OnRenderSizeChanged sets it later.
            IsReady = HasSize;
            // From here on, OnRendering runs once per WPF composition frame until Dispose removes
            // it.
            System.Windows.Media.CompositionTarget.Rendering += OnRendering;
        }

        /// <inheritdoc />
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Readiness is only ever raised here; a later shrink to zero size does not set IsReady
            // back to false.
            if (_isReady == false)
                IsReady = HasSize;
            if (sizeInfo.HeightChanged || sizeInfo.WidthChanged)
            {
                // Old and new sizes are both sent so listeners can compare them, and the next
                // frame redraws at the new size.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Size), new Size(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height), new Size(sizeInfo.PreviousSize.Width, sizeInfo.PreviousSize.Height)));
                NeedsRedraw = true;
            }
        }

        /// <summary>
        /// Empties the canvas, unregisters every viewer and unhooks the frame callback.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            UIElements?.Clear();
            // Walks backwards because RemoveSceneViewer takes the item out of _sceneViewers, which
            // would shift the indices still to be visited.
            for (int i = _sceneViewers.Count - 1; i >= 0; i--)
            {
                RemoveSceneViewer(_sceneViewers[i]);
            }
            System.Windows.Media.CompositionTarget.Rendering -= OnRendering;
        }

        private void OnRendering(object sender, EventArgs e)
        {
            // Cheap early exit for the common frame where nothing changed.
            if (!NeedsRedraw || !RenderingEnabled)
                return;
            // Cleared before the events fire, so a handler that sets NeedsRedraw again gets a
            // redraw on the next frame instead of having its request lost.
            _needsRedraw                                = false;
            BeforeRendering?.Invoke(this, EventArgs.Empty);
            Rendering?.Invoke(this, EventArgs.Empty);
            AfterRendering?.Invoke(this, EventArgs.Empty);
            OnRenderingDone();
        }



        /// <summary>
        /// Does nothing, and schedules no redraw, while there is no canvas; OnApplyTemplate calls
        /// it again once the canvas is found.
        /// </summary>
        private void SetBackgroundColorToCanvas()
        {
            if (_canvas is null)
                return;

            if (_backgroundColor == null)
            {
                _canvas.Background = null;
            }
            else
            {
                _canvas.Background = new System.Windows.Media.SolidColorBrush(_backgroundColor.Convert());
                // A frozen brush cannot be changed afterwards, and WPF does not need to track it
                // for changes.
                _canvas.Background.Freeze();
            }
            NeedsRedraw = true;
        }

        private void OnRenderingDone() { RenderingDone?.Invoke(this,EventArgs.Empty); }
        #endregion
    }
}
