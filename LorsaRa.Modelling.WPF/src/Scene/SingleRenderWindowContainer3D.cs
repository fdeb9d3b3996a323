/*
 * Specializes the single render window container for 3D vectors. Its static constructor sets the
 * default style key to this type, so WPF looks up a theme style for it.
 */
using System.Windows;

using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;

namespace LorsaRa.Modelling.WPF.Scene
{
    public class SingleRenderWindowContainer3D : SingleRenderWindowContainer<Vector3>
    {
        static SingleRenderWindowContainer3D()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SingleRenderWindowContainer3D), new FrameworkPropertyMetadata(typeof(SingleRenderWindowContainer3D)));
        }

        public SingleRenderWindowContainer3D()
        {
        }
    }
}
