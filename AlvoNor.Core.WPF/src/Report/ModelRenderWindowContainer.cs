/*
 * Hosts a single 3D model view for reports. The constructor builds a perspective ModelSceneViewer
 * with manipulation, branch-line and dimension layers, creates and configures one render window,
 * and wraps the viewer in a ProductModelControl that becomes the scene viewer host. Each change of
 * UnitData pushes the unit and its perspective camera into that control.
 */
using System.Windows;

using LorsaRa.Common;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Modelling.Sharpdx;
using LorsaRa.Modelling.WPF.Reports;
using LorsaRa.Math.LinearAlgebra;

namespace AlvoNor.Core.WPF.Report
{
    using AlvoNor.Core.Project;
    using AlvoNor.Products;

    public class ModelRenderWindowContainer : SingleRenderWindowContainer3D
    {
        private ProductModelControl _productModelControl;
        public ModelRenderWindowContainer()
        {
            var sceneViewer = new ModelSceneViewer(false);
            sceneViewer.ShowManipulationLayer = true;
            sceneViewer.ShowBranchLines = true;
            sceneViewer.ShowDimensionLayer = true;
            sceneViewer.SceneView = CameraView.Perspective;
            var renderWindow = sceneViewer.CreateRenderWindow();

            // Only SharpDX hosts get 300 DPI, synchronous rendering and the report flag; any other
            // host keeps its defaults.
            if (renderWindow.Host is SharpDXControlBase)
            {
                renderWindow.Host.DPI = 300;
                renderWindow.Host.CanBeAsync = false;
                LorsaRa.Modelling.Sharpdx.Helper.SetIsUsedInReport(renderWindow.Host as DependencyObject, true);
            }

            // Padding is set on the window before it is added to the viewer, so the window is
            // fully configured when it is registered.
            renderWindow.SceneViewer.Padding = new Vector3(0.35);
            sceneViewer.AddRenderWindow(renderWindow);
            _productModelControl = new ProductModelControl(sceneViewer, false);
            SceneViewerHost = _productModelControl.SceneViewer;
        }

        public static readonly DependencyProperty UnitDataProperty = DependencyProperty.Register(nameof(UnitData),
                                                                                                typeof(UnitData),
                                                                                                typeof(ModelRenderWindowContainer),
                                                                                                new PropertyMetadata(null, OnPropertyChanged));
        public UnitData UnitData
        {
            get => (UnitData)GetValue(UnitDataProperty);
            set => SetValue(UnitDataProperty, value);
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mc = d as ModelRenderWindowContainer;
            // The unit is assigned first and the camera second, so the camera taken from UnitData
            // is the last thing applied to the control.
            mc._productModelControl.Unit = mc.UnitData;
            // The camera goes through CloneOrDefault instead of being assigned directly. When
            // UnitData is null, the null-conditional sets the camera to null.
            mc._productModelControl.TypedSceneViewer.PerspectiveCamera = mc.UnitData?.PerspectiveCamera.CloneOrDefault();
        }
    }
}
