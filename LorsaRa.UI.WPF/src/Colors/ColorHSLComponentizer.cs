/*
 * Builds a componentizer with four HSL channels, two of which express the same hue.
 * HasDependentComponents is set so that a change to either hue refreshes the other through the
 * color round trip.
 */
using LorsaRa.Common.Colors;

namespace LorsaRa.UI.WPF.Colors {
    public class ColorHSLComponentizer : ColorComponentizer {
        public ColorHSLComponentizer() {
            Header = "HSL";
            HasDependentComponents = true;

            // The order here, H, HDeg, S and L, must match the slot indices that
            // ColorHSLComponentsConverter reads and writes.
            ColorComponentCollection colorComponents = new ColorComponentCollection(4);
            colorComponents.Add(new ColorComponent(ColorHSL.HComponent, null));
            colorComponents.Add(new ColorComponent(ColorHSL.HDegComponent, null));
            colorComponents.Add(new ColorComponent(ColorHSL.SComponent, null));
            colorComponents.Add(new ColorComponent(ColorHSL.LComponent, null));

            ColorComponents = colorComponents;

            ColorComponentsConverter = new ColorHSLComponentsConverter();
        }
    }
}
