using System.Windows;

using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;

namespace LorsaRa.Modelling.WPF.Scene;

/// <summary>
/// Represents a single 2D render window in a container.
/// </summary>
public class SingleRenderWindowContainer2D : SingleRenderWindowContainer<Vector2>
{
    /// <summary>
    /// Points the default style at this type, so the theme template for the 2D container, which
    /// must define "_border", is applied.
    /// </summary>
    static SingleRenderWindowContainer2D()
    {
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(SingleRenderWindowContainer2D),
            new FrameworkPropertyMetadata(typeof(SingleRenderWindowContainer2D)));
    }

    public SingleRenderWindowContainer2D()
    {
    }
}
