/*
 * Builds a componentizer showing CIE L*a*b* together with its polar form, chroma and hue angle.
 * HasDependentComponents is set so that editing one form updates the other through the color round
 * trip.
 */
using LorsaRa.Common.Colors;

namespace LorsaRa.UI.WPF.Colors {
    public class ColorLabComponentizer : ColorComponentizer {

        public ColorLabComponentizer() {
            Header = "L ab/Ch";
            HasDependentComponents = true;

            // The order here, L, a, b, Cab and HabDeg, must match the indices used by
            // ColorLabComponentsConverter.
            ColorComponentCollection colorComponents = new ColorComponentCollection(5);
            
            colorComponents.Add(new ColorComponent(ColorLab.CIE_LComponent, null));
            colorComponents.Add(new ColorComponent(ColorLab.CIE_aComponent, null));
            colorComponents.Add(new ColorComponent(ColorLab.CIE_bComponent, null));
            colorComponents.Add(new ColorComponent(ColorLab.CIE_CabComponent, null));
            colorComponents.Add(new ColorComponent(ColorLab.CIE_HabDegComponent, null));

            ColorComponents = colorComponents;

            ColorComponentsConverter = new ColorLabComponentsConverter();
        }
    }
}
