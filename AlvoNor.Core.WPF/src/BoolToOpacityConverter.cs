/*
 * Maps true to full opacity and false to 0.7, one way only, through the single shared Instance.
 */
using LorsaRa.Common.WPF;
using LorsaRa.Common.WPF.Converters;
using System;
using System.Windows.Controls;

namespace AlvoNor.Core.WPF {
    public class BoolToOpacityConverter : DelegateConverter {
        private BoolToOpacityConverter()
            : base(o => ((Boolean)o ? 1.0 : 0.7), null) { }
        public static readonly BoolToOpacityConverter Instance = new BoolToOpacityConverter();
    }
}
