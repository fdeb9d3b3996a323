using System;
using System.Linq;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.Properties;

namespace LorsaRa.Common.Documents
{
    /// <summary>
    /// The commands New, Open, Save, SaveAs, Close, SaveAll, CloseAll and CloseAllButCurrent over
    /// <see cref="Documents"/>; the file dialogs and questions go through
    /// <see cref="NavigationService.Current"/>.
    /// </summary>
    public class DocumentsViewModel : SimpleViewModelBase<Documents>
    {
        #region Constructors

        public DocumentsViewModel()
            : base(new Documents())
        {
        }

        #endregion

        #region Methods

        protected override void InitCommands()
        {
            Commands.Add<object>(OnNew, null, "New", Resources.UIDocuments_NewCommand);
            Commands.Add<object>(OnOpen, null, "Open", Resources.UIDocuments_OpenCommand);
            Commands.Add<object>(OnSave, OnCanSave, "Save", Resources.UIDocuments_SaveCommand);
            Commands.Add<object>(OnSaveAs, OnCanSave, "SaveAs", Resources.UIDocuments_SaveAsCommand);
            Commands.Add<object>(OnClose, OnCanSave, "Close", Resources.UIDocuments_CloseCommand);
            Commands.Add<object>(OnSaveAll, p => Model.Count > 0, "SaveAll", Resources.UIDocuments_SaveAllCommand);
            Commands.Add<object>(OnCloseAll, p => Model.Count > 0, "CloseAll", Resources.UIDocuments_CloseAllCommand);
            Commands.Add<object>(OnCloseAllButCurrent, p => Model.Count > 1, "CloseAllButCurrent", Resources.UIDocuments_CloseAllButCurrentCommand);
        }

        /// <summary>
        /// The filter of the file dialogs: one entry per factory.
        /// </summary>
        protected string GetFilter()
        {
            return string.Join("|", Model.Factories.Select(f => f.DocumentType.Filter));
        }

        /// <summary>
        /// Saves the document, asking for a file when it has none; false when the user cancels or
        /// the save fails.
        /// </summary>
        protected bool SaveDocument(IDocument document, bool askForFile)
        {
            Uri uri = document.Uri;
            if (askForFile || uri == null)
            {
                var result = NavigationService.Current?.ShowSaveDialog(new SaveDialogData(Resources.UIDocuments_SaveAsCommand, document.Factory.DocumentType.Filter, document.Name));
                if (string.IsNullOrEmpty(result?.Path))
                {
                    return false;
                }
                uri = new Uri(result.Path);
            }
            try
            {
                Model.Save(document, uri);
                return true;
            }
            catch (Exception ex)
            {
                ApplicationLog.Instance.AddException(ex);
                NavigationService.Current?.ShowErrorMessageBox(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Closes the document, first asking whether to save its changes; false when the user
        /// cancels.
        /// </summary>
        protected bool CloseDocument(IDocument document)
        {
            if (document.IsChanged && NavigationService.Current != null)
            {
                var answer = NavigationService.Current.ShowMessageBox(
                    string.Format(Resources.UIDocuments_ShouldSaveChangesBeforeCloseFormat, document.Name ?? string.Empty),
                    ApplicationInfo.Instance.Name, BradazaMessageBoxButton.YesNoCancel, BradazaMessageBoxImage.Question, BradazaMessageBoxResult.Yes);
                if (answer == BradazaMessageBoxResult.Cancel || (answer == BradazaMessageBoxResult.Yes && !SaveDocument(document, false)))
                {
                    return false;
                }
            }
            Model.Close(document);
            return true;
        }

        private void OnNew(object parameter)
        {
            Model.New(parameter as IDocumentFactory);
        }

        /// <summary>
        /// Opens the file given as a recent file, a URI or a path, or else the files chosen in the
        /// open dialog.
        /// </summary>
        private void OnOpen(object parameter)
        {
            Uri[] uris;
            if (parameter is RecentFile recentFile)
            {
                uris = new[] { recentFile.Uri };
            }
            else if (parameter is Uri uri)
            {
                uris = new[] { uri };
            }
            else if (parameter is string path && !string.IsNullOrEmpty(path))
            {
                uris = new[] { new Uri(System.IO.Path.GetFullPath(path)) };
            }
            else
            {
                var paths = NavigationService.Current?.ShowOpenDialog(new OpenDialogData(Resources.UIDocuments_OpenCommand, GetFilter(), null, true));
                if (paths == null || paths.Length == 0)
                {
                    return;
                }
                uris = paths.Select(p => new Uri(p)).ToArray();
            }
            try
            {
                Model.Open(false, uris);
            }
            catch (Exception ex)
            {
                ApplicationLog.Instance.AddException(ex);
                NavigationService.Current?.ShowErrorMessageBox(Resources.Documents_OpenFailed);
            }
        }

        private bool OnCanSave(object parameter)
        {
            return (parameter as IDocument ?? Model.Current) != null;
        }

        private void OnSave(object parameter)
        {
            SaveDocument(parameter as IDocument ?? Model.Current, false);
        }

        private void OnSaveAs(object parameter)
        {
            SaveDocument(parameter as IDocument ?? Model.Current, true);
        }

        private void OnClose(object parameter)
        {
            CloseDocument(parameter as IDocument ?? Model.Current);
        }

        /// <summary>Saves the changed documents; stops when one is not saved.</summary>
        private void OnSaveAll(object parameter)
        {
            Model.Where(d => d.IsChanged).ToArray().All(d => SaveDocument(d, false));
        }

        /// <summary>Closes the documents; stops when the user cancels one.</summary>
        private void OnCloseAll(object parameter)
        {
            Model.ToArray().All(CloseDocument);
        }

        /// <summary>Closes the documents but the current one; stops when the user cancels one.</summary>
        private void OnCloseAllButCurrent(object parameter)
        {
            Model.Where(d => !ReferenceEquals(d, Model.Current)).ToArray().All(CloseDocument);
        }

        #endregion
    }
}
