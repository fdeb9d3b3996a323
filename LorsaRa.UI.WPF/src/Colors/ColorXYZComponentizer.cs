/*
 * Sets up the CIE XYZ editor and attaches the converter that indexes its components in this order.
 * Luminance Y comes first, then X, Z and the chromaticity coordinates x and y.
 */
using LorsaRa.Common.Colors;

namespace LorsaRa.UI.WPF.Colors
{
    public class ColorXYZComponentizer : ColorComponentizer
    {
        public ColorXYZComponentizer() : base()
        {
            Header = "XYZ / xyY";
            // Y belongs to both the XYZ and the xyY forms, so it sits first and the converter
            // reads it on every call.
            HasDependentComponents = true;

            ColorComponentCollection myColorComponents = new ColorComponentCollection(5);
            myColorComponents.Add(new ColorComponent(ColorXYZ.YComponent));
            myColorComponents.Add(new ColorComponent(ColorXYZ.XComponent));
            myColorComponents.Add(new ColorComponent(ColorXYZ.ZComponent));
            myColorComponents.Add(new ColorComponent(ColorXYZ.ChromaticityXComponent));
            myColorComponents.Add(new ColorComponent(ColorXYZ.ChromaticityYComponent));
            ColorComponents = myColorComponents;

            ColorComponentsConverter = new ColorXYZComponentsConverter();
        }
    }
}
