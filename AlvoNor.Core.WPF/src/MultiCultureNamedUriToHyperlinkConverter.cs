/*
 * Turns a multi-culture named link into a hyperlink that shows the current entry's name and points
 * at its URI, for one-way bindings only; the shared Instance lets XAML use it without declaring a
 * resource.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Documents;

namespace AlvoNor.Core.WPF
{
    public class MultiCultureNamedUriToHyperlinkConverter : IValueConverter
    {
        public static readonly MultiCultureNamedUriToHyperlinkConverter Instance =
            new MultiCultureNamedUriToHyperlinkConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var link = value as IMultiCulture<INamedUri>;
            // A value of another type, or one whose Current is null, gives no hyperlink.
            if (link is null || link.Current is null)
                return null;

            var uri = link.Current.Uri.Value;
            return new FileProviderHyperlink(new Run(link.Current.Name))
            {
                NavigateUri = uri
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
