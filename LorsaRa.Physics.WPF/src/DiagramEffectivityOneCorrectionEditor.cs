/*
 * Defines a templated WPF control with no properties of its own; once its template is applied, it
 * holds onto the spline-set page editor found inside that template.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.Physics.WPF
{
    public class DiagramEffectivityOneCorrectionEditor : Control
    {
        private Math.WPF.GraphsSplineSetsWithAxesPageEditor _pageEditor;

        /// <summary>
        /// The static constructor points the default style key at this type, so the control's look
        /// comes from a theme style keyed by this type.
        /// </summary>
        static DiagramEffectivityOneCorrectionEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DiagramEffectivityOneCorrectionEditor), new FrameworkPropertyMetadata(typeof(DiagramEffectivityOneCorrectionEditor)));
        }

        /// <summary>
        /// The search must come after base.OnApplyTemplate, because the template's visual tree
        /// exists only from then on.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this._pageEditor = UI.WPF.Helper.FindChild<Math.WPF.GraphsSplineSetsWithAxesPageEditor>(this);
        }
    }
}
