namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// Where a view model is shown, and so what going back means for it.
    /// </summary>
    public enum NavigationType
    {
        /// <summary>
        /// In a page of the navigation window; going back returns to the previous page.
        /// </summary>
        ForwardOnly,
        /// <summary>
        /// The view handles going back itself.
        /// </summary>
        Self,
        /// <summary>
        /// Inside a view host of another view.
        /// </summary>
        ViewHost,
        /// <summary>
        /// In a window of its own; going back closes it.
        /// </summary>
        ParentWindow,
        /// <summary>
        /// In a dialog window; going back closes it with the result.
        /// </summary>
        ParentWindowDialog
    }

    /// <summary>
    /// How a view model is navigated to and from.
    /// </summary>
    public class NavigationConfiguration
    {
        public NavigationConfiguration()
        {
            NavigationType = NavigationType.ParentWindowDialog;
        }

        public NavigationType NavigationType { get; set; }
    }
}
