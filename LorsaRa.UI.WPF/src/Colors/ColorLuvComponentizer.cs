/*
 * Builds the component set for the CIE L*u*v* editor and attaches the converter that maps those
 * components to and from a color. The five components are lightness, u, v, chroma and hue in
 * degrees.
 */
using LorsaRa.Common.Colors;

namespace LorsaRa.UI.WPF.Colors
{
    public class ColorLuvComponentizer : ColorComponentizer
    {
        public ColorLuvComponentizer() : base()
        {
            Header = "L uv/Ch";
            HasDependentComponents = true;

            // Order matters: ColorLuvComponentsConverter reads its input values and fills its
            // output array by position in this same order.
            ColorComponentCollection myColorComponents = new ColorComponentCollection(5);
            myColorComponents.Add(new ColorComponent(ColorLuv.CIE_LComponent));
            myColorComponents.Add(new ColorComponent(ColorLuv.CIE_uComponent));
            myColorComponents.Add(new ColorComponent(ColorLuv.CIE_vComponent));
            myColorComponents.Add(new ColorComponent(ColorLuv.CIE_CuvComponent));
            myColorComponents.Add(new ColorComponent(ColorLuv.CIE_HuvDegComponent));
            ColorComponents = myColorComponents;

            ColorComponentsConverter = new ColorLuvComponentsConverter();
        }
    }
}
