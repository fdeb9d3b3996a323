using System;
using System.ComponentModel;

namespace LorsaRa.Common.Documents
{
    /// <summary>
    /// An open document: its data, where it is stored and whether it has unsaved changes.
    /// </summary>
    public interface IDocument : INotifyPropertyChanged
    {
        object Data { get; }

        /// <summary>
        /// The file name, or the name a new document is shown under.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Where the document is stored; null for a document never saved.
        /// </summary>
        Uri Uri { get; set; }

        bool IsChanged { get; set; }

        bool IsNew { get; }

        /// <summary>
        /// The factory that made the document and saves it.
        /// </summary>
        IDocumentFactory Factory { get; set; }
    }

    /// <summary>
    /// Makes, opens and saves the documents of one <see cref="DocumentType"/>.
    /// </summary>
    public interface IDocumentFactory
    {
        DocumentType DocumentType { get; }

        IDocument Create();

        IDocument Open(Uri uri, bool readOnly = false);

        void Save(IDocument document, Uri uri);

        /// <summary>
        /// Writes a copy of the document to <paramref name="uri"/>, leaving the document as it is.
        /// </summary>
        void Backup(IDocument document, Uri uri);

        /// <summary>
        /// Whether a change of the document's data makes the document changed.
        /// </summary>
        bool MarkDocumentAsChanged(PropertyChangedEventArgs e);
    }

    /// <summary>
    /// A kind of document: its name and file extension.
    /// </summary>
    public class DocumentType
    {
        public DocumentType(string name, string extension)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(extension, nameof(extension));
            Name = name;
            Extension = extension.StartsWith(".") ? extension : "." + extension;
        }

        public string Name { get; }

        /// <summary>
        /// The extension with its dot, e.g. ".edv".
        /// </summary>
        public string Extension { get; }

        /// <summary>
        /// The filter of file dialogs, e.g. "Projects (*.edv)|*.edv".
        /// </summary>
        public string Filter => $"{Name} (*{Extension})|*{Extension}";
    }
}
