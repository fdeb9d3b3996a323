/*
 * When the base hyperlink reports through ProcessException that starting the link failed, the
 * address without "mailto:" is copied to the clipboard and an informational message from the
 * "NoEmailClient" resource is shown.
 */
using System;

using System.Diagnostics;

using System.Windows;



namespace LorsaRa.UI.WPF {

    public class EmailHyperlink : HyperlinkEx {

        protected override void ProcessException(Exception e, ProcessStartInfo processInfo) {

            Clipboard.SetText(processInfo.FileName.Replace("mailto:", string.Empty));

            MessageBox.Show(Common.Collections.ResourceValue<string>.GetValue("NoEmailClient"), Common.ApplicationInfo.Instance.Name, MessageBoxButton.OK, MessageBoxImage.Information);

        }

    }

}
