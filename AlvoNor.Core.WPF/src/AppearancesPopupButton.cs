/*
 * Opens an appearance viewer at least 950 by 600 for the IAppearance held in Tag, in place of the
 * default read-only value control.
 */
using LorsaRa.Data;
using LorsaRa.UI.WPF;
using System.Windows;

namespace AlvoNor.Core.WPF
{
    public class AppearancesPopupButton : DetailPopupButton
    {
        protected override FrameworkElement CreatePopup()
        {
            var appereance = Tag as IAppearance;
            return new AppearanceViewer { Appearance = appereance, MinWidth = 950, MinHeight = 600 };
        }
    }
}
