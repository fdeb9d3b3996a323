using System;
using System.Collections.Generic;
using System.ComponentModel;
using LorsaRa.Common.Colors;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Viewers;

namespace LorsaRa.Modelling.Scene
{
    /// <summary>
    /// The surface a renderer draws scene viewers on (a window control); the renderer provides it.
    /// </summary>
    public interface IRenderWindowHost : INotifyPropertyChanged, IDisposable
    {
        /// <summary>Raised once per frame to draw.</summary>
        event EventHandler Rendering;

        /// <summary>Raised before <see cref="Rendering"/>.</summary>
        event EventHandler BeforeRendering;

        /// <summary>Raised after <see cref="Rendering"/>.</summary>
        event EventHandler AfterRendering;

        /// <summary>Size of the surface, in points.</summary>
        Size2 Size { get; }

        /// <summary>Width over height.</summary>
        double AspectRatio { get; }

        /// <summary>Whether the surface has a size.</summary>
        bool HasSize { get; }

        /// <summary>Whether the surface can draw.</summary>
        bool IsReady { get; }

        /// <summary>Dots per inch of the surface.</summary>
        double DPI { get; set; }

        /// <summary>Background colour; null for none.</summary>
        IColor BackgroundColor { get; set; }

        /// <summary>Set to draw again on the next frame.</summary>
        bool NeedsRedraw { get; set; }

        /// <summary>Whether frames are drawn.</summary>
        bool RenderingEnabled { get; set; }

        /// <summary>Whether frames may be drawn off the UI thread.</summary>
        bool CanBeAsync { get; set; }

        /// <summary>Draws <paramref name="sceneViewer"/> on the surface.</summary>
        void AddSceneViewer(ISceneViewer sceneViewer);

        /// <summary>Stops drawing <paramref name="sceneViewer"/>.</summary>
        void RemoveSceneViewer(ISceneViewer sceneViewer);
    }

    /// <summary>
    /// A window of a scene viewer host: the surface, the viewer of the scene and the 2D viewer of
    /// the overlay (dimensions, labels) drawn over it.
    /// </summary>
    public class RenderWindow<V> : IDisposable
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a window; the viewers are added to the surface.
        /// </summary>
        public RenderWindow(IRenderWindowHost host, ISceneViewer<V> sceneViewer, ISceneViewer<Vector2> sceneViewer2D)
        {
            Host = host;
            SceneViewer = sceneViewer;
            SceneViewer2D = sceneViewer2D;
            if (host != null)
            {
                if (sceneViewer != null)
                {
                    host.AddSceneViewer(sceneViewer);
                }
                if (sceneViewer2D != null)
                {
                    host.AddSceneViewer(sceneViewer2D);
                }
            }
        }

        /// <summary>The surface.</summary>
        public IRenderWindowHost Host { get; }

        /// <summary>The viewer of the scene.</summary>
        public ISceneViewer<V> SceneViewer { get; }

        /// <summary>The viewer of the overlay, in viewport coordinates.</summary>
        public ISceneViewer<Vector2> SceneViewer2D { get; }

        /// <summary>Takes the viewers off the surface and disposes it.</summary>
        public void Dispose()
        {
            if (Host != null)
            {
                if (SceneViewer != null)
                {
                    Host.RemoveSceneViewer(SceneViewer);
                }
                if (SceneViewer2D != null)
                {
                    Host.RemoveSceneViewer(SceneViewer2D);
                }
                Host.Dispose();
            }
        }
    }

    /// <summary>
    /// Makes render windows for scene viewer hosts; the program registers how (the renderer),
    /// by default and per context name (e.g. "Report").
    /// </summary>
    public class RenderWindowFactory<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>The factory of the program.</summary>
        public static RenderWindowFactory<V> Instance { get; } = new RenderWindowFactory<V>();

        /// <summary>Makes windows for contexts with no implementation of their own.</summary>
        public Func<ISceneViewerHost<V>, RenderWindow<V>> DefaultImplementation { get; set; }

        /// <summary>Makes windows per context name.</summary>
        public IDictionary<string, Func<ISceneViewerHost<V>, RenderWindow<V>>> Implementations { get; } =
            new Dictionary<string, Func<ISceneViewerHost<V>, RenderWindow<V>>>();

        /// <summary>
        /// A window for <paramref name="host"/> made by the implementation of
        /// <paramref name="context"/>, or by the default one.
        /// </summary>
        public RenderWindow<V> CreateRenderWindow(ISceneViewerHost<V> host, string context = null)
        {
            if (context == null || !Implementations.TryGetValue(context, out var implementation))
            {
                implementation = DefaultImplementation;
            }
            if (implementation == null)
            {
                throw new InvalidOperationException("No render window implementation is registered.");
            }
            return implementation(host);
        }
    }
}
