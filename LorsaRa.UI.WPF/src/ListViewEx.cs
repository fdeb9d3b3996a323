/*
 * A ListView that is not itself a tab stop and scrolls the newly selected item into view unless
 * AutoScrollIntoView is false. It can also re-fit GridView columns to their content.
 */
using System;

using System.Windows.Controls;
using System.Windows;

namespace LorsaRa.UI.WPF
{
    public class ListViewEx : ListView
    {
        #region Constructors

        public ListViewEx()
            : base()
        {
            IsTabStop = false;
        }

        #endregion

        #region Properties

        public static readonly DependencyProperty AutoScrollIntoViewProperty =
            DependencyProperty.Register(
                "AutoScrollIntoView",
                typeof(bool),
                typeof(ListViewEx),
                new UIPropertyMetadata(true));
        /// <summary>
        /// Признак необходимости автоматического смещения в выбранный элемент.
        /// </summary>
        public bool AutoScrollIntoView
        {
            get
            {
                return (bool)GetValue(AutoScrollIntoViewProperty);
            }
            set
            {
                SetValue(AutoScrollIntoViewProperty, value);
            }
        }

        #endregion

        #region Methods - Public

        public static void AutoSize(GridViewColumn column, bool forceIt)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            // Only auto-width columns (NaN) are re-fitted unless forceIt is set; forceIt also
            // turns fixed widths back to auto.
            if (Double.IsNaN(column.Width) | forceIt)
            {
                // Width goes to 0 first so the following NaN is a real change and the column
                // measures its content again; setting NaN over NaN alone would change nothing.
                column.Width = 0;
                column.Width = Double.NaN;
            }
        }

        public void AutoSizeGridViewColumns(bool forceIt)
        {
            GridView grid = View as GridView;
            if (grid == null)
            {
                return;
            }
            foreach (GridViewColumn column in grid.Columns)
            {
                AutoSize(column, forceIt);
            }
        }

        #endregion

        #region Overrides

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Scrolling happens after the base selection handling, and only when items exist and
            // something is selected.
            if (AutoScrollIntoView && HasItems)
            {
                object selectedItem = SelectedItem;

                if (selectedItem != null)
                {
                    ScrollIntoView(selectedItem);
                }
            }
        }

        #endregion
    }
}
