using System;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Modelling.Scene.D3
{
    /// <summary>
    /// The scene manager of 3D scenes.
    /// </summary>
    public class SceneManager : SceneManager<Vector3>
    {
    }

    /// <summary>
    /// The host of 3D scenes.
    /// </summary>
    public class SceneViewerHost : SceneViewerHost<Vector3>
    {
        /// <summary>Creates a host of the scene of <paramref name="sceneManager"/> (null: a new one).</summary>
        public SceneViewerHost(SceneManager<Vector3> sceneManager)
            : base(sceneManager ?? new SceneManager())
        {
        }
    }

    /// <summary>
    /// What a 3D snapper picks.
    /// </summary>
    public class SnapperSettings : SnapperSettings<Vector3>
    {
    }

    /// <summary>
    /// The snapper of 3D hosts.
    /// </summary>
    public class Snapper : Snapper<Vector3>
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
    /// The trackball of 3D hosts.
    /// </summary>
    public class Trackball : Trackball<Vector3>
    {
    }

    /// <summary>
    /// Puts dimensions over 3D scenes.
    /// </summary>
    public class DimensionsHelper : DimensionsHelper<Vector3>
    {
        /// <summary>Creates the helper for <paramref name="renderWindow"/>.</summary>
        public DimensionsHelper(RenderWindow<Vector3> renderWindow, ISceneNode<Vector3>[] nodes)
            : base(renderWindow, nodes)
        {
        }
    }

    /// <summary>
    /// The selector of D3 hosts.
    /// </summary>
    public class Selector : Selector<Vector3>
    {
        /// <summary>Creates a selector drawing a selection box with <paramref name="boxFill"/> and <paramref name="boxWire"/>.</summary>
        public Selector(Materials.IMaterial<Vector2> boxFill, Materials.IMaterial<Vector2> boxWire)
            : base(boxFill, boxWire)
        {
        }
    }
}
