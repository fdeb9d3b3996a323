/*
 * Gives scene nodes their highlight and selection looks by returning changed clones of a node's
 * material instead of editing it. Highlighting shows surfaces as wire and dashes curves. Selecting
 * keeps a surface's mode and recolors curves and surface wires with one shared green brush.
 */
using LorsaRa.Common.Colors;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Views;

namespace AlvoNor.Core;

public class SceneViewMode<V> : LorsaRa.Modelling.Scene.SceneViewMode<V> where V : struct, IVector<V, double>
{
    public override IMaterial<V> HighlightingMaterial(ISceneNodeView<V> sceneNodeView, IMaterial<V> material)
    {
        if(material is SurfaceMaterial<V> surface)
        {
            // The surface switches to wire mode; its wire style, if present, is dashed, and null
            // is passed when it has none.
            return surface.CloneWithChange(SurfaceModes.Wire,
                surface.Wire?.CloneWithChange(CurveDashStyles.Dash, -1.0), null);
        }

        if(material is CurveMaterial<V> curve)
        {
            return curve.CloneWithChange(CurveDashStyles.Dash, -1.0);
        }

        return base.SelectingMaterial(sceneNodeView, material);
    }

    /// <summary>
    /// One brush instance, sRGB (0, 200, 0), is reused by every selected clone.
    /// </summary>
    ColorBrush _greeBrush = new(new ColorSRGB(0, 200, 0));
    
    public override IMaterial<V> SelectingMaterial(ISceneNodeView<V> sceneNodeView, IMaterial<V> material)
    {
        if(material is SurfaceMaterial<V> surface)
        {
            if(surface.Wire == null)
            {
                return surface.CloneWithChange(surface.Mode, null, null);
            }
            
            return surface.CloneWithChange(surface.Mode, surface.Wire.CloneWithChange(_greeBrush), null);
        }

        if(material is CurveMaterial<V> curve)
        {
            return curve.CloneWithChange(_greeBrush);
        }

        return base.SelectingMaterial(sceneNodeView, material);
    }
}
