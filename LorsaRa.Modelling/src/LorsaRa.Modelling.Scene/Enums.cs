namespace LorsaRa.Modelling.Scene
{
    /// <summary>
    /// What a scene viewer host shows and how it fits the scene into its window.
    /// </summary>
    public enum ContentViewMode
    {
        /// <summary>The scene, the window sized to it.</summary>
        SceneContent,
        /// <summary>The scene, zoomed to fill the window.</summary>
        FitWindow,
        /// <summary>The scene, zoomed and turned freely by the user.</summary>
        Floating,
        /// <summary>The scene, zoomed to fit the window.</summary>
        Zoom,
        /// <summary>The scene, zoomed to fit the window with a border.</summary>
        ZoomBorders,
        /// <summary>A help text instead of the scene.</summary>
        HelpContent,
        /// <summary>An image instead of the scene.</summary>
        ImageContent,
    }

    /// <summary>
    /// How a trackball turns the camera.
    /// </summary>
    public enum TrackballModes
    {
        /// <summary>About any axis.</summary>
        Free,
        /// <summary>About the vertical axis only.</summary>
        Vertical,
        /// <summary>About the horizontal axis only.</summary>
        Horizontal,
        /// <summary>Moves instead of turning.</summary>
        Pan,
        /// <summary>Zooms instead of turning.</summary>
        Zoom,
    }

    /// <summary>
    /// Scene-wide constants.
    /// </summary>
    public static class Helper
    {
        /// <summary>The id of the layer of nodes that are in no layer.</summary>
        public static readonly System.Guid ZeroLayerGuid = System.Guid.Empty;
    }
}
