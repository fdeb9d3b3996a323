/*
 * A WPF control that offers a fixed list of RAL Classic colours and exposes the chosen one as a
 * two-way Color property. Color is shared with ColorPad through AddOwner and defaults to white.
 * Each instance builds its Colors list from the static code table in its constructor, naming each
 * entry "RAL " plus its code. The static constructor points the default style key at this type, so
 * the look comes from a style keyed to it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorsaRa.UI.WPF.Colors
{
    /// <summary>
    /// Offers colours of the RAL Classic table by their codes; the chosen colour is
    /// <see cref="Color"/>.
    /// </summary>
    public class RALColorList : Control
    {
        /// <summary>
        /// Shares ColorPad's property with new metadata for this type: white by default, rendering
        /// again on change and binding two-way by default.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = ColorPad.ColorProperty.AddOwner(typeof(RALColorList),
            new FrameworkPropertyMetadata(System.Windows.Media.Colors.White, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// No default list; the constructor sets one per instance.
        /// </summary>
        public static readonly DependencyProperty ColorsProperty = DependencyProperty.Register("Colors", typeof(IList<RALColor>), typeof(RALColorList),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// RAL Classic codes with their usual sRGB values (the RAL table gives no exact screen
        /// colours, so these are approximations).
        /// </summary>
        private static readonly (string Code, uint Rgb)[] Table =
        {
            ("1000", 0xBEBD7F), ("1001", 0xC2B078), ("1002", 0xC6A664), ("1003", 0xE5BE01), ("1004", 0xCDA434),
            ("1013", 0xEAE6CA), ("1014", 0xE1CC4F), ("1015", 0xE6D690), ("1018", 0xFAD201), ("1021", 0xF3DA0B),
            ("1023", 0xFAD201), ("2000", 0xED760E), ("2004", 0xF44611), ("2008", 0xF75E25), ("3000", 0xAF2B1E),
            ("3002", 0xA2231D), ("3003", 0x9B111E), ("3005", 0x5E2129), ("3020", 0xCC0605), ("4005", 0x6C4675),
            ("5002", 0x20214F), ("5005", 0x1E2460), ("5010", 0x0E294B), ("5012", 0x3B83BD), ("5015", 0x2271B3),
            ("6005", 0x2F4538), ("6011", 0x587246), ("6018", 0x57A639), ("6029", 0x20603D), ("7001", 0x8A9597),
            ("7004", 0x969992), ("7011", 0x434B4D), ("7015", 0x434750), ("7016", 0x293133), ("7024", 0x474A51),
            ("7035", 0xD7D7D7), ("7037", 0x7D7F7D), ("7040", 0x9DA1AA), ("7046", 0x82898F), ("8004", 0x8E402A),
            ("8014", 0x382C1E), ("8017", 0x45322E), ("9001", 0xFDF4E3), ("9002", 0xE7EBDA), ("9005", 0x0A0A0A),
            ("9006", 0xA5A5A5), ("9007", 0x8F8F8F), ("9010", 0xFFFFFF), ("9016", 0xF6F6F6), ("9018", 0xD7D7D7),
        };

        /// <summary>
        /// Makes WPF look up the default style keyed to this type.
        /// </summary>
        static RALColorList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RALColorList), new FrameworkPropertyMetadata(typeof(RALColorList)));
        }

        public RALColorList()
        {
            // Each control gets its own list, so changing one control's colours leaves other
            // instances alone.
            var colors = new List<RALColor>(Table.Length);
            foreach (var (code, rgb) in Table)
            {
                // Each code is packed as 0xRRGGBB: shifting by 16 and by 8 brings the red and
                // green bytes down, and the byte cast keeps only the lowest eight bits.
                colors.Add(new RALColor("RAL " + code, Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb)));
            }
            Colors = colors;
        }

        /// <summary>
        /// Not checked against Colors, so any colour can be set.
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>The colours offered.</summary>
        public IList<RALColor> Colors
        {
            get { return (IList<RALColor>)GetValue(ColorsProperty); }
            set { SetValue(ColorsProperty, value); }
        }
    }
}
