using System;
using LorsaRa.Common.Events;

namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// A view model: a model, the commands a view binds to, and the requests it makes to its view.
    /// </summary>
    public interface IViewModel
    {
        /// <summary>
        /// Asks the view to take the keyboard focus.
        /// </summary>
        event EventHandler FocusRequested;

        /// <summary>
        /// Asks the view to close or go back, with the dialog result.
        /// </summary>
        event EventHandler<ValueEventArgs<bool?>> NavigateBackRequested;

        object Model { get; set; }

        CommandsCollection Commands { get; }

        NavigationConfiguration NavigationConfiguration { get; }

        /// <summary>
        /// The caption of a window that shows the view model; null when it has none.
        /// </summary>
        string WindowTitle => null;

        /// <summary>
        /// The icon name of a window that shows the view model; null when it has none.
        /// </summary>
        string WindowIcon => null;

        void ExecuteCommand(string name, object parameter = null);

        bool CanExecuteCommand(string name, object parameter = null);

        void Clear();
    }

    /// <summary>
    /// A view model that knows the view host showing it.
    /// </summary>
    public interface IViewModelWithViewHost
    {
        object ViewHost { get; set; }
    }

    /// <summary>
    /// A view model whose window asks it before closing.
    /// </summary>
    public interface IViewModelWithWindowClosingCommand
    {
        System.Windows.Input.ICommand WindowClosingCommand { get; }
    }
}
