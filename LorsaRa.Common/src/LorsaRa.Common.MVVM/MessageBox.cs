namespace LorsaRa.Common.MVVM
{
    public enum BradazaMessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
        Ok = OK
    }

    public enum BradazaMessageBoxImage
    {
        None,
        Information,
        Question,
        Warning,
        Error
    }

    public enum BradazaMessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        Ok = OK
    }

    /// <summary>
    /// What a message box shows and which answer it offers first.
    /// </summary>
    public class MessageBoxData
    {
        public MessageBoxData(string text, string caption, BradazaMessageBoxButton button, BradazaMessageBoxImage icon, BradazaMessageBoxResult defaultResult = BradazaMessageBoxResult.None)
        {
            Text = text;
            Caption = caption;
            Button = button;
            Icon = icon;
            DefaultResult = defaultResult;
        }

        public string Text { get; }

        public string Caption { get; }

        public BradazaMessageBoxButton Button { get; }

        public BradazaMessageBoxImage Icon { get; }

        public BradazaMessageBoxResult DefaultResult { get; }
    }

    /// <summary>
    /// What a save dialog asks for.
    /// </summary>
    public class SaveDialogData
    {
        public SaveDialogData(string title, string filter, string initialFileName, string initialFolder = null)
        {
            Title = title;
            Filter = filter;
            InitialFileName = initialFileName;
            InitialFolder = initialFolder;
        }

        public string Title { get; }

        /// <summary>
        /// "Description|*.ext" pairs separated by '|'.
        /// </summary>
        public string Filter { get; }

        public string InitialFileName { get; }

        public string InitialFolder { get; }
    }

    /// <summary>
    /// The file a save dialog chose and the index (from 1) of the filter it was chosen with.
    /// </summary>
    public class SaveDialogResult
    {
        public SaveDialogResult(string path, int filterIndex)
        {
            Path = path;
            FilterIndex = filterIndex;
        }

        public string Path { get; }

        public int FilterIndex { get; }
    }

    /// <summary>
    /// What an open dialog asks for.
    /// </summary>
    public class OpenDialogData
    {
        public OpenDialogData(string title, string filter, string initialDirectory = null, bool allowMultiSelection = false)
        {
            Title = title;
            Filter = filter;
            InitialDirectory = initialDirectory;
            AllowMultiSelection = allowMultiSelection;
        }

        public string Title { get; }

        public string Filter { get; }

        public string InitialDirectory { get; }

        public bool AllowMultiSelection { get; }
    }
}
