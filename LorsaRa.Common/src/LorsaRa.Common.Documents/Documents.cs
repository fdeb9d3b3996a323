using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace LorsaRa.Common.Documents
{
    /// <summary>
    /// The open documents, the current one, the factories that make them and the files opened or
    /// saved lately, newest first.
    /// </summary>
    public class Documents : ObservableCollection<IDocument>
    {
        #region Fields

        private IDocument _current;
        private int _recentMaxCount = 10;

        #endregion

        #region Properties

        public ObservableCollection<IDocumentFactory> Factories { get; } = new ObservableCollection<IDocumentFactory>();

        /// <summary>
        /// The recently used files, newest first, at most <see cref="RecentMaxCount"/>.
        /// </summary>
        public ObservableCollection<RecentFile> Recent { get; } = new ObservableCollection<RecentFile>();

        public int RecentMaxCount
        {
            get => _recentMaxCount;
            set
            {
                ValidationHelper.ValidateArgument(value >= 0, nameof(value), "The count can not be negative.");
                _recentMaxCount = value;
                TrimRecent();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RecentMaxCount)));
            }
        }

        /// <summary>
        /// The document being worked on; null when none is open.
        /// </summary>
        public IDocument Current
        {
            get => _current;
            set
            {
                if (!ReferenceEquals(_current, value))
                {
                    IDocument oldValue = _current;
                    _current = value;
                    OnPropertyChanged(new LorsaRa.Common.Events.PropertyChangedEventArgs(nameof(Current), value, oldValue));
                }
            }
        }

        public bool IsEmpty => Count == 0;

        #endregion

        #region Methods

        /// <summary>
        /// A new document of <paramref name="factory"/> (the first factory when null), added and
        /// made current.
        /// </summary>
        public IDocument New(IDocumentFactory factory = null)
        {
            factory = factory ?? Factories.FirstOrDefault() ?? throw new InvalidOperationException("No document factory is registered.");
            IDocument document = factory.Create();
            document.IsChanged = false;
            Add(document);
            Current = document;
            return document;
        }

        /// <summary>
        /// Opens the files with the factory of their extension; a file already open is only made
        /// current. With <paramref name="asNew"/> (restoring backups) each file is opened again as
        /// a changed copy that keeps its name but has no file and stays out of the recent files.
        /// A file that fails is skipped; the failures are thrown together once the others are
        /// open. Returns the documents; the last one is current.
        /// </summary>
        public IDocument[] Open(bool asNew, params Uri[] uris)
        {
            ValidationHelper.ValidateNonNullArgument(uris, nameof(uris));
            var opened = new List<IDocument>();
            var failures = new List<Exception>();
            foreach (var uri in uris)
            {
                try
                {
                    IDocument document = asNew ? null : this.FirstOrDefault(d => d.Uri == uri);
                    if (document == null)
                    {
                        IDocumentFactory factory = FindFactory(uri) ?? throw new NotSupportedException($"No document factory opens {uri}.");
                        document = factory.Open(uri);
                        if (asNew)
                        {
                            // the name the backup file gave it stays; Save asks for a file
                            document.Name = document.Name;
                            document.Uri = null;
                            document.IsChanged = true;
                        }
                        else
                        {
                            AddRecent(uri);
                        }
                        Add(document);
                    }
                    opened.Add(document);
                    Current = document;
                }
                catch (Exception ex)
                {
                    failures.Add(new InvalidOperationException($"{uri.LocalPath} could not be opened.", ex));
                }
            }
            if (failures.Count > 0)
            {
                throw new AggregateException(failures);
            }
            return opened.ToArray();
        }

        /// <summary>
        /// Saves the document to <paramref name="uri"/> (its own file when null) and puts the file
        /// first in the recent files.
        /// </summary>
        public void Save(IDocument document, Uri uri = null)
        {
            ValidationHelper.ValidateNonNullArgument(document, nameof(document));
            uri = uri ?? document.Uri ?? throw new ArgumentException("A new document needs a file to be saved to.", nameof(uri));
            document.Factory.Save(document, uri);
            AddRecent(uri);
        }

        /// <summary>
        /// Closes the document; the next open one becomes current.
        /// </summary>
        public void Close(IDocument document)
        {
            int index = IndexOf(document);
            if (index < 0)
            {
                return;
            }
            RemoveAt(index);
            if (ReferenceEquals(Current, document))
            {
                Current = Count == 0 ? null : this[System.Math.Min(index, Count - 1)];
            }
        }

        /// <summary>
        /// Puts the file first in the recent files; an entry of the same file is moved, and the
        /// oldest entries beyond <see cref="RecentMaxCount"/> are dropped.
        /// </summary>
        public void AddRecent(Uri uri)
        {
            ValidationHelper.ValidateNonNullArgument(uri, nameof(uri));
            var existing = Recent.FirstOrDefault(r => r.Uri == uri);
            if (existing != null)
            {
                Recent.Remove(existing);
            }
            Recent.Insert(0, new RecentFile(uri, DateTime.Now));
            TrimRecent();
        }

        /// <summary>
        /// The factory whose extension the file has.
        /// </summary>
        public IDocumentFactory FindFactory(Uri uri)
        {
            string extension = System.IO.Path.GetExtension(uri.LocalPath);
            return Factories.FirstOrDefault(f => string.Equals(f.DocumentType.Extension, extension, StringComparison.OrdinalIgnoreCase));
        }

        protected override void InsertItem(int index, IDocument item)
        {
            ValidationHelper.ValidateNonNullArgument(item, nameof(item));
            base.InsertItem(index, item);
            item.PropertyChanged += OnDocumentPropertyChanged;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEmpty)));
        }

        protected override void RemoveItem(int index)
        {
            this[index].PropertyChanged -= OnDocumentPropertyChanged;
            base.RemoveItem(index);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEmpty)));
        }

        protected override void ClearItems()
        {
            foreach (var document in this)
            {
                document.PropertyChanged -= OnDocumentPropertyChanged;
            }
            base.ClearItems();
            Current = null;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEmpty)));
        }

        /// <summary>
        /// A change of a document's data marks it changed when its factory says so.
        /// </summary>
        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var document = (IDocument)sender;
            string name = e.PropertyName;
            if (name != null && name.StartsWith("Data") && !document.IsChanged
                && (document.Factory == null || document.Factory.MarkDocumentAsChanged(e)))
            {
                document.IsChanged = true;
            }
        }

        private void TrimRecent()
        {
            while (Recent.Count > _recentMaxCount)
            {
                Recent.RemoveAt(Recent.Count - 1);
            }
        }

        #endregion
    }
}
