using System.IO.Compression;

namespace LorsaRa.Data
{
    /// <summary>
    /// A data source held in memory: the bytes of a <see cref="CompressedXmlDataSource"/> file.
    /// </summary>
    public class CompressedXmlBuffer : XMLDataSourceBase
    {
        private readonly byte[] _bytes;

        public CompressedXmlBuffer(byte[] bytes)
        {
            _bytes = bytes;
        }

        protected override Stream OpenRead()
        {
            if (_bytes == null)
            {
                return null;
            }
            return new GZipStream(new MemoryStream(_bytes, false), CompressionMode.Decompress);
        }

        protected override bool GetIsAvailable()
        {
            return _bytes != null;
        }
    }
}
