// Stand-in for the Direct3D 9 renderer LorsaRa.Modelling.Sharpdx (outside code, see README): the
// render window host is a plain WPF element that keeps the scene viewers and draws nothing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using LorsaRa.Common.Colors;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Viewers;
using SharpDX.Direct3D9;

namespace LorsaRa.Modelling.Sharpdx
{
    /// <summary>A render window host element; it draws nothing.</summary>
    public class SharpDXControlBase : FrameworkElement, IRenderWindowHost
    {
        private readonly List<ISceneViewer> _sceneViewers = new List<ISceneViewer>();

        public SharpDXControlBase()
        {
            SizeChanged += (s, e) => OnPropertyChanged(nameof(Size));
        }

        public event EventHandler Rendering;
        public event EventHandler BeforeRendering;
        public event EventHandler AfterRendering;
        public event PropertyChangedEventHandler PropertyChanged;

        public Size2 Size => new Size2(ActualWidth, ActualHeight);

        public double AspectRatio => ActualHeight > 0 ? ActualWidth / ActualHeight : 1;

        public bool HasSize => ActualWidth > 0 && ActualHeight > 0;

        public bool IsReady => HasSize;

        public double DPI { get; set; } = 96;

        public IColor BackgroundColor { get; set; }

        public bool NeedsRedraw { get; set; }

        public bool RenderingEnabled { get; set; } = true;

        public bool CanBeAsync { get; set; } = true;

        public void AddSceneViewer(ISceneViewer sceneViewer)
        {
            _sceneViewers.Add(sceneViewer);
            sceneViewer.RenderWindowHost = this;
        }

        public void RemoveSceneViewer(ISceneViewer sceneViewer)
        {
            if (_sceneViewers.Remove(sceneViewer))
            {
                sceneViewer.RenderWindowHost = null;
            }
        }

        public virtual void Dispose()
        {
            foreach (var sceneViewer in _sceneViewers.ToArray())
            {
                RemoveSceneViewer(sceneViewer);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>The host element of a Direct3D 9 device.</summary>
    public class SharpDXControl : SharpDXControlBase
    {
        private readonly DeviceContainer _deviceContainer;

        public SharpDXControl(Direct3DContainer direct3DContainer, DeviceContainer deviceContainer)
        {
            _deviceContainer = deviceContainer;
            if (deviceContainer != null && deviceContainer.Device == null)
            {
                deviceContainer.Initialize(direct3DContainer);
            }
        }

        public Device Device => _deviceContainer?.Device;
    }

    /// <summary>Attached settings of the host elements.</summary>
    public static class Helper
    {
        public static readonly DependencyProperty IsUsedInReportProperty =
            DependencyProperty.RegisterAttached("IsUsedInReport", typeof(bool), typeof(Helper), new PropertyMetadata(false));

        public static bool GetIsUsedInReport(DependencyObject element) => (bool)element.GetValue(IsUsedInReportProperty);

        public static void SetIsUsedInReport(DependencyObject element, bool value) => element.SetValue(IsUsedInReportProperty, value);
    }
}
