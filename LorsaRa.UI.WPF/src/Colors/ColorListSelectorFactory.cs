using LorsaRa.Common.Colors;

namespace LorsaRa.UI.WPF.Colors {
    /// <summary>
    /// Sets up the generic selector factory for ColorList, with the label "Colors" and the
    /// ColorList Color property.
    /// </summary>
    public class ColorListSelectorFactory : ColorPickerSelectorFactory<ColorList> {
        public ColorListSelectorFactory()
            : base("Colors", ColorList.ColorProperty) {
        }
    }
}
