/*
 * Shows the document tabs without their tab strip: once the template is applied, the panel named
 * HeaderPanel is collapsed, and key presses are ignored. DocumentsHeaders is a TabControl restyled
 * through its own default style key.
 */
using LorsaRa.UI.WPF;
using LorsaRa.UI.WPF.Documents;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace AlvoNor.Core.WPF
{
    public class DocumentsTabs : UIDocumentsTabs
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no HeaderPanel TabPanel, the headers stay visible.
            var panel = LorsaRa.UI.WPF.Helper.FindChild(this, "HeaderPanel", false) as TabPanel;
            if (panel != null)
            {
                panel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Left empty so the base key handling never runs; TabControl keyboard switching such as
        /// Ctrl+Tab does not change documents.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
        }
    }

    public class DocumentsHeaders : TabControl
    {
        static DocumentsHeaders()
        {
            // Makes WPF look up the default style keyed by DocumentsHeaders instead of
            // TabControl's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DocumentsHeaders), new FrameworkPropertyMetadata(typeof(DocumentsHeaders)));
        }
    }
}
