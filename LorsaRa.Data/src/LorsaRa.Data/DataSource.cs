using System.Collections;
using LorsaRa.Common;
using LorsaRa.Common.Events;

namespace LorsaRa.Data
{
    /// <summary>
    /// Base of the data sources: a named, versioned store of items that is queried by type and
    /// reports the changes of its properties.
    /// </summary>
    public abstract class DataSource : NotifyPropertyChange, IDataSource
    {
        #region Properties

        /// <summary>
        /// Name of the stored data.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Version of the stored data.
        /// </summary>
        public abstract Version Version { get; }

        /// <summary>
        /// True when the source can give its items now.
        /// </summary>
        public bool IsAvailable => GetIsAvailable();

        #endregion

        #region Methods

        /// <summary>
        /// The stored items of type <typeparamref name="T"/>.
        /// </summary>
        public abstract IQueryable<T> Query<T>();

        /// <summary>
        /// The stored items of <paramref name="type"/>.
        /// </summary>
        public virtual IEnumerable Query(Type type)
        {
            return Query<object>().Where(item => type.IsInstanceOfType(item));
        }

        protected abstract bool GetIsAvailable();

        #endregion
    }
}
