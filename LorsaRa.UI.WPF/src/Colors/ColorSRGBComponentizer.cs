/*
 * Sets up the sRGB editor with red, green and blue components and attaches
 * ColorSRGBComponentsConverter. The components are in the index order that converter reads and
 * writes.
 */
using LorsaRa.Common.Colors;

namespace LorsaRa.UI.WPF.Colors
{
    public class ColorSRGBComponentizer : ColorComponentizer
    {
        public ColorSRGBComponentizer() : base()
        {
            Header = "sRGB";

            ColorComponentCollection myColorComponents = new ColorComponentCollection(3);
            myColorComponents.Add(new ColorComponent(ColorSRGB.RComponent));
            myColorComponents.Add(new ColorComponent(ColorSRGB.GComponent));
            myColorComponents.Add(new ColorComponent(ColorSRGB.BComponent));
            ColorComponents = myColorComponents;

            ColorComponentsConverter = new ColorSRGBComponentsConverter();
        }
    }
}
