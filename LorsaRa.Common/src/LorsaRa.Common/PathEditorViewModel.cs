using LorsaRa.Common.MVVM;

namespace LorsaRa.Common
{
    /// <summary>
    /// Edits a path (the model): the text can be typed, or the Browse command picks a folder
    /// (<see cref="SelectFolderUri"/>) or a file with the program's dialogs.
    /// </summary>
    public class PathEditorViewModel : SimpleViewModelBase<string>
    {
        private bool _selectFolderUri;

        /// <summary>True when the path is a folder's, false when it is a file's.</summary>
        public bool SelectFolderUri
        {
            get => _selectFolderUri;
            set => SetValue(nameof(SelectFolderUri), value, ref _selectFolderUri);
        }

        /// <summary>The filter of the file dialog, e.g. "Projects|*.edv".</summary>
        public string Filter { get; set; }

        protected override void InitCommands()
        {
            Commands.Add(OnBrowse, null, "Browse", Properties.Resources.PathEditor_BrowseCommand);
        }

        /// <summary>Asks for the folder or file; a cancelled dialog leaves the path as it is.</summary>
        private void OnBrowse()
        {
            var navigationService = NavigationService.Current;
            if (navigationService == null)
            {
                return;
            }
            string path = SelectFolderUri
                ? navigationService.ShowSelectFolderDialog(Properties.Resources.PathEditor_BrowseCommand, true)
                : navigationService.ShowOpenDialog(new OpenDialogData(Properties.Resources.PathEditor_BrowseCommand, Filter ?? string.Empty))?.FirstOrDefault();
            if (!string.IsNullOrEmpty(path))
            {
                Model = path;
            }
        }
    }
}
