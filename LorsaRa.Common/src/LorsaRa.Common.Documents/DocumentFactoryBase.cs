/*
 * Base for document factories that create, open, save and back up documents, leaving the stream
 * format to DoOpen and DoSave. Open reads the file through a read-only stream that others may also
 * read, then stamps the factory and the location on the result. Save and Backup share Write, which
 * streams into a sibling .tmp file and then moves it over the target. Save also records the new
 * location and clears the changed flag, whereas Backup leaves the document's state as it was, so a
 * backup copy never becomes the document's location.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace LorsaRa.Common.Documents
{
    /// <summary>
    /// Opens and saves documents through streams; subclasses read and write the stream.
    /// </summary>
    public abstract class DocumentFactoryBase : IDocumentFactory
    {
        #region Fields

        private readonly Func<IDocument> _create;

        #endregion

        #region Constructors

        protected DocumentFactoryBase(Func<IDocument> create, DocumentType documentType)
        {
            ValidationHelper.ValidateNonNullArgument(create, nameof(create));
            ValidationHelper.ValidateNonNullArgument(documentType, nameof(documentType));
            _create = create;
            DocumentType = documentType;
        }

        #endregion

        #region Properties

        public DocumentType DocumentType { get; }

        #endregion

        #region Methods

        public IDocument Create()
        {
            IDocument document = _create();
            // A document made here carries a reference to this factory, just as documents returned
            // by Open do.
            document.Factory = this;
            return document;
        }

        public IDocument Open(Uri uri, bool readOnly = false)
        {
            ValidationHelper.ValidateNonNullArgument(uri, nameof(uri));
            IDocument document;
            using (var stream = new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // readOnly is passed by reference, so the subclass may change it while reading the
                // stream.
                document = DoOpen(stream, ref readOnly);
            }
            // Factory and location are set only after the stream is closed; if DoOpen throws, no
            // document is returned and the using block still closes the file.
            document.Factory = this;
            document.Uri = uri;
            return document;
        }

        /// <summary>
        /// Writes the document to a temporary file first, so a failing save leaves the old file.
        /// </summary>
        public void Save(IDocument document, Uri uri)
        {
            Write(document, uri);
            // This is reached only when Write succeeded, so a failed save leaves the old location
            // and the changed flag as they were.
            document.Uri = uri;
            document.IsChanged = false;
        }

        public void Backup(IDocument document, Uri uri)
        {
            Write(document, uri);
        }

        /// <summary>
        /// By default every change of the data counts.
        /// </summary>
        public virtual bool MarkDocumentAsChanged(PropertyChangedEventArgs e)
        {
            return true;
        }

        protected abstract IDocument DoOpen(Stream stream, ref bool readOnly);

        protected abstract void DoSave(IDocument document, Stream fileStream);

        private void Write(IDocument document, Uri uri)
        {
            ValidationHelper.ValidateNonNullArgument(document, nameof(document));
            ValidationHelper.ValidateNonNullArgument(uri, nameof(uri));
            string path = uri.LocalPath;
            // For example, C:\work\plan.xyz is first written to C:\work\plan.xyz.tmp, which sits
            // in the same folder as the target.
            string temporaryPath = path + ".tmp";
            using (var stream = new FileStream(temporaryPath, FileMode.Create, FileAccess.ReadWrite))
            {
                DoSave(document, stream);
            }
            // The stream is disposed before the move, so all data is flushed and the handle
            // released. Overwrite is true, so an existing target file is replaced.
            File.Move(temporaryPath, path, true);
        }

        #endregion
    }
}
