/*
 * A block element that hosts an empty Border inside a flow document.
 */
using System.Windows.Controls;
using System.Windows.Documents;

namespace LorsaRa.UI.WPF.Reports;

public class NavigationPlaceholder : BlockUIContainer
{
    public NavigationPlaceholder()
        :base(new Border())
    {}
}
