/*
 * Contract for building a color selector control, exposing a settable header and the dependency
 * property that holds its color.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF.Colors
{
	public interface IColorPickerSelectorFactory
	{
		object Header { get; set; }
		DependencyProperty ColorProperty { get; }
		Control Create();
	}
}
