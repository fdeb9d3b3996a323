namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// A view model shown in a window of its own, with the window's caption and icon.
    /// </summary>
    public abstract class WindowViewModelBase<M> : SimpleViewModelBase<M>, IViewModel
    {
        #region Fields

        private string _windowTitle;
        private string _windowIcon;

        #endregion

        #region Constructors

        protected WindowViewModelBase()
        {
        }

        protected WindowViewModelBase(M model) : base(model)
        {
        }

        #endregion

        #region Properties

        public string WindowTitle
        {
            get => _windowTitle;
            set => SetValue(nameof(WindowTitle), _windowTitle != value, value, ref _windowTitle, true);
        }

        /// <summary>
        /// The name of the icon the view shows.
        /// </summary>
        public string WindowIcon
        {
            get => _windowIcon;
            set => SetValue(nameof(WindowIcon), _windowIcon != value, value, ref _windowIcon, true);
        }

        #endregion
    }
}
