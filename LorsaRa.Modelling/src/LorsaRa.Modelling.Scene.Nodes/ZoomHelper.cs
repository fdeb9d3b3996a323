namespace LorsaRa.Modelling.Scene.Nodes
{
    /// <summary>
    /// How wide a camera must see to show a width and a height in a view of a given ratio.
    /// </summary>
    internal static class ZoomHelper
    {
        /// <summary>
        /// The width to see so that <paramref name="width"/> (when <paramref name="fitWidth"/>) and
        /// <paramref name="height"/> (when <paramref name="fitHeight"/>) fit a view
        /// <paramref name="aspectRatio"/> times as wide as high; the width when the ratio is unknown.
        /// </summary>
        public static double SeenWidth(double width, double height, bool fitWidth, bool fitHeight, double aspectRatio)
        {
            if (aspectRatio <= 0 || double.IsNaN(aspectRatio) || double.IsInfinity(aspectRatio))
            {
                return width;
            }
            var forWidth = fitWidth ? width : 0;
            var forHeight = fitHeight ? height * aspectRatio : 0;
            var seen = System.Math.Max(forWidth, forHeight);
            return seen > 0 ? seen : System.Math.Max(width, height * aspectRatio);
        }
    }
}
