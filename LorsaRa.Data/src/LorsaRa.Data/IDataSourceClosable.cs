namespace LorsaRa.Data
{
    /// <summary>
    /// A data source that holds its loaded items until it is closed.
    /// </summary>
    public interface IDataSourceClosable
    {
        /// <summary>
        /// Releases what the source has loaded; a later query loads it again.
        /// </summary>
        void Close();
    }
}
