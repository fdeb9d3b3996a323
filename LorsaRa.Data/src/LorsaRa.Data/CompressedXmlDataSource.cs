using System.Collections;
using System.IO.Compression;

namespace LorsaRa.Data
{
    /// <summary>
    /// A data source kept in a file: the XML document of <see cref="XMLDataSourceBase"/>,
    /// compressed with GZip.
    /// </summary>
    public class CompressedXmlDataSource : XMLDataSourceBase, IDataSourceWritable, IDisposable
    {
        #region Enums

        /// <summary>
        /// How the items are written into the compressed file.
        /// </summary>
        public enum WriteFormat
        {
            /// <summary>As an XML document.</summary>
            XML
        }

        #endregion

        #region Constructors

        public CompressedXmlDataSource()
            : this(WriteFormat.XML, null)
        {
        }

        public CompressedXmlDataSource(WriteFormat format, string fileName)
        {
            Format = format;
            FileName = fileName;
        }

        #endregion

        #region Properties

        public WriteFormat Format { get; }

        /// <summary>
        /// The file that holds the data. Setting another file drops the loaded items.
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    Close();
                }
            }
        }

        private string _fileName;

        #endregion

        #region Methods

        /// <summary>
        /// Writes <paramref name="items"/> to <see cref="FileName"/>, keeping the stored name and
        /// version.
        /// </summary>
        public void Write(IEnumerable items)
        {
            Write(items, GetIsAvailable() ? Name : null, GetIsAvailable() ? Version : null);
        }

        /// <summary>
        /// Writes <paramref name="items"/> to <see cref="FileName"/> as the data
        /// <paramref name="name"/> of <paramref name="version"/>.
        /// </summary>
        public void Write(IEnumerable items, string name, Version version)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(FileName));
            Directory.CreateDirectory(folder);

            using (FileStream file = File.Create(FileName))
            using (GZipStream zip = new GZipStream(file, CompressionLevel.Optimal))
            {
                WriteDocument(zip, items, name, version);
            }
        }

        public void Dispose()
        {
            Close();
        }

        protected override Stream OpenRead()
        {
            if (!GetIsAvailable())
            {
                return null;
            }
            return new GZipStream(File.OpenRead(FileName), CompressionMode.Decompress);
        }

        protected override bool GetIsAvailable()
        {
            return !string.IsNullOrEmpty(FileName) && File.Exists(FileName);
        }

        #endregion
    }
}
