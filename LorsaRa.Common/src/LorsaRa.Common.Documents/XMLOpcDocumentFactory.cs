/*
 * Stores a document as a single XML part inside an Open Packaging Conventions package. DoSave
 * creates a fresh package on the given stream, adds the part with normal compression and lets
 * Writer serialize the document into it. DoOpen opens the package read-only, finds the same part
 * and lets Reader parse and deserialize it. Reader and Writer are created once per factory and
 * reused for every open and save.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Documents
{
    /// <summary>
    /// Keeps a document as XML in a package (a zip with the part "/Document.xml"). The program
    /// registers its activators on <see cref="Reader"/> and its serializators on <see cref="Writer"/>.
    /// </summary>
    public class XMLOpcDocumentFactory : DocumentFactoryBase
    {
        #region Fields

        /// <summary>
        /// DoOpen and DoSave both use this one URI, so they address the same part. It is relative
        /// because PackUriHelper.CreatePartUri rejects absolute URIs.
        /// </summary>
        private static readonly Uri DocumentPartUri = new Uri("/Document.xml", UriKind.Relative);

        #endregion

        #region Constructors

        public XMLOpcDocumentFactory(Func<IDocument> create, DocumentType documentType)
            : base(create, documentType)
        {
        }

        #endregion

        #region Properties

        public Reader Reader { get; } = new Reader();

        public Writer Writer { get; } = new Writer();

        #endregion

        #region Methods

        protected override IDocument DoOpen(Stream stream, ref bool readOnly)
        {
            using (var package = Package.Open(stream, FileMode.Open, FileAccess.Read))
            {
                // GetPart throws when the package has no such part, so a package without the
                // document part fails here.
                var part = package.GetPart(PackUriHelper.CreatePartUri(DocumentPartUri));
                using (var partStream = part.GetStream(FileMode.Open, FileAccess.Read))
                using (var xmlReader = XmlReader.Create(partStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    Reader.Read(xmlReader);
                    // Deserialize must yield an IDocument; any other root object, or null, becomes
                    // an InvalidDataException.
                    return Reader.Deserialize() as IDocument
                        ?? throw new InvalidDataException("The file holds no document.");
                }
            }
        }

        protected override void DoSave(IDocument document, Stream fileStream)
        {
            // FileMode.Create starts an empty package, which matches the new temporary stream that
            // Write hands in.
            using (var package = Package.Open(fileStream, FileMode.Create, FileAccess.ReadWrite))
            {
                var part = package.CreatePart(PackUriHelper.CreatePartUri(DocumentPartUri), "text/xml", CompressionOption.Normal);
                using (var partStream = part.GetStream(FileMode.Create, FileAccess.Write))
                using (var xmlWriter = XmlWriter.Create(partStream, new XmlWriterSettings { Indent = false }))
                {
                    // Disposing the XML writer, the part stream and then the package, in that
                    // order, flushes the XML and writes the package structure before the caller
                    // closes the file stream.
                    Writer.Write(xmlWriter, document);
                }
            }
        }

        #endregion
    }
}
