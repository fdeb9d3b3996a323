namespace LorsaRa.UI.WPF.PropertyDefinitions
{
    public partial class PropertyTable
    {
        /// <summary>
        /// Shows only the rows that satisfy <see cref="ItemsFilters"/>; all rows when it accepts
        /// every item.
        /// </summary>
        private void DoSetFilterToItems()
        {
            var itemCollection = Items;
            if (!itemCollection.CanFilter)
            {
                return;
            }
            var filters = ItemsFilters;
            if (filters == null || filters.IsAlwaysSatisfied())
            {
                itemCollection.Filter = null;
            }
            else
            {
                itemCollection.Filter = item => filters.IsSatisfied(item);
            }
        }
    }
}
