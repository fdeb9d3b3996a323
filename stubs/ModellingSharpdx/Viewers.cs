// Stand-in for the Direct3D 9 renderer LorsaRa.Modelling.Sharpdx.Direct3D9(.Viewers.D2/D3)
// (outside code, see README): the scene viewers and geometry viewers AlvoNor.Core.WPF builds. The
// scene viewers keep the views and the camera transformation of the framework base; the geometry
// viewers make no geometry views, so nothing is drawn.
using System;
using System.ComponentModel;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Viewers;
using LorsaRa.Modelling.Scene.Views;
using SharpDX.Direct3D9;

namespace LorsaRa.Modelling.Sharpdx.Direct3D9
{
    /// <summary>Shader paths and wire classification.</summary>
    public static class Helper
    {
        /// <summary>The path of a shader file beside the program (Shaders\name.fx).</summary>
        public static string GetShaderPath(string name)
        {
            return System.IO.Path.Combine(AppContext.BaseDirectory, "Shaders", name.Replace('\\', System.IO.Path.DirectorySeparatorChar) + ".fx");
        }

        /// <summary>
        /// True when the node of <paramref name="view"/> is drawn with a curve material thicker than
        /// one point; <paramref name="isDash"/> tells whether its dash style is not solid.
        /// </summary>
        public static bool IsThickWire<V>(ISceneNodeView<V> view, out bool isDash)
            where V : struct, IVector<V, double>
        {
            var material = (view?.SceneNode as IGeometryNode<V>)?.Material as CurveMaterial<V>;
            isDash = material?.Style != null && !material.Style.IsSolid();
            return material != null && material.Thickness > 1;
        }
    }
}

namespace LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers
{
    /// <summary>Called before and after a geometry viewer draws.</summary>
    public delegate void RenderingEventHandler<V>(Effect effect, SceneViewer<V> sceneViewer, bool beforeRendering)
        where V : struct, IVector<V, double>;

    /// <summary>A scene viewer of the renderer.</summary>
    public abstract class SceneViewer<V> : LorsaRa.Modelling.Scene.Viewers.SceneViewer<V>
        where V : struct, IVector<V, double>
    {
        protected SceneViewer(ISceneViewMode<V> sceneViewMode)
            : base(sceneViewMode)
        {
        }

        public override Size2 GetSizeOfCurrentView()
        {
            return RenderWindowHost?.Size ?? Size2.Zero;
        }

        public override void OnRendering(object sender, EventArgs e)
        {
        }

        protected override void DisposeViewersCache()
        {
        }
    }

    /// <summary>A geometry viewer of the renderer; it makes no geometry views.</summary>
    public class GeometryViewer<V> : IGeometryViewer<V>
        where V : struct, IVector<V, double>
    {
        public GeometryViewer(string shaderPath, int priority)
        {
            ShaderPath = shaderPath;
            Priority = priority;
        }

        public event RenderingEventHandler<V> Rendering;

        public string ShaderPath { get; }

        public int Priority { get; }

        /// <summary>Which node views this viewer takes; null for all.</summary>
        public Func<ISceneNodeView<V>, bool> IsSuitable { get; set; }

        public bool IsCompatible(ISceneNodeView<V> sceneNodeView) => IsSuitable == null || IsSuitable(sceneNodeView);

        public IGeometryView<V> Create(ISceneNodeView<V> view) => null;

        public bool Update(IGeometryView<V> viewGeometry) => true;

        public bool OnMaterialPropertyChanged(PropertyChangedEventArgs e) => false;

        public void EnqueParametersBlockUpdate(IGeometryView<V> geometryView)
        {
        }

        public void Clear(IRenderWindowHost sceneViewerHost)
        {
        }
    }

    /// <summary>Draws the filled meshes of text nodes.</summary>
    public class TextMeshFilledGeometryViewer<V> : GeometryViewer<V>
        where V : struct, IVector<V, double>
    {
        public TextMeshFilledGeometryViewer(string shaderPath, int priority)
            : base(shaderPath, priority)
        {
        }
    }

    /// <summary>Makes the views of text nodes, their glyphs interpolated at the given ratio.</summary>
    public class TextMeshNodeViewer<V> : SceneNodeViewer<V>
        where V : struct, IVector<V, double>
    {
        public TextMeshNodeViewer(double interpolationRatio, bool isFlagged)
        {
            InterpolationRatio = interpolationRatio;
            IsFlagged = isFlagged;
        }

        public double InterpolationRatio { get; }

        public bool IsFlagged { get; }

        public override bool IsCompatible(ISceneNode<V> sceneNode) => sceneNode is TextNode<V>;
    }
}

namespace LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D2
{
    public class SceneViewer : SceneViewer<Vector2>
    {
        public SceneViewer(ISceneViewMode<Vector2> sceneViewMode)
            : base(sceneViewMode)
        {
        }

        protected override ITransformation<Vector2, double> CreateHomogeneousToViewport() => MatrixD2.HomogenousToViewport(RenderWindowHost.Size);

        protected override ITransformation<Vector2, double> CreateDefaultTransformation() => MatrixD2.Identity;
    }

    public class ColorWithoutLightingGeometryViewer : GeometryViewer<Vector2>
    {
        public ColorWithoutLightingGeometryViewer(string shaderPath, int priority) : base(shaderPath, priority) { }
    }

    public class WireGeometryViewer : GeometryViewer<Vector2>
    {
        public WireGeometryViewer(string shaderPath, int priority, bool isFlagged) : base(shaderPath, priority) { }
    }

    public class ThinWireWithoutDashGeometryViewer : GeometryViewer<Vector2>
    {
        public ThinWireWithoutDashGeometryViewer(string shaderPath, int priority, bool isFlagged) : base(shaderPath, priority) { }
    }

    public class ThinWireWithDashGeometryViewer : GeometryViewer<Vector2>
    {
        public ThinWireWithDashGeometryViewer(string shaderPath, int priority, bool isFlagged) : base(shaderPath, priority) { }
    }
}

namespace LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D3
{
    /// <summary>Render states a scene viewer starts each frame with.</summary>
    public class RenderSettings
    {
        public Cull Cull { get; set; } = Cull.Counterclockwise;
    }

    public class SceneViewer : SceneViewer<Vector3>
    {
        public SceneViewer(ISceneViewMode<Vector3> sceneViewMode)
            : base(sceneViewMode)
        {
        }

        public RenderSettings DefaultSettings { get; } = new RenderSettings();

        protected override ITransformation<Vector3, double> CreateHomogeneousToViewport()
        {
            var size = RenderWindowHost.Size;
            var transformation = MatrixD3.Scaling(size.Width / 2, -size.Height / 2, 1);
            transformation.Append(MatrixD3.Translation(size.Width / 2, size.Height / 2, 0));
            return transformation;
        }

        protected override ITransformation<Vector3, double> CreateDefaultTransformation() => MatrixD3.Identity;
    }

    public class ColorWithoutLightingGeometryViewer : GeometryViewer<Vector3>
    {
        public ColorWithoutLightingGeometryViewer(string shaderPath, int priority, bool isTop = false) : base(shaderPath, priority) { }
    }

    public class WireGeometryViewer : GeometryViewer<Vector3>
    {
        public WireGeometryViewer(string shaderPath, int priority) : base(shaderPath, priority) { }

        public double DashLengthRatio { get; set; }

        public bool EnableDepthTest { get; set; } = true;
    }

    public class ThinWireWithoutDashGeometryViewer : GeometryViewer<Vector3>
    {
        public ThinWireWithoutDashGeometryViewer(string shaderPath, int priority) : base(shaderPath, priority) { }
    }
}
