namespace LorsaRa.Common
{
    /// <summary>
    /// A source of stored items that can be queried by type.
    /// </summary>
    public interface IDataSource
    {
        /// <summary>Name of the source.</summary>
        string Name { get; }

        /// <summary>Version of the stored data.</summary>
        System.Version Version { get; }

        /// <summary>The stored items of type <typeparamref name="T"/>.</summary>
        IQueryable<T> Query<T>();

        /// <summary>The stored items of <paramref name="type"/>.</summary>
        System.Collections.IEnumerable Query(Type type);
    }
}
