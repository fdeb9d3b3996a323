/*
 * A 3D render container for a flange selector. When it loads, it turns off port dimension test
 * visibility and then calls Setup on its scene viewer. Setup shows branch lines in the isometric
 * view. In other views, it shows or hides them depending on whether the plane of the branch line
 * geometry faces the camera. When enabled, it also adds arrows for air flow ports.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Physics.Noises;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.UI.WPF;
using AlvoNor.Core.WPF.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace AlvoNor.Core.WPF;

public class FlangeSelectorRenderWindowContainer : LorsaRa.Modelling.WPF.Scene.SingleRenderWindowContainer3D
{
	public FlangeSelectorRenderWindowContainer()
	{
		// Setup runs on Loaded, reading the host's current render window at that point.
		Loaded += OnModelSceneViewerLoaded;
		Cursor = Cursors.Arrow;
	}

	public static void Setup(ModelSceneViewer sceneViewer, RenderWindow<Vector3> renderWindow)
	{
		// Without a projection camera or a scene, nothing changes.
		if (renderWindow?.SceneViewer?.Camera is not ProjectionCameraNode camera || sceneViewer.Scene is null)
		{
			return;
		}
		// The early return also skips adding port arrows in the isometric view.
		if (sceneViewer.SceneView == AlvoNor.Products.CameraView.Isometric)
		{
			sceneViewer.ShowBranchLines = true;
			return;
		}
		var branchLines = sceneViewer.Scene
			.ThisAndAllChildren().Where(n => n.Layer != null && n.Layer.Id == AlvoNor.Core.Helper.BranchLinesLayerId)
			.OfType<GeometryNode<Polyline>>();
		var allPoints = new List<Vector3>();
		foreach (var branchLine in branchLines)
		{
			foreach (var p in branchLine.Geometry.Points)
			{
				// Points are moved into global coordinates so that all polylines share one frame
				// before the normal is computed.
				if (branchLine.GlobalTransformation != null)
				{
					allPoints.Add(branchLine.GlobalTransformation.TransformPoint(p));
				}
				else
				{
					allPoints.Add(p);
				}
			}
		}
		// At least four points are needed. With fewer, ShowBranchLines keeps its previous value.
		if (allPoints.Count > 3)
		{
			var normal = LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.NewellsNormal(allPoints);
			// For unit vectors, an absolute dot product above 0.9 means the normal lies within
			// about 26 degrees of the view direction, either toward it or away from it.
			sceneViewer.ShowBranchLines = System.Math.Abs(normal.DotProduct(camera.LookDirection)) > 0.9;
		}
		if (sceneViewer.AddPortArrows)
		{
			if (sceneViewer.HVACUnit?.Specification is Specification specification)
			{
				var ports = sceneViewer.HVACUnit.Ports();
				ports = ports.Where(p => LorsaRa.Physics.Flows.Connections.Helper.IsAirFlowPort(p)).ToList();
				AlvoNor.Core.WPF.ProductModelControl.AddPortArrows(sceneViewer.Scene, ports, null, 1.5);
			}
		}
	}

	private void OnModelSceneViewerLoaded(object sender, RoutedEventArgs e)
	{
		// The host must be a ModelSceneViewer; any other host leaves p null, and the next line
		// throws.
		var p = SceneViewerHost as ModelSceneViewer;
		p.TestPortDimensionsVisibility = false;
		var rw = p.CurrentRenderWindow;
		Setup(p, rw);
	}
}
