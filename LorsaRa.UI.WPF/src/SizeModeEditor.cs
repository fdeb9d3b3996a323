/*
 * Adds no members of its own; all behavior comes from EnumEditor.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF
{
    public class SizeModeEditor : EnumEditor
    {
    }
}
