using System.Windows;
using System.Windows.Controls;
using AlvoNor.Core.Report;

namespace AlvoNor.Core.WPF.Report
{
    /// <summary>
    /// Picks the page template of a report content item: the resource whose key is the item's
    /// <see cref="DataItem.DataTemplateId"/>, looked up from the container (e.g. the section of the
    /// report template that lists the content). Without such a resource the item gets no page.
    /// </summary>
    public class DataItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is DataItem dataItem) || !(container is FrameworkContentElement element))
                return null;

            return element.TryFindResource(dataItem.DataTemplateId) as DataTemplate;
        }
    }
}
