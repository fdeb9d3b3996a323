/*
 * Control that offers the opaque named WPF colors without near-duplicates, in a stepped hue order.
 * The list is built once by reflection and cached statically. Each instance then gets its own
 * observable collection filled from that cache.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Collections.ObjectModel;

using LorsaRa.Common.Collections;
using LorsaRa.Common.Colors;

using Microsoft.Win32;

namespace LorsaRa.UI.WPF.Colors{
    public class ColorList : Control {
        #region Color
        public static DependencyProperty ColorProperty = ColorPad.ColorProperty.AddOwner(typeof(ColorList), new FrameworkPropertyMetadata(System.Windows.Media.Colors.White, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public Color Color {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        #endregion
        #region Colors
        public static DependencyProperty ColorsProperty = DependencyProperty.Register("Colors", typeof(IList<Color>), typeof(ColorList), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public IList<Color> Colors {
            get { return (IList<Color>)GetValue(ColorsProperty); }
            set { SetValue(ColorsProperty, value); }
        }
        #endregion
        private static List<Color> _allColors;
        /// <summary>
        /// Sorts colors into hue bands. Within each band the direction alternates, so neighbouring
        /// bands join smoothly instead of jumping.
        /// </summary>
        private class ColorComparer : IComparer<Color> {
            public int Compare(Color a, Color b) {
                var s1 = Step(a);
                var s2 = Step(b);
                return ((IComparable)s1).CompareTo(s2);
            }
            private Tuple<int, int, int> Step(Color color, int repetitions = 8) {
                // Perceived luminance from the weighted byte channels, passed through a square
                // root, runs from 0 to about 15. For pure red it is the square root of 0.241 *
                // 255, about 7.8, which gives 7.
                int lum = (int)Math.Sqrt(.241 * color.R + .691 * color.G + .068 * color.B);
                var clr = System.Drawing.Color.FromArgb(color.R, color.G, color.B);

                // The hue is turned by 90 degrees and then inverted to a value from 0 to 1. For
                // red, hue 0 becomes 90, so 1 - 0.25 = 0.75.
                float hue = 1f-(Rotate(clr.GetHue(),90) / 360f);
                float brightness = clr.GetBrightness();

                int h = (int)(hue * repetitions);
                int v = (int)(brightness * repetitions);

                // In even hue bands the brightness order is reversed, and in odd bands the
                // luminance order is. For red, h = 6, and a brightness of 0.5 gives v = 8 - 4 = 4,
                // so the key is (6, 7, 4).
                if (h % 2 == 0)
                    v = repetitions-v;
                else
                    lum = repetitions-lum;

                // Tuples compare field by field, so the band decides first, then luminance, then
                // brightness.
                return Tuple.Create(h, lum, v);
            }
            private float Rotate(float angle, float degrees){
                // Wraps into the range 0 to 360. For example, 300 + 90 gives 30.
                angle = (angle + degrees) % 360;
                if (angle < 0)
                    angle += 360;
                return angle;
            }
        }
        static ColorList() {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorList), new FrameworkPropertyMetadata(typeof(ColorList)));
        }

        public ColorList() : base() {
            // The static cache is filled on first use only.
            if (_allColors == null) {
                _allColors = new List<Color>();
                FillColors(_allColors);
            }
            // Each instance gets its own collection, so changes to one list do not affect other
            // instances or the cache.
            var colorsCopy = new ObservableCollection<Color>();
            LorsaRa.Common.Collections.Helper.Add(colorsCopy, _allColors);
            Colors = colorsCopy;
        }
        private static void FillColors(List<Color> colors) {
            // Reads every public static property of System.Windows.Media.Colors, which are the
            // named colors.
            PropertyInfo[] properties = typeof(System.Windows.Media.Colors).GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty);
            colors.EnsureCapacity(properties.Length);

            foreach (var colorProp in properties) {
                var value = colorProp.GetValue(null, null);
                if (value is Color) {
                    var color = (Color)value;
                    // Any color that is not fully opaque is left out.
                    if (color.ScA < 1) // Transparent
                        continue;
                    bool alreadyAdded = false;
                    // Colors that equal one already kept under Color.AreClose are skipped, so
                    // names that share one value appear once.
                    foreach(var added in colors)
                        if (Color.AreClose(color,added)){
                            alreadyAdded = true;
                            break;
                        }
                    if (!alreadyAdded)
                        colors.Add(color);
                }
            }
            if (colors.Count > 1)
                colors.Sort(new ColorComparer());
        }
    }
}
