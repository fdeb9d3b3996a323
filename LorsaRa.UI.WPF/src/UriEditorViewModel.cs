using System;
using LorsaRa.Common.MVVM;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Edits an address (the model): as text, or by choosing a file with the Browse command.
    /// Text that is no address gives no model.
    /// </summary>
    public class UriEditorViewModel : SimpleViewModelBase<Uri>
    {
        /// <summary>The address as text.</summary>
        public string Text
        {
            get => Model?.OriginalString;
            set => Model = string.IsNullOrWhiteSpace(value) || !Uri.TryCreate(value.Trim(), UriKind.RelativeOrAbsolute, out Uri uri) ? null : uri;
        }

        protected override void InitCommands()
        {
            Commands.Add(OnBrowse, null, "Browse", LorsaRa.Common.Properties.Resources.PathEditor_BrowseCommand);
        }

        protected override void OnModelChanged(Uri newValue, Uri oldValue)
        {
            base.OnModelChanged(newValue, oldValue);
            OnPropertyChanged(nameof(Text));
        }

        private void OnBrowse()
        {
            string[] files = NavigationService.Current?.ShowOpenDialog(
                new OpenDialogData(LorsaRa.Common.Properties.Resources.PathEditor_BrowseCommand, string.Empty));
            if (files != null && files.Length > 0)
            {
                Model = new Uri(files[0], UriKind.Absolute);
            }
        }
    }
}
