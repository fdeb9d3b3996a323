/*
 * Drops the base TreeViewItem keyboard handling through an empty OnKeyDown.
 */
using System.Windows.Input;

namespace LorsaRa.UI.WPF.PropertyDefinitions;

public class TreeViewItem : System.Windows.Controls.TreeViewItem
{
    protected override void OnKeyDown(KeyEventArgs e)
    {
    }
}
