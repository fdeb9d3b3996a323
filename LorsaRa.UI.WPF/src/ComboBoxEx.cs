/*
 * Combo box that, once loaded, makes the last item whose ISelected flag is true the current item
 * of its view.
 */
using System.Windows;
using System.Windows.Controls;
using LorsaRa.Common;

namespace LorsaRa.UI.WPF
{
    public class ComboBoxEx : System.Windows.Controls.ComboBox
    {
        public ComboBoxEx()
        {
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Scans from the end and stops at the first match, so the highest flagged index wins.
            // With no match, the current item is unchanged.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                if (Items[i] is ISelected { IsSelected: true })
                {
                    Items.MoveCurrentToPosition(i);
                    break;
                }
            }
        }
    }
}
