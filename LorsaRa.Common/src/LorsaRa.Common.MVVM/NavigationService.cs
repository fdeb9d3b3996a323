using System;
using System.Collections.Generic;

namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// Shows view models and asks the user, without knowing the views: the program registers how
    /// each kind of view model is shown and how the dialogs look.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Shows the view model with the navigation registered for its type or the nearest of its
        /// base types; returns the dialog result, or null when nothing is registered.
        /// </summary>
        bool? NavigateTo(object viewModel, bool modal = true);

        BradazaMessageBoxResult ShowMessageBox(MessageBoxData data);

        SaveDialogResult ShowSaveDialog(SaveDialogData data);

        string[] ShowOpenDialog(OpenDialogData data);

        string ShowSelectFolderDialog(string title, bool showNewFolderButton);

        void SetShowMessageBoxImplementation(Func<MessageBoxData, BradazaMessageBoxResult> implementation);

        void SetShowSaveDialogImplementation(Func<SaveDialogData, SaveDialogResult> implementation);

        void SetShowOpenDialogImplementation(Func<OpenDialogData, string[]> implementation);

        void SetShowSelectFolderDialogImplementation(Func<string, bool, string> implementation);
    }

    /// <summary>
    /// The program's <see cref="INavigationService"/>. <see cref="Current"/> is set once at start;
    /// the views register their parts on it.
    /// </summary>
    public class NavigationService : INavigationService
    {
        #region Fields

        private static NavigationService _current;

        private readonly Dictionary<Type, Func<object, bool?>> _navigations = new Dictionary<Type, Func<object, bool?>>();
        private Func<MessageBoxData, BradazaMessageBoxResult> _showMessageBox;
        private Func<SaveDialogData, SaveDialogResult> _showSaveDialog;
        private Func<OpenDialogData, string[]> _showOpenDialog;
        private Func<string, bool, string> _showSelectFolderDialog;
        private Action<DataContainer, DragDropOperation> _dragStart;
        private Func<bool> _isMouseLeftButtonDown;
        private Func<bool> _isMouseRightButtonDown;
        private Func<bool> _isMouseMiddleButtonDown;
        private Func<dynamic, bool> _isKeyDown;

        #endregion

        #region Properties

        public static NavigationService Current => _current;

        #endregion

        #region Methods - static

        public static void InitCurent(NavigationService navigationService)
        {
            ValidationHelper.ValidateNonNullArgument(navigationService, nameof(navigationService));
            _current = navigationService;
        }

        public static void ClearCurrent()
        {
            _current = null;
        }

        #endregion

        #region Methods - navigation

        /// <summary>
        /// Registers how view models of type <typeparamref name="T"/> (and of its subtypes that
        /// have no registration of their own) are shown. A later registration replaces an earlier
        /// one.
        /// </summary>
        public void SetNavigation<T>(Func<T, bool?> navigation)
        {
            ValidationHelper.ValidateNonNullArgument(navigation, nameof(navigation));
            _navigations[typeof(T)] = vm => navigation((T)vm);
        }

        public bool? NavigateTo(object viewModel, bool modal = true)
        {
            ValidationHelper.ValidateNonNullArgument(viewModel, nameof(viewModel));
            for (Type type = viewModel.GetType(); type != null; type = type.BaseType)
            {
                if (_navigations.TryGetValue(type, out Func<object, bool?> navigation))
                {
                    return navigation(viewModel);
                }
            }
            foreach (Type type in viewModel.GetType().GetInterfaces())
            {
                if (_navigations.TryGetValue(type, out Func<object, bool?> navigation))
                {
                    return navigation(viewModel);
                }
            }
            ApplicationLog.Instance.AddEntry("No navigation is registered for " + viewModel.GetType().FullName + ".");
            return null;
        }

        #endregion

        #region Methods - dialogs

        public void SetShowMessageBoxImplementation(Func<MessageBoxData, BradazaMessageBoxResult> implementation)
        {
            _showMessageBox = implementation;
        }

        public void SetShowSaveDialogImplementation(Func<SaveDialogData, SaveDialogResult> implementation)
        {
            _showSaveDialog = implementation;
        }

        public void SetShowOpenDialogImplementation(Func<OpenDialogData, string[]> implementation)
        {
            _showOpenDialog = implementation;
        }

        public void SetShowSelectFolderDialogImplementation(Func<string, bool, string> implementation)
        {
            _showSelectFolderDialog = implementation;
        }

        /// <summary>
        /// Without a message box implementation the text goes to the log and the default result is
        /// returned.
        /// </summary>
        public BradazaMessageBoxResult ShowMessageBox(MessageBoxData data)
        {
            ValidationHelper.ValidateNonNullArgument(data, nameof(data));
            if (_showMessageBox == null)
            {
                ApplicationLog.Instance.AddEntry(data.Caption + ": " + data.Text);
                return data.DefaultResult;
            }
            return _showMessageBox(data);
        }

        public BradazaMessageBoxResult ShowMessageBox(string text, string caption, BradazaMessageBoxButton button, BradazaMessageBoxImage icon, BradazaMessageBoxResult defaultResult = BradazaMessageBoxResult.None)
        {
            return ShowMessageBox(new MessageBoxData(text, caption, button, icon, defaultResult));
        }

        /// <summary>
        /// An error box with the program's name as caption.
        /// </summary>
        public void ShowErrorMessageBox(string text)
        {
            ShowMessageBox(text, ApplicationInfo.Instance.Name, BradazaMessageBoxButton.OK, BradazaMessageBoxImage.Error, BradazaMessageBoxResult.OK);
        }

        /// <summary>
        /// The chosen file, or null when the user cancels or no dialog is set.
        /// </summary>
        public SaveDialogResult ShowSaveDialog(SaveDialogData data)
        {
            return _showSaveDialog?.Invoke(data);
        }

        public string[] ShowOpenDialog(OpenDialogData data)
        {
            return _showOpenDialog?.Invoke(data);
        }

        public string ShowSelectFolderDialog(string title, bool showNewFolderButton)
        {
            return _showSelectFolderDialog?.Invoke(title, showNewFolderButton);
        }

        #endregion

        #region Methods - input

        public void SetDragStartImplementation(Action<DataContainer, DragDropOperation> implementation)
        {
            _dragStart = implementation;
        }

        /// <summary>
        /// Starts dragging the data; nothing happens without a view.
        /// </summary>
        public void DragStart(DataContainer data, DragDropOperation operation)
        {
            _dragStart?.Invoke(data, operation);
        }

        public void SetIsMouseLeftButtonDownImplementation(Func<bool> implementation)
        {
            _isMouseLeftButtonDown = implementation;
        }

        public void SetIsMouseRightButtonDownImplementation(Func<bool> implementation)
        {
            _isMouseRightButtonDown = implementation;
        }

        public void SetIsMouseMiddleButtonDownImplementation(Func<bool> implementation)
        {
            _isMouseMiddleButtonDown = implementation;
        }

        /// <summary>
        /// The key type is the view's own (a WPF key), so it is passed through untyped.
        /// </summary>
        public void SetIsKeyDownImplementation(Func<dynamic, bool> implementation)
        {
            _isKeyDown = implementation;
        }

        public bool IsMouseLeftButtonDown()
        {
            return _isMouseLeftButtonDown?.Invoke() ?? false;
        }

        public bool IsMouseRightButtonDown()
        {
            return _isMouseRightButtonDown?.Invoke() ?? false;
        }

        public bool IsMouseMiddleButtonDown()
        {
            return _isMouseMiddleButtonDown?.Invoke() ?? false;
        }

        public bool IsKeyDown(object key)
        {
            return _isKeyDown?.Invoke(key) ?? false;
        }

        #endregion
    }
}
