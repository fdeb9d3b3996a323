using LorsaRa.Common.Colors;

namespace LorsaRa.UI.WPF.Colors {
    /// <summary>
    /// Sets up the generic selector factory for RALColorList, with the label "RAL" and the
    /// RALColorList Color property.
    /// </summary>
    public class RALColorListSelectorFactory : ColorPickerSelectorFactory<RALColorList> {

        public RALColorListSelectorFactory()
            : base("RAL", RALColorList.ColorProperty) {
        }
    }
}
