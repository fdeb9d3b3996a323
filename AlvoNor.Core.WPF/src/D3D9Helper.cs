/*
 * Sets up Direct3D 9 objects and geometry viewer lists that are shared across the process, then
 * builds render windows for 2D schema scenes and 3D model scenes that draw through them. Init must
 * run before any create method, because it reads the saved multisample mode, creates the Direct3D
 * and device containers, hooks device initialization and fills both viewer lists. Each create
 * method passes those containers to a new control and gives copies of the lists to new view modes.
 * On first device initialization, a multisample mode is written back to user settings. During 3D
 * drawing, two viewers pull the viewport depth range toward the camera around their draw calls.
 */
using LorsaRa.Common;
using LorsaRa.Common.UserSettings;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.Scene.Views;
using LorsaRa.Modelling.Sharpdx;
using LorsaRa.Modelling.Sharpdx.Direct3D9;
using LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers;
using LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D2;
using LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D3;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AlvoNor.Core;
using static AlvoNor.Core.WPF.ProductSchemaControl;

namespace AlvoNor.Core.WPF
{
    /// <summary>
    /// All members are static, so the containers, viewer lists and saved viewport are shared by
    /// every render window built here.
    /// </summary>
    public class D3D9Helper
    {
        #region [Constants]

        /// <summary>
        /// Used both as the text viewers' interpolation ratio and as the fraction of the camera's
        /// near-to-far span used for depth bias. For example, near 1 and far 201 give a bias of 200
        /// × 0.005 = 1.
        /// </summary>
        public const double MeshInterpolationRatio = 0.005;
        #endregion

        #region [Fields]

        /// <summary>
        /// Holds the device viewport saved by a before-rendering call so the matching
        /// after-rendering call can restore it. Both rendering handlers write to this one field, so
        /// their before/after pairs must not interleave.
        /// </summary>
        private static RawViewport _tmpViewport;

        /// <summary>
        /// Filled once by Init and copied with ToArray into each view mode, so the arrays are
        /// separate but the viewer objects in them are shared by all windows.
        /// </summary>
        private static List<IGeometryViewer<Vector2>> _geometryViewers2D;
        private static List<IGeometryViewer<Vector3>> _geometryViewers3D;

        /// <summary>
        /// Null until Init runs and again after Clear; every SharpDXControl created here receives
        /// these same two instances.
        /// </summary>
        private static DeviceContainer _deviceContainer;
        private static Direct3DContainer _direct3DContainer;
        #endregion

        #region [Methods]

        /// <summary>
        /// Multisampling defaults to none and is replaced only when the "D3D9Helper" settings group
        /// holds a MultiSampleMode value.
        /// </summary>
        public static void Init()
        {
            var initial = MultisampleMode.NoMultisampling;

            if (AlvoNorInitialization.Instance.UserSettings.TryGetValue("D3D9Helper", out IEnumerable<IUserSettings> settings))
            {
                initial = LorsaRa.Common.UserSettings.Helper.GetSettingsValue(settings, "MultiSampleMode", initial);
            }

            _direct3DContainer = new Direct3DContainer(false);
            _deviceContainer = new DeviceContainer(false, true, initial);

            // The handler removes itself in every branch, so it acts on the first initialization
            // only.
            _deviceContainer.DeviceInitialized += OnDeviceInitialized;

            InitGeometryViewers2D();
            InitGeometryViewers3D();
        }

        /// <summary>
        /// The device container is disposed before the Direct3D container it is initialized from.
        /// Nulling both fields makes a second call do nothing; the viewer lists are kept.
        /// </summary>
        public static void Clear()
        {
            if (_deviceContainer != null)
            {
                _deviceContainer.Dispose();
                _deviceContainer = null;
            }

            if (_direct3DContainer != null)
            {
                _direct3DContainer.Dispose();
                _direct3DContainer = null;
            }
        }

        /// <summary>
        /// Each call creates fresh node viewers, so view modes never share node viewer instances.
        /// The 3D mode gets the 3D geometry list and the second mode gets the 2D list.
        /// </summary>
        public static void InitViewers3D(ISceneViewMode<Vector3> viewMode, ISceneViewMode<Vector2> viewMode2D)
        {
            var meshViewer = new GeometryNodeViewer<Vector3>();
            var textViewer = new TextMeshNodeViewer<Vector3>(MeshInterpolationRatio, isFlagged: false);
            var meshViewer2D = new GeometryNodeViewer<Vector2>();
            var textViewer2D = new TextMeshNodeViewer<Vector2>(MeshInterpolationRatio, isFlagged: false);
                 
            viewMode.SetViewers(new ISceneNodeViewer<Vector3>[] { meshViewer, textViewer }, _geometryViewers3D.ToArray());
            viewMode2D.SetViewers(new ISceneNodeViewer<Vector2>[] { meshViewer2D, textViewer2D }, _geometryViewers2D.ToArray());
        }

     

        /// <summary>
        /// Same pattern as InitViewers3D, but both view modes receive the 2D geometry list.
        /// </summary>
        public static void InitViewers2D(ISceneViewMode<Vector2> viewMode, ISceneViewMode<Vector2> viewMode2D)
        {
            var meshViewer = new GeometryNodeViewer<Vector2>();
            var textViewer = new TextMeshNodeViewer<Vector2>(MeshInterpolationRatio, isFlagged: false);


            var meshViewer2D = new GeometryNodeViewer<Vector2>();
            var textViewer2D = new TextMeshNodeViewer<Vector2>(MeshInterpolationRatio, isFlagged: false);

            viewMode.SetViewers(new ISceneNodeViewer<Vector2>[] { meshViewer, textViewer }, _geometryViewers2D.ToArray());
            viewMode2D.SetViewers(new ISceneNodeViewer<Vector2>[] { meshViewer2D, textViewer2D }, _geometryViewers2D.ToArray());
        }


        // ----------------------------------------- 2D ---------------------------------------

        public static RenderWindow<Vector2> CreateRenderWindow2D(ISceneViewerHost<Vector2> sceneViewerControl)
        {
            var renderWindowControl = new SharpDXControl(_direct3DContainer, _deviceContainer) { BackgroundColor = LorsaRa.Common.Colors.Colors.White };
            // Hosts of type SchemaSceneViewerControl get a control that may not render
            // asynchronously; all other hosts keep the default.
            if(sceneViewerControl is SchemaSceneViewerControl)
            {
                renderWindowControl.CanBeAsync = false;
            }
            var sceneViewMode = AlvoNor.Core.Helper.CreateSchemaSceneViewMode();
            var sceneViewMode2D = AlvoNor.Core.Helper.CreateSceneViewMode2D();

            // The viewers must be set on both view modes before the scene viewers are built from
            // them.
            InitViewers2D(sceneViewMode, sceneViewMode2D);

            var sceneViewer = new SchemaSceneViewer(sceneViewMode);
            // The compiler chooses the OnSceneViewerUpdateRequestEvent overload whose argument
            // type matches this event.
            sceneViewer.UpdateRequestEvent += OnSceneViewerUpdateRequestEvent;
            var sceneViewer2D = new LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D2.SceneViewer(sceneViewMode2D);

            // Both viewers get their own camera built with the same 0.5 argument.
            sceneViewer.Camera = new CameraNode(0.5);
            sceneViewer2D.Camera = new CameraNode(0.5);

            return new RenderWindow<Vector2>(renderWindowControl, sceneViewer, sceneViewer2D);
        }



        /// <summary>
        /// Builds a normal 2D window, then raises its DPI to 300 and, when the host is a
        /// SharpDXControl, marks it as used in a report.
        /// </summary>
        public static RenderWindow<Vector2> CreateReportRenderWindow2D(ISceneViewerHost<Vector2> sceneViewerControl)
        {
            var renderWindow = CreateRenderWindow2D(sceneViewerControl);
            renderWindow.Host.DPI = 300;
            if (renderWindow.Host is SharpDXControl)
            {
                LorsaRa.Modelling.Sharpdx.Helper.SetIsUsedInReport(renderWindow.Host as SharpDXControl, true);
            }

            return renderWindow;          
        }

      

        // ---------------------------------------- 3D -------------------------------------


        public static RenderWindow<Vector3> CreateRenderWindow(ISceneViewerHost<Vector3> sceneViewerControl)
        {       
            // Unlike the 2D path, asynchronous rendering is left at its default whatever the host
            // type.
            var renderWindowControl = new SharpDXControl(_direct3DContainer, _deviceContainer) { BackgroundColor = LorsaRa.Common.Colors.Colors.White };

            var sceneViewMode = AlvoNor.Core.Helper.CreateModelSceneViewMode();
            var sceneViewMode2D = AlvoNor.Core.Helper.CreateSceneViewMode2D();

            InitViewers3D(sceneViewMode, sceneViewMode2D);
          

            var sceneViewer = new LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D3.SceneViewer(sceneViewMode);
            // Cull.None turns off back-face culling, so triangles draw whatever their winding.
            sceneViewer.DefaultSettings.Cull = Cull.None;
            sceneViewer.UpdateRequestEvent += OnSceneViewerUpdateRequestEvent;
            var sceneViewer2D = new LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D2.SceneViewer(sceneViewMode2D);

            

            // Only the 2D viewer gets a camera here; the 3D viewer keeps whatever camera it has or
            // is given later.
            sceneViewer2D.Camera = new CameraNode(0.5);


            return new RenderWindow<Vector3>(renderWindowControl, sceneViewer, sceneViewer2D);
        }



        #endregion

        #region [EventHandlers]

        /// <summary>
        /// The four listed property names request a recreate; any other name returns without a
        /// request. The Vector3 overload below has the same cases, so both must change together.
        /// </summary>
        private static void OnSceneViewerUpdateRequestEvent(object sender, LorsaRa.Modelling.Scene.Viewers.SceneViewer<Vector2>.UpdateRequestEventArgs e)
        {
            switch (e.Args.PropertyName)
            {
                case "Layer.IsVisible":
                    e.RequestRecreate();
                    break;
                case "Layer":
                    e.RequestRecreate();
                    break;
                case "IsEnabledInStructure":
                    e.RequestRecreate();
                    break;
                case "IsVisibleInStructure":
                    e.RequestRecreate();
                    break;
            }
        }

        private static void OnSceneViewerUpdateRequestEvent(object sender, LorsaRa.Modelling.Scene.Viewers.SceneViewer<Vector3>.UpdateRequestEventArgs e)
        {
            switch (e.Args.PropertyName)
            {
                case "Layer.IsVisible":
                    e.RequestRecreate();
                    break;
                case "Layer":
                    e.RequestRecreate();
                    break;
                case "IsEnabledInStructure":
                    e.RequestRecreate();
                    break;
                case "IsVisibleInStructure":
                    e.RequestRecreate();
                    break;
            }
        }

        /// <summary>
        /// There are three outcomes. If the device failed with multisampling on, it is retried
        /// without multisampling and "none" is saved. If it failed with multisampling off, the
        /// handler only unsubscribes. If the device exists, the usable modes are refreshed and the
        /// last supported mode is saved for the next Init.
        /// </summary>
        private static void OnDeviceInitialized(object sender, EventArgs e)
        {
            var container = sender as DeviceContainer;

            if (container.Device == null)
            {
                // Any multisample type other than none, or any nonzero quality, counts as
                // multisampling being on.
                if (container.PresentParameters.MultiSampleType > 0 || container.PresentParameters.MultiSampleQuality > 0)
                {
                    container.SetMultisampleMode(MultisampleMode.NoMultisampling);
                    container.Initialize(_direct3DContainer);
                    // The unsubscribe follows Initialize. If Initialize raises the event again,
                    // the handler re-enters with multisampling already off and takes a branch that
                    // unsubscribes.
                    container.DeviceInitialized -= OnDeviceInitialized;

                    var settings = LorsaRa.Common.UserSettings.Helper.ToValueUserSettings(MultisampleMode.NoMultisampling, "MultiSampleMode");
                    AlvoNorInitialization.Instance.UserSettings["D3D9Helper"] = new[] { settings };
                }
                else
                {
                    // There is no multisampling left to turn off, so there is no retry and no
                    // saved setting.
                    container.DeviceInitialized -= OnDeviceInitialized;
                }
            }
            else
            {
                container.DeviceInitialized -= OnDeviceInitialized;
                container.UpdateUsableMultiSampleModes(_direct3DContainer);

                // Saves the last entry of SupportedMultisampleModes, or the enum's default if that
                // list is empty. The current device keeps the mode it was created with.
                var settings = LorsaRa.Common.UserSettings.Helper.ToValueUserSettings(container.SupportedMultisampleModes.LastOrDefault(), "MultiSampleMode");
                AlvoNorInitialization.Instance.UserSettings["D3D9Helper"] = new[] { settings };
            }
        }
        #endregion

        #region [Private member]

        /// <summary>
        /// The three wire predicates split 2D views into separate groups: thick wires, thin
        /// undashed wires and thin dashed wires. This means each wire view matches exactly one of
        /// these viewers.
        /// </summary>
        private static void InitGeometryViewers2D()
        {
            string shaderPath = LorsaRa.Modelling.Sharpdx.Direct3D9.Helper.GetShaderPath(@"D3D9\Color_NoLighting");
            string thickWireshaderPath = LorsaRa.Modelling.Sharpdx.Direct3D9.Helper.GetShaderPath(@"D3D9\ColorLine2D");
            string thinWireshaderPath = LorsaRa.Modelling.Sharpdx.Direct3D9.Helper.GetShaderPath(@"D3D9\ColorSimpleLine2D");

            var wireGeometryviewer = new LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D2.WireGeometryViewer(thickWireshaderPath, 4, false)
            { IsSuitable = view => 
            { 
                // The dash result is ignored, since thick wires go to this viewer whether dashed
                // or not.
                bool isDash; 
                return LorsaRa.Modelling.Sharpdx.Direct3D9.Helper.IsThickWire<Vector2>(view, out isDash); 
            } };
            var thinWireWithoutDashGeometryViewer = new LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D2.ThinWireWithoutDashGeometryViewer(thinWireshaderPath, 2, false)
            {
                IsSuitable = view =>
                {
                    bool isDash;
                    return !LorsaRa.Modelling.Sharpdx.Direct3D9.Helper.IsThickWire<Vector2>(view, out isDash) && !isDash;
                }
            };
            var thinWireWithDashGeometryViewer = new LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D2.ThinWireWithDashGeometryViewer(thinWireshaderPath, 3, false)
            {
                IsSuitable = view =>
                {
                    bool isDash;
                    bool isWire = !LorsaRa.Modelling.Sharpdx.Direct3D9.Helper.IsThickWire<Vector2>(view, out isDash);
                    return isWire && isDash;
                }
            };

            _geometryViewers2D = new List<IGeometryViewer<Vector2>>();
            _geometryViewers2D.Add(new LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D2.ColorWithoutLightingGeometryViewer(shaderPath, 0));
            _geometryViewers2D.Add(new TextMeshFilledGeometryViewer<Vector2>(shaderPath, 1));
            _geometryViewers2D.Add(wireGeometryviewer);                          
            _geometryViewers2D.Add(thinWireWithoutDashGeometryViewer);
            _geometryViewers2D.Add(thinWireWithDashGeometryViewer);
        }

        /// <summary>
        /// Unlike in 2D, dashed thin wires go to the thick wire viewer, which draws dashes using a
        /// dash length ratio of 125.
        /// </summary>
        private static void InitGeometryViewers3D()
        {
            var dashRatio = 125f;
            string shaderPathFilled = LorsaRa.Modelling.Sharpdx.Direct3D9.Helper.GetShaderPath(@"D3D9\Color_NoLighting");
            string shaderPathThinWireNoDash = LorsaRa.Modelling.Sharpdx.Direct3D9.Helper.GetShaderPath(@"D3D9\ColorSimpleLine");
            string shaderPathWire = LorsaRa.Modelling.Sharpdx.Direct3D9.Helper.GetShaderPath(@"D3D9\ColorLine_NoLighting");
            LorsaRa.Modelling.Sharpdx.Direct3D9.Helper.GetShaderPath(@"D3D9\ColorLine_NoLighting2");

            var colorWithoutLightingGeometryViewer = new LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D3.ColorWithoutLightingGeometryViewer(shaderPathFilled, 0);
            // A second filled viewer is built from the same shader with the arguments 50 and true.
            var topColorWithoutLightingGeometryViewer = new LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D3.ColorWithoutLightingGeometryViewer(shaderPathFilled, 50, true);
            var textMeshGeometryViewer = new TextMeshFilledGeometryViewer<Vector3>(shaderPathFilled, 1);
            textMeshGeometryViewer.Rendering += OnTextViewerRendering;

            var wireGeometryviewer = new LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D3.WireGeometryViewer(shaderPathWire, 100) { DashLengthRatio = dashRatio };
            // Returns false only for views that are neither thick nor dashed, so it accepts any
            // thick or dashed wire.
            wireGeometryviewer.IsSuitable = sceneNodeView =>
            {
                bool isDash;
                if (!LorsaRa.Modelling.Sharpdx.Direct3D9.Helper.IsThickWire<Vector3>(sceneNodeView, out isDash) && !isDash)
                {
                    return false;
                }
                return true;
            };
            // With depth testing off, this viewer's lines are not hidden by nearer geometry.
            var topWireGeometryviewer = new LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D3.WireGeometryViewer(shaderPathWire, 50) { EnableDepthTest = false, DashLengthRatio = dashRatio };
            // This copies the delegate as it is now, so a later change to
            // wireGeometryviewer.IsSuitable does not reach this viewer.
            topWireGeometryviewer.IsSuitable = wireGeometryviewer.IsSuitable;


            // Only the depth-tested wire viewer gets the depth bias handler; the top wire viewer
            // gets none.
            wireGeometryviewer.Rendering += OnThickLinesViewerRendering;

            // Accepts thin, undashed wires, which the wire predicate rejects. However, a thin,
            // undashed view on the branch lines layer is rejected by both.
            var thinWireWithoutDashGeometryViewer = new LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D3.ThinWireWithoutDashGeometryViewer(shaderPathThinWireNoDash, 0)
            {
                IsSuitable = sceneNodeView =>
                {
                    if(sceneNodeView.SceneNode.Layer?.Id == AlvoNor.Core.Helper.BranchLinesLayerId)
                    {
                        return false;
                    }

                    bool isDash;
                    bool isThick = LorsaRa.Modelling.Sharpdx.Direct3D9.Helper.IsThickWire<Vector3>(sceneNodeView, out isDash);
                    // Both flags are already computed, so the non-short-circuit | gives the same
                    // result as ||.
                    if (isThick | isDash)
                    {
                        return false;
                    }
                    return true;
                }
            };

          

            _geometryViewers3D = new List<IGeometryViewer<Vector3>>();
            _geometryViewers3D.Add(colorWithoutLightingGeometryViewer);        
            _geometryViewers3D.Add(topColorWithoutLightingGeometryViewer);
            _geometryViewers3D.Add(textMeshGeometryViewer);
            _geometryViewers3D.Add(wireGeometryviewer);
            _geometryViewers3D.Add(thinWireWithoutDashGeometryViewer);
            _geometryViewers3D.Add(topWireGeometryviewer);

           
        }

        /// <summary>
        /// The bias scales with the camera's depth span. For example, near 0.1 and far 100.1 give
        /// 100 × 0.005 = 0.5. For any other camera type, the viewport is left unchanged both before
        /// and after rendering.
        /// </summary>
        private static void OnTextViewerRendering(Effect effect, LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.SceneViewer<Vector3> sceneViewer, bool beforeRendering)
        {
            var projectionCameraNode = sceneViewer.Camera as ProjectionCameraNode;
            if (projectionCameraNode != null)
            {
                double bias = (projectionCameraNode.FarPlaneDistance - projectionCameraNode.NearPlaneDistance) * MeshInterpolationRatio;
                SetTmpViewport((sceneViewer.RenderWindowHost as SharpDXControl).Device, beforeRendering, (float)bias, ref _tmpViewport);
            }
        }

        /// <summary>
        /// Same as OnTextViewerRendering, and it saves to the same _tmpViewport field.
        /// </summary>
        private static void OnThickLinesViewerRendering(Effect effect, LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.SceneViewer<Vector3> sceneViewer, bool beforeRendering)
        {
            var projectionCameraNode = sceneViewer.Camera as ProjectionCameraNode;
            if (projectionCameraNode != null)
            {
                double bias = (projectionCameraNode.FarPlaneDistance - projectionCameraNode.NearPlaneDistance) * MeshInterpolationRatio;
                SetTmpViewport((sceneViewer.RenderWindowHost as SharpDXControl).Device, beforeRendering, (float)bias, ref _tmpViewport);
            }
        }

        /// <summary>
        /// When setData is true, it saves the current viewport and sets a copy with the same
        /// position and size but depth limits lowered by bias. When it is false, it puts back the
        /// saved viewport, so calls must alternate before and after each draw.
        /// </summary>
        private static void SetTmpViewport(Device device, bool setData, float bias, ref RawViewport tmpViewPort)
        {
            if (setData)
            {
                tmpViewPort = device.Viewport;
                // Both ends move by the same bias and are held at zero or above, so the range
                // stays inside 0..1. Example: a MinDepth of 0 and a MaxDepth of 1 with a bias of
                // 0.005 become 0 and 0.995.
                float minZ = System.Math.Max(0f, tmpViewPort.MinDepth - bias);
                float maxZ = System.Math.Max(0f, tmpViewPort.MaxDepth - bias);
                device.Viewport = new RawViewport { X = tmpViewPort.X, Y = tmpViewPort.Y, Width = tmpViewPort.Width, Height = tmpViewPort.Height, MinDepth = minZ, MaxDepth = maxZ };

            }
            else
            {
                // Puts back the viewport saved by the last before-rendering call.
                device.Viewport = tmpViewPort;
            }
        }
        #endregion
    }
}
