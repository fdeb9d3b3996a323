/*
 * Describes one ColorPicker selector: its header, and the dependency property on the selector that
 * carries the color. Each Create call builds a new T through its parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF.Colors
{
    public class ColorPickerSelectorFactory<T> : IColorPickerSelectorFactory where T : Control, new()
    {
        private object _header;
        private DependencyProperty _colorProperty;

        public ColorPickerSelectorFactory(object header, DependencyProperty colorProperty)
        {
            Header = header;
            _colorProperty = colorProperty;
        }

        [Localizability(LocalizationCategory.Label)]
        public object Header
        {
            get => _header;
            set => _header = value;
        }

        public DependencyProperty ColorProperty => _colorProperty;

        public virtual Control Create()
        {
            return new T();
        }
    }
}
