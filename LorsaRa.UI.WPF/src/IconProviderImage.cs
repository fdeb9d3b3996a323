/*
 * An Image whose Source is looked up in IconProvider.Instance from IconName, the inherited
 * IconSize and an optional DefaultIconName, and whose opacity drops while it is disabled. Changes
 * to either name or to IconSize re-run UpdateImageSource, and an IconSize change also resizes the
 * element to a square of that size. IconSize and IconDisabledOpacity are inheritable attached
 * properties, so setting either on a container affects every IconProviderImage beneath it.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF
{
    public class IconProviderImage : Image
	{
		/// <summary>
		/// Passed to GetIcon as the fallback name, used only when IconName is not found.
		/// </summary>
		public static readonly DependencyProperty DefaultIconNameProperty = DependencyProperty.Register("DefaultIconName",
			typeof(string),
			typeof(IconProviderImage),
			new PropertyMetadata(null, (d, e) =>
		{
			((IconProviderImage)d).UpdateImageSource();
		}));

		public static readonly DependencyProperty IconNameProperty = DependencyProperty.Register("IconName",
			typeof(string),
			typeof(IconProviderImage),
			new PropertyMetadata(null, (d, e) =>
		{
			((IconProviderImage)d).UpdateImageSource();
		}));

		/// <summary>
		/// Must lie between 0 and 1 and defaults to 0.3. It is read only when IsEnabled changes, so
		/// a new value takes effect at the next disable.
		/// </summary>
		public static readonly DependencyProperty IconDisabledOpacityProperty = DependencyProperty.RegisterAttached("IconDisabledOpacity",
			typeof(double),
			typeof(IconProviderImage),
			new FrameworkPropertyMetadata(0.3, FrameworkPropertyMetadataOptions.Inherits),
			(value) => (double)value >= 0.0 && (double)value <= 1.0);

		/// <summary>
		/// The owner is UIElement, so the property can be set on any element; the default is 16.
		/// The change callback acts only on IconProviderImage instances.
		/// </summary>
		public static readonly DependencyProperty IconSizeProperty = DependencyProperty.RegisterAttached("IconSize",
			typeof(int),
			typeof(UIElement),
			new FrameworkPropertyMetadata(16, FrameworkPropertyMetadataOptions.Inherits, OnIconSizeChanged));

		public IconProviderImage()
		{
			IsEnabledChanged += OnIsEnabledChanged;
			// At construction the element is not yet in a tree, so this reads the default of 16.
			// Inherited values that arrive later come through OnIconSizeChanged.
			int iconSize = GetIconSize(this);
			Helper.SetSize(this, new Size(iconSize, iconSize), true);
		}


		public static double GetIconDisabledOpacity(DependencyObject obj)
		{
			return (double)obj.GetValue(IconDisabledOpacityProperty);
		}

		public static void SetIconDisabledOpacity(DependencyObject obj, double value)
		{
			obj.SetValue(IconDisabledOpacityProperty, value);
		}


		public static int GetIconSize(DependencyObject obj)
		{
			return (int)obj.GetValue(IconSizeProperty);
		}

		public static void SetIconSize(DependencyObject obj, int value)
		{
			obj.SetValue(IconSizeProperty, value);
		}


		public string DefaultIconName
		{
			get { return (string)GetValue(DefaultIconNameProperty); }
			set { SetValue(DefaultIconNameProperty, value); }
		}

		public string IconName
		{
			get { return (string)GetValue(IconNameProperty); }
			set { SetValue(IconNameProperty, value); }
		}

		private static void OnIconSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			IconProviderImage _this = d as IconProviderImage;
			if (_this == null) return;

			int iconSize = (int)e.NewValue;
			Helper.SetSize(_this, new Size(iconSize, iconSize), true);

			_this.UpdateImageSource();
		}

		private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Example: disabling with the default gives an Opacity of 0.3. Enabling always
			// restores 1.0, overwriting any Opacity that was set directly.
			Opacity = (bool)e.NewValue ? 1.0 : GetIconDisabledOpacity(this);
		}

		private void UpdateImageSource()
		{
			// A null IconName makes GetIcon return null, which clears the image.
			Source = IconProvider.Instance.GetIcon(IconName, GetIconSize(this), DefaultIconName);
		}
	}
}
