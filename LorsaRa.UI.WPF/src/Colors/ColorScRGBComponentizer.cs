/*
 * Sets up the scRGB editor with red, green and blue float components and attaches
 * ColorScRGBComponentsConverter. The components are ordered as that converter indexes them.
 */
using LorsaRa.Common.Colors;

namespace LorsaRa.UI.WPF.Colors
{
    public class ColorScRGBComponentizer : ColorComponentizer
    {
        public ColorScRGBComponentizer() : base()
        {
            Header = "scRGB";

            ColorComponentCollection myColorComponents = new ColorComponentCollection(3);
            myColorComponents.Add(new ColorComponent(ColorScRGB.RComponent));
            myColorComponents.Add(new ColorComponent(ColorScRGB.GComponent));
            myColorComponents.Add(new ColorComponent(ColorScRGB.BComponent));
            ColorComponents = myColorComponents;

            ColorComponentsConverter = new ColorScRGBComponentsConverter();
        }
    }
}
