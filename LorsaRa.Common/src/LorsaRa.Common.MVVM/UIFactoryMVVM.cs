using LorsaRa.Common.Factories;

namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// A factory that lets the user make the object: it shows a view model of type
    /// <typeparamref name="VM"/> as a dialog and takes the object from it when the dialog ends with
    /// true; otherwise the result is <see cref="OldValue"/>.
    /// </summary>
    public abstract class UIFactoryMVVM<VM, M> : Factory<M>
        where VM : IViewModel
    {
        protected UIFactoryMVVM(string name, string description)
            : base(name, description)
        {
        }

        /// <summary>
        /// The object being edited; the view set it before asking for a new one.
        /// </summary>
        public M OldValue { get; set; }

        public override bool CanCreateObject => NavigationService.Current != null;

        public override M Create()
        {
            VM viewModel = CreateViewModel();
            try
            {
                bool? result = NavigationService.Current?.NavigateTo(viewModel, true);
                return result == true ? GetSelectedObject(viewModel) : OldValue;
            }
            finally
            {
                viewModel.Clear();
            }
        }

        protected abstract VM CreateViewModel();

        protected abstract M GetSelectedObject(VM viewModel);
    }
}
