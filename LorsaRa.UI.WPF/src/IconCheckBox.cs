/*
 * A CheckBox that carries an icon name for the checked state, another for the unchecked state, and
 * a brush for the mouse-over state, all as dependency properties. The class adds no behaviour of
 * its own, so how these values are shown depends on the style keyed to IconCheckBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorsaRa.UI.WPF
{
    public class IconCheckBox : CheckBox
    {
        public static readonly DependencyProperty CheckedIconNameProperty;
        public static readonly DependencyProperty UnCheckedIconNameProperty;
        public static readonly DependencyProperty MouseOverBrushProperty;

        static IconCheckBox()
        {
            // Neither icon name has a default, so both start as null unless set directly or by a
            // style.
            CheckedIconNameProperty = DependencyProperty.Register(nameof(CheckedIconName),
                 typeof(string), typeof(IconCheckBox));

            UnCheckedIconNameProperty = DependencyProperty.Register(nameof(UnCheckedIconName),
                 typeof(string), typeof(IconCheckBox));

            // The default brush is a single instance created once here and shared by every
            // IconCheckBox that does not set its own.
            MouseOverBrushProperty = DependencyProperty.Register(nameof(MouseOverBrush),
                typeof(Brush), 
                typeof(IconCheckBox),
                new PropertyMetadata(
                    new SolidColorBrush(Color.FromRgb(0xBE, 0xE6, 0xFD))));

            // Points default-style lookup at IconCheckBox, so the theme style for this type is
            // used instead of the plain CheckBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconCheckBox), 
                new FrameworkPropertyMetadata(typeof(IconCheckBox)));
        }

        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        public string CheckedIconName
        {
            get { return (string)GetValue(CheckedIconNameProperty); }
            set { SetValue(CheckedIconNameProperty, value); }
        }

        public string UnCheckedIconName
        {
            get { return (string)GetValue(UnCheckedIconNameProperty); }
            set { SetValue(UnCheckedIconNameProperty, value); }
        }

    }
}
