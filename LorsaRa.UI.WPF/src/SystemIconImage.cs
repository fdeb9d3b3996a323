/*
 * Shows a System.Drawing icon as an image, falling back to DefaultIcon when Icon is null, and
 * rebuilds Source whenever either property changes. It also dims itself while disabled, using the
 * inheritable IconDisabledOpacity, which can be set on any ancestor.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace LorsaRa.UI.WPF
{
    public class SystemIconImage : System.Windows.Controls.Image
    {
        public static readonly DependencyProperty DefaultIconProperty = DependencyProperty.Register("DefaultIcon", typeof(Icon), typeof(SystemIconImage),
            new PropertyMetadata(null, (d, e) =>
            {
                (d as SystemIconImage).UpdateImageSource();
            }));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(Icon), typeof(SystemIconImage),
            new PropertyMetadata(null, (d, e) =>
            {
                (d as SystemIconImage).UpdateImageSource();
            }));

        /// <summary>
        /// Defaults to 0.3; the validation callback admits only 0 to 1 inclusive, and WPF rejects
        /// any other value with an exception.
        /// </summary>
        public static readonly DependencyProperty IconDisabledOpacityProperty = DependencyProperty.RegisterAttached(
            "IconDisabledOpacity", typeof(double), typeof(SystemIconImage), new FrameworkPropertyMetadata(0.3, FrameworkPropertyMetadataOptions.Inherits), value => ((double)value) >= 0 && ((double)value) <= 1);

        public static double GetIconDisabledOpacity(DependencyObject obj)
        {
            return (double)obj.GetValue(IconDisabledOpacityProperty);
        }

        public static void SetIconDisabledOpacity(DependencyObject obj, double value)
        {
            obj.SetValue(IconDisabledOpacityProperty, value);
        }

        public SystemIconImage()
        {
            IsEnabledChanged += OnIsEnabledChanged;
        }

        public Icon DefaultIcon
        {
            get { return (Icon)GetValue(DefaultIconProperty); }
            set { SetValue(DefaultIconProperty, value); }
        }

        public Icon Icon
        {
            get { return (Icon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The opacity is read only when IsEnabled changes, so a later change to
            // IconDisabledOpacity shows only after the next enabled change.
            Opacity = ((bool)e.NewValue) == true ? 1 : GetIconDisabledOpacity(this);
        }

        private void UpdateImageSource()
        {
            var icon = Icon ?? DefaultIcon;
            if (icon == null)
            {
                Source = null;
                return;
            }

            // Int32Rect.Empty takes the whole icon, and the bitmap is sized to the icon's own
            // Width and Height, e.g. 32 by 32 for a 32-pixel icon.
            Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty,
            BitmapSizeOptions.FromWidthAndHeight(icon.Width, icon.Height));
        }
    }
}
