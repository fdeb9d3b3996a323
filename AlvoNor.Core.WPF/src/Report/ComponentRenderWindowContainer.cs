/*
 * Hosts a 3D render of a single component on a report page. The component comes from the Tag, read
 * as a BaseItem. Index picks the camera: 0 is the nominal view, 1 the side view and 2 the top
 * view. When the page connects, a scene viewer is built from the component's 3D-model appearance,
 * and a render window is created, flagged for report use and attached. Only after that does the
 * base class run its own page-connect step.
 */
using System;
using System.Windows;
using LorsaRa.Common.MVVM;
using LorsaRa.Data;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Sharpdx;
using LorsaRa.Modelling.WPF.Reports;
using AlvoNor.Core.Project;
using AlvoNor.Core.Report.ProductData;
using AlvoNor.Products;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.MINIREG;


namespace AlvoNor.Core.WPF.Report;

public class ComponentRenderWindowContainer : SingleRenderWindowContainer3D
{
	public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(ComponentRenderWindowContainer), new PropertyMetadata(0));

	#region Properties
	public int Index
	{
		get => (int)GetValue(IndexProperty);
		set => SetValue(IndexProperty, value);
	}
	#endregion

	#region SingleRenderWindowContainer3D
	/// <summary>
	/// Nothing is built when the Tag holds no component value.
	/// </summary>
	public override void OnPageConnected()
	{
		var Component = (Tag as BaseItem)?.Value;
		if (Component == null) return;

		// The three branches differ only in SceneView. An Index outside 0–2 leaves SceneViewerHost
		// as it was before this call.
		if (Index == 0)
		{
			var ModelSceneViewer = new ModelSceneViewer
			{
				SceneView = CameraView.Nominal,
				ShowDimensionLayer = true,
				ShowManipulationLayer = true,
				ZoomUniformly = true,
				AutoZoomWhenDeploingDimensions = false
			};
			// DrawingAppearanceConverter turns the component's appearances, selected by the
			// "AppearanceTag_3DModel" tag, into the scene node the viewer draws.
			ModelSceneViewer.Scene = (ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3>)DrawingAppearanceConverter.Instance.Convert(Component.Appearances, null, "AppearanceTag_3DModel", null);
			SceneViewerHost = ModelSceneViewer;
		}
		else if (Index == 1)
		{
			var ModelSceneViewer = new ModelSceneViewer
			{
				SceneView = CameraView.Side,
				ShowDimensionLayer = true,
				ShowManipulationLayer = true,
				ZoomUniformly = true,
				AutoZoomWhenDeploingDimensions = false
			};
			ModelSceneViewer.Scene = (ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3>)DrawingAppearanceConverter.Instance.Convert(Component.Appearances, null, "AppearanceTag_3DModel", null);
			SceneViewerHost = ModelSceneViewer;
		}
		else if (Index == 2)
		{
			var ModelSceneViewer = new ModelSceneViewer
			{
				SceneView = CameraView.Top,
				ShowDimensionLayer = true,
				ShowManipulationLayer = true,
				ZoomUniformly = true,
				AutoZoomWhenDeploingDimensions = false
			};
			ModelSceneViewer.Scene = (ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3>)DrawingAppearanceConverter.Instance.Convert(Component.Appearances, null, "AppearanceTag_3DModel", null);
			SceneViewerHost = ModelSceneViewer;
		}

		var renderWindow = SceneViewerHost.CreateRenderWindow();
		// A padding of 0.35 on every axis keeps the model clear of the window edges.
		renderWindow.SceneViewer.Padding = new LorsaRa.Math.LinearAlgebra.Vector3(0.35);
		// The report flag is set only when the window's host is a SharpDX control; other hosts are
		// added unchanged.
		if (renderWindow.Host is SharpDXControlBase control)
		{
			LorsaRa.Modelling.Sharpdx.Helper.SetIsUsedInReport(control, true);
		}
		SceneViewerHost.AddRenderWindow(renderWindow);

		// The base call comes last, once the render window has been added to SceneViewerHost.
		base.OnPageConnected();
	}
	#endregion
}
