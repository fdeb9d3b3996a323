/*
 * A report container that builds a 3D scene view of a unit when its page is shown. The UnitData
 * comes from Tag, and Index picks the view: 0 is front, 1 is right, 2 is top and 3 is manipulation
 * space. The first three views take their dimension tags from the specification and get flange
 * selector setup. SetupViewer then fills the viewer with the unit, the camera view and the 3D
 * model scene, with arrows on the air-flow ports. A render window is then created, set to 300 DPI
 * with synchronous rendering, and attached before the base class connects the page.
 */
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.WPF.Reports;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using System.Linq;
using LorsaRa.Modelling.Scene.Nodes;
using System.Windows.Threading;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.Geometry;
using LorsaRa.Data;
using System.Windows;
using LorsaRa.Modelling.Sharpdx;

namespace AlvoNor.Core.WPF.Report;
public class UnitRenderWindowContainer
    : SingleRenderWindowContainer3D
{
    #region Properties

    /// <summary>
    /// Represents a dependency property that holds a reference to an index.
    /// </summary>
    public static readonly DependencyProperty IndexProperty =
        DependencyProperty.Register(
            "Index",
            typeof(int),
            typeof(UnitRenderWindowContainer),
            new PropertyMetadata(0)
        );

    /// <summary>
    /// Gets the reference to the index
    /// </summary>
    public int Index
    {
        // Only values 0 to 3 run SetupViewer. Any other index leaves the viewer without a unit,
        // camera view or scene.
        get { return (int)GetValue(IndexProperty); }
        set { SetValue(IndexProperty, value); }
    }

    #endregion

    public override void OnPageConnected()
    {
        // When Tag holds no UnitData, the method returns before calling base.OnPageConnected, so
        // nothing is rendered.
        var unitData = Tag as UnitData;
        if (unitData == null)
            return;
        var viewer = new ModelSceneViewer();
        if (Index == 0)
        {
            // If the specification does not support camera views, the dimension tags are null.
            viewer.DimensionTags =
                (unitData.HVACUnit.Specification as
                    ISpecificationWithCameraViews)?.DelineationViewDimensionTags;
            SetupViewer(unitData, viewer,
                CameraViewConverter.FrontViewConverter);
            FlangeSelectorRenderWindowContainer.Setup(viewer, viewer.CurrentRenderWindow);
        }
        else if (Index == 1)
        {
            viewer.DimensionTags =
                (unitData.HVACUnit.Specification as
                    ISpecificationWithCameraViews)?.ElevationViewDimensionTags;
            SetupViewer(unitData, viewer,
                CameraViewConverter.RightViewConverter);
            FlangeSelectorRenderWindowContainer.Setup(viewer, viewer.CurrentRenderWindow);
        }
        else if (Index == 2)
        {
            viewer.DimensionTags =
                (unitData.HVACUnit.Specification as
                    ISpecificationWithCameraViews)?.FloorPlanViewDimensionTags;
            SetupViewer(unitData, viewer,
                CameraViewConverter.TopViewConverter);
            FlangeSelectorRenderWindowContainer.Setup(viewer, viewer.CurrentRenderWindow);
        }
        else if (Index == 3)
        {
            viewer.DimensionTags =
                ModelSceneViewer.ManipulationSpaceDimensionTags;
            SetupViewer(unitData, viewer,
                CameraViewConverter.ManipulationSpaceViewConverter);
            // This is set after SetupViewer, because SetupViewer turns the manipulation layer off.
            viewer.ShowManipulationLayer = true;
        }
        // The host must be assigned first, because the render window is created and added through
        // it.
        SceneViewerHost = viewer;
        var renderWindow = SceneViewerHost.CreateRenderWindow();

        // The padding is 0.2 on every axis.
        renderWindow.SceneViewer.Padding = new Vector3(0.2);

        // Only SharpDX hosts are marked as used in a report.
        if (renderWindow.Host is SharpDXControlBase)
        {
            LorsaRa.Modelling.Sharpdx.Helper.SetIsUsedInReport(renderWindow.Host as DependencyObject, true);
        }

        SceneViewerHost.AddRenderWindow(renderWindow);
        base.OnPageConnected();
    }

    protected override void AddRenderWindowHostToUI(RenderWindow<Vector3> renderWindow)
    {
        if (renderWindow != null)
        {
            // The page is rendered at print resolution, with synchronous rendering instead of
            // asynchronous.
            renderWindow.Host.DPI = 300;
            renderWindow.Host.CanBeAsync = false;
        }
        base.AddRenderWindowHostToUI(renderWindow);
    }

    private static void SetupViewer(UnitData unitData, ModelSceneViewer viewer,
        CameraViewConverter cameraViewConverter)
    {
        viewer.UnitData = unitData;
        viewer.HVACUnit = unitData.HVACUnit;

        viewer.ShowDimensionLayer = true;
        viewer.ShowManipulationLayer = false;
        viewer.AutoZoomWhenDeploingDimensions = false;
        viewer.ZoomUniformly = true;
        // The cast throws if the converter returns anything other than a CameraView.
        var sceneView = (CameraView)cameraViewConverter.Convert(unitData.HVACUnit.Specification,
            null, null, null);
        viewer.SceneView = sceneView;

        // The scene is built from the unit's appearances for the 3D model tag and cast to a
        // Vector3 scene node.
        var scene = (ISceneNode<Vector3>)DrawingAppearanceConverter.Instance.Convert(unitData.HVACUnit.Appearances,
            null, "AppearanceTag_3DModel", null);

        if (unitData.HVACUnit != null)
        {
            var ports = LorsaRa.Products.Helper.Ports(viewer.UnitData.HVACUnit);
            if (ports != null)
            {
                // Only air-flow ports get arrows. They are added to the scene with size 0.75.
                ports = ports.Where(labels => LorsaRa.Physics.Flows.Connections.Helper.IsAirFlowPort(labels)).ToList();
                ProductModelControl.AddPortArrows(scene, ports, null, 0.75);
            }
        }
        // The scene is assigned last, so it already contains the port arrows.
        viewer.Scene = scene;
    }
}
