/*
 * Defines a templated WPF control with no properties of its own; each time its template is
 * applied, it stores the GraphsSplineSetsWithAxesPageEditor that the helper locates among its
 * children.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LorsaRa.Physics.WPF.GraphCharacteristics;

namespace LorsaRa.Physics.WPF
{
    public class DiagramEffectivityTwoCorrectionEditor : Control
    {
        private Math.WPF.GraphsSplineSetsWithAxesPageEditor _pageEditor;

        /// <summary>
        /// The theme style for this type supplies the template that contains the page editor.
        /// </summary>
        static DiagramEffectivityTwoCorrectionEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DiagramEffectivityTwoCorrectionEditor), new FrameworkPropertyMetadata(typeof(DiagramEffectivityTwoCorrectionEditor)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The reference is refreshed on every template application, so it follows the current
            // template rather than an earlier one.
            this._pageEditor = UI.WPF.Helper.FindChild<Math.WPF.GraphsSplineSetsWithAxesPageEditor>(this);
        }
    }
}
