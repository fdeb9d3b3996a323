/*
 * Hosts flow-document content built from a DataTemplate. Whenever ContentTemplate changes, the
 * section drops its blocks and loads the new template against the DataContext it has at that
 * moment. The result is added only when it is a Block.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Effects;

using LorsaRa.Common;
using LorsaRa.UI.WPF;

namespace AlvoNor.Core.WPF.Report
{
    public class ItemSection : Section
    {
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register(nameof(ContentTemplate),
                                                                                                        typeof(DataTemplate),
                                                                                                        typeof(ItemSection),
                                                                                                        new PropertyMetadata(OnContentTemplateChanged));
        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        private static void OnContentTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var itemSection = d as ItemSection;
            // Clearing first makes a new template replace the old content rather than add to it.
            // Setting the template to null therefore leaves the section empty.
            itemSection.Blocks.Clear();
            if (e.NewValue is DataTemplate dataTemplate)
            {
                // If the loaded content is not a Block, nothing is added and the section stays
                // empty after the Clear above.
                if (LorsaRa.UI.WPF.Helper.LoadTemplatedContentWithBindings(dataTemplate, itemSection.DataContext, true) is Block block)
                {
                    itemSection.Blocks.Add(block);
                }
            }
        }
    }
}
