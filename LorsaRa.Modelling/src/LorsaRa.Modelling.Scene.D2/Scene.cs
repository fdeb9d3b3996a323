using System;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Modelling.Scene.D2
{
    /// <summary>
    /// The scene manager of 2D scenes.
    /// </summary>
    public class SceneManager : SceneManager<Vector2>
    {
    }

    /// <summary>
    /// The host of 2D scenes.
    /// </summary>
    public class SceneViewerHost : SceneViewerHost<Vector2>
    {
        /// <summary>Creates a host of the scene of <paramref name="sceneManager"/> (null: a new one).</summary>
        public SceneViewerHost(SceneManager<Vector2> sceneManager)
            : base(sceneManager ?? new SceneManager())
        {
        }
    }

    /// <summary>
    /// What a 2D snapper picks.
    /// </summary>
    public class SnapperSettings : SnapperSettings<Vector2>
    {
    }

    /// <summary>
    /// The snapper of 2D hosts.
    /// </summary>
    public class Snapper : Snapper<Vector2>
    {
        /// <summary>Creates a snapper with <paramref name="settings"/>.</summary>
        public Snapper(SnapperSettings settings)
            : base(settings)
        {
        }

        /// <summary>What is picked.</summary>
        public new SnapperSettings Settings => (SnapperSettings)base.Settings;
    }

    /// <summary>
    /// Puts dimensions over 2D scenes.
    /// </summary>
    public class DimensionsHelper : DimensionsHelper<Vector2>
    {
        /// <summary>Creates the helper for <paramref name="renderWindow"/>.</summary>
        public DimensionsHelper(RenderWindow<Vector2> renderWindow, ISceneNode<Vector2>[] nodes)
            : base(renderWindow, nodes)
        {
        }
    }

    /// <summary>
    /// The selector of D2 hosts.
    /// </summary>
    public class Selector : Selector<Vector2>
    {
        /// <summary>Creates a selector drawing a selection box with <paramref name="boxFill"/> and <paramref name="boxWire"/>.</summary>
        public Selector(Materials.IMaterial<Vector2> boxFill, Materials.IMaterial<Vector2> boxWire)
            : base(boxFill, boxWire)
        {
        }
    }
}
