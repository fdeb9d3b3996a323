using System.Collections;
using LorsaRa.Common;

namespace LorsaRa.Data
{
    /// <summary>
    /// A data source whose items can be stored back.
    /// </summary>
    public interface IDataSourceWritable : IDataSource
    {
        /// <summary>
        /// Replaces the stored items with <paramref name="items"/>.
        /// </summary>
        void Write(IEnumerable items);
    }
}
