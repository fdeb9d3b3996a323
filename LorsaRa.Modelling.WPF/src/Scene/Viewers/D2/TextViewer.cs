/*
 * Turns a text scene node into a WPF glyph outline geometry filled with the node's material color.
 * CreateGeometry resolves the font family named by the material, reusing the last family that
 * resolved, and falls back to a family named at construction when the lookup fails. It then passes
 * the text, size, weight, style and horizontal alignment to a virtual overload that subclasses may
 * replace. FillMaterialData sets a frozen solid color brush as the fill.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Views;
using LorsaRa.Modelling.WPF.Scene.Views.D2;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorsaRa.Modelling.WPF.Scene.Viewers.D2
{
    /// <summary>
    /// class for  viewing 2d  scene text nodes
    /// </summary>
    public class TextViewer : GeometryViewer
    {
        /// <summary>
        /// This is the most recent family resolved from a material name, reused when the next node
        /// asks for the same name compared case-insensitively.
        /// </summary>
        private System.Windows.Media.FontFamily _lastUsedFontFamily;
        /// <summary>
        /// The fallback is resolved only after a failed lookup and then kept, and while it resolves
        /// to null it is looked up again on each failure.
        /// </summary>
        private FontFamily _fallbackFontFamily;
        private readonly string _fallbackFontFamilyName;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="fallbackFontFamily"></param>
        public TextViewer(string fallbackFontFamily)
        {
            _fallbackFontFamilyName = fallbackFontFamily;
        }
        /// <summary>
        /// default constructor
        /// </summary>
        public TextViewer()
            : this("Calibri")
        { }

        /// <summary>
        /// checks compatibility of scene node view
        /// </summary>
        /// <param name="sceneNodeView"></param>
        /// <returns></returns>
        public override bool IsCompatible(ISceneNodeView<Vector2> sceneNodeView)
        {
            // Any view whose node is a TextNode of Vector2 is accepted, without calling the base
            // check.
            return sceneNodeView.SceneNode is TextNode<Vector2>;
        }

        /// <summary>
        /// creates geometry 
        /// </summary>
        /// <param name="nodeView"></param>
        /// <returns></returns>
        protected override System.Windows.Media.Geometry CreateGeometry(ISceneNodeView<Vector2> nodeView)
        {
            var text = nodeView.SceneNode as TextNode<Vector2>;
            // Null or empty text produces no geometry.
            if (string.IsNullOrEmpty(text.Value))
                return null;
            var fontName = text.Material.Family;
            FontFamily family;
            // A node naming the same family as the previous one, even in different letter case,
            // reuses the cached object and skips Helper.GetFontFamily.
            if (_lastUsedFontFamily != null && string.Equals(_lastUsedFontFamily.Source, fontName, System.StringComparison.InvariantCultureIgnoreCase))
            {
                family = _lastUsedFontFamily;
            }
            else
            {
                family = Helper.GetFontFamily(fontName);
            }
            // A failed lookup leaves _lastUsedFontFamily unchanged, and if even the fallback
            // cannot be resolved the node gets no geometry.
            if (family == null)
            {
                if (_fallbackFontFamily == null)
                    _fallbackFontFamily = Helper.GetFontFamily(_fallbackFontFamilyName);
                family = _fallbackFontFamily;
                if (family == null)
                {
                    return null;
                }
            }
            else
            {
                // Only families found by the material's own name are remembered.
                _lastUsedFontFamily = family;
            }

            return CreateGeometry(text,text.Value, family, text.Material.Size, Helper.Convert(text.Material.Weight), Helper.Convert(text.Material.Style), Helper.Convert(text.Material.Box.HorizontalAlignment));
        }

        /// <summary>
        /// creates geometry
        /// </summary>
        /// <param name="textNode"></param>
        /// <param name="value"></param>
        /// <param name="family"></param>
        /// <param name="emSize"></param>
        /// <param name="fontWeight"></param>
        /// <param name="fontStyle"></param>
        /// <param name="textAlignment"></param>
        /// <returns></returns>
        protected virtual System.Windows.Media.Geometry CreateGeometry(TextNode<Vector2> textNode, string value, FontFamily family, double emSize, FontWeight fontWeight, FontStyle fontStyle, TextAlignment textAlignment)
        {
            double w;
            // The width returned through w is discarded, and only the geometry is used.
            return Modelling.WPF.Helper.CreateText(family, value, emSize, fontWeight, fontStyle, textAlignment, out w);
        }

        /// <summary>
        /// sets  up  material data,  to geometry, it  is may by text format, color etc.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="nodeView"></param>
        protected override void FillMaterialData(Path path, ISceneNodeView<Vector2> nodeView)
        {
            var text = nodeView.SceneNode as TextNode<Vector2>;
            // The fill is a new brush each time, built from the material color, and any fill
            // already on the path is replaced.
            path.Fill = new SolidColorBrush(Helper.Convert(text.Material.Color));
            // Freezing the brush makes it unmodifiable.
            path.Fill.Freeze();
        }
    }
}
