/*
 * Tree view item whose child containers are of the same type, and which clears its multi-selected
 * flag whenever an existing data context is replaced.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// A <see cref="TreeViewItem"/> with extended functionality.
    /// </summary>
    public class TreeViewItemEx : TreeViewItem
    {
        static TreeViewItemEx()
        {
            FrameworkElement.DataContextProperty.OverrideMetadata(typeof(TreeViewItemEx), new FrameworkPropertyMetadata(OnDataContextChanged));
        }

        /// <inheritdoc />
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every nested level then gets the same reset behaviour.
            return new TreeViewItemEx();
        }

        /// <summary>
        /// A first assignment, which has no old value, leaves the flag unchanged.
        /// </summary>
        private static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Reset multiselection
            if (e.OldValue != null)
                TreeViewEx.SetIsMultiSelected(d, false);
        }
    }
}
