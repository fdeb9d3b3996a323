/*
 * Defines a templated WPF editor for an IGraphCharacteristic. The characteristic is supplied
 * through a dependency property, so it can be bound. After the template is applied, the control
 * keeps the spline-set page editor that it finds inside the template.
 */
using System.Windows;
using System.Windows.Controls;
using LorsaRa.Math.WPF;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.UI.WPF;

namespace LorsaRa.Physics.WPF.GraphCharacteristics
{
    public class Editor : Control
    {
        #region Promenné
        /// <summary>
        /// The property is registered with empty metadata, so its default is null and it has no
        /// change callback. Setting it does not by itself touch the page editor.
        /// </summary>
        public static readonly DependencyProperty CharacteristicProperty = DependencyProperty.Register(nameof(Characteristic), typeof(IGraphCharacteristic), typeof(Editor), new PropertyMetadata());

        public IGraphCharacteristic Characteristic
        {
            get => (IGraphCharacteristic)GetValue(CharacteristicProperty);
            set => SetValue(CharacteristicProperty, value);
        }

        private GraphsSplineSetsWithAxesPageEditor _pageEditor;
        #endregion

        static Editor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Editor), new FrameworkPropertyMetadata(typeof(Editor)));
        }

        /// <summary>
        /// The page editor is looked up again on each template application, after the base call has
        /// built the visual tree.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _pageEditor = UI.WPF.Helper.FindChild<GraphsSplineSetsWithAxesPageEditor>(this);
        }

    }
}
