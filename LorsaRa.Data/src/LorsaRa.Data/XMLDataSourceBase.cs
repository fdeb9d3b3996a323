using System.Collections;
using System.Xml;
using LorsaRa.Common.XML;

namespace LorsaRa.Data
{
    /// <summary>
    /// A data source kept as one XML document written by LorsaRa.Common's XML writer. The document's
    /// root is a <see cref="Content"/>: the name and version of the data and its items. The items
    /// are built through the activators that the <see cref="Reader"/>'s initializators register,
    /// and only those that pass <see cref="ItemPredicate"/> are kept.
    /// </summary>
    public abstract class XMLDataSourceBase : DataSource, IDataSourceClosable
    {
        #region Fields

        private readonly object _lock = new object();
        private List<object> _items;
        private string _name;
        private Version _version;
        private bool _headerLoaded;

        #endregion

        #region Constructors

        protected XMLDataSourceBase()
        {
            Reader = new Reader();
            Writer = new Writer();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The reader that builds the items; its initializators register the activators.
        /// </summary>
        public IReader Reader { get; }

        /// <summary>
        /// The writer that stores the items.
        /// </summary>
        public IWriter Writer { get; }

        /// <summary>
        /// Items for which this returns false are dropped while the document is read; null keeps
        /// every item.
        /// </summary>
        public Func<object, bool> ItemPredicate { get; set; }

        public override string Name
        {
            get
            {
                EnsureHeader();
                return _name;
            }
        }

        public override Version Version
        {
            get
            {
                EnsureHeader();
                return _version;
            }
        }

        #endregion

        #region Methods

        public override IQueryable<T> Query<T>()
        {
            return Load().OfType<T>().ToList().AsQueryable();
        }

        public override IEnumerable Query(Type type)
        {
            return Load().Where(item => type.IsInstanceOfType(item)).ToList();
        }

        /// <summary>
        /// Drops the loaded items; the next query reads the document again.
        /// </summary>
        public virtual void Close()
        {
            lock (_lock)
            {
                _items = null;
            }
        }

        /// <summary>
        /// Opens the stream that holds the document, or returns null when there is none.
        /// </summary>
        protected abstract Stream OpenRead();

        /// <summary>
        /// Writes <paramref name="items"/> under <paramref name="name"/> and
        /// <paramref name="version"/> to <paramref name="stream"/>.
        /// </summary>
        protected void WriteDocument(Stream stream, IEnumerable items, string name, Version version)
        {
            Content content = new Content
            {
                Name = name,
                Version = version,
                Items = items.Cast<object>().ToArray()
            };

            using (XmlWriter xmlWriter = XmlWriter.Create(stream, new XmlWriterSettings { CloseOutput = false }))
            {
                Writer.Write(xmlWriter, content);
            }

            lock (_lock)
            {
                _items = null;
                _name = name;
                _version = version;
                _headerLoaded = true;
            }
        }

        private void EnsureHeader()
        {
            if (!_headerLoaded)
            {
                Load();
            }
        }

        /// <summary>
        /// Reads the document once and keeps its items until <see cref="Close"/>. A missing
        /// document gives no items.
        /// </summary>
        private List<object> Load()
        {
            lock (_lock)
            {
                if (_items != null)
                {
                    return _items;
                }

                List<object> items = new List<object>();
                using (Stream stream = OpenRead())
                {
                    if (stream != null)
                    {
                        Content content = ReadContent(stream);
                        _name = content.Name;
                        _version = content.Version;
                        Func<object, bool> predicate = ItemPredicate;

                        foreach (object item in content.Items)
                        {
                            if (item != null && (predicate == null || predicate(item)))
                            {
                                items.Add(item);
                            }
                        }
                    }
                }

                _headerLoaded = true;
                _items = items;
                return items;
            }
        }

        private Content ReadContent(Stream stream)
        {
            Reader.Initializators.Insert(0, Content.AddActivators);
            try
            {
                using (XmlReader xmlReader = XmlReader.Create(stream))
                {
                    Reader.Read(xmlReader);
                }
                return Reader.Deserialize() as Content ?? throw new InvalidDataException("The document holds no data source content.");
            }
            finally
            {
                Reader.Initializators.Remove(Content.AddActivators);
            }
        }

        #endregion

        #region Class Content

        /// <summary>
        /// The root of the document: name and version of the data and its items.
        /// </summary>
        private sealed class Content : ISerializable
        {
            public string Name { get; set; }

            public Version Version { get; set; }

            public object[] Items { get; set; }

            public void Serialize(ISerializationData data)
            {
                data.Add(Name, nameof(Name));
                data.Add(Version?.ToString(), nameof(Version));
                data.AddArray(Items, nameof(Items), false, SerializationType.Reference);
            }

            internal static void AddActivators(IReader reader)
            {
                reader.Activators[typeof(Content).ToString()] = new Activator();
            }

            public class Activator : IObjectActivator
            {
                public bool CanFillProperties => false;

                public object CreateObject(IDeserializationData data)
                {
                    string version = data.GetPropertyValue<string>(nameof(Version), null);
                    IEnumerable items = data.GetPropertyValue(nameof(Items), null) as IEnumerable;

                    return new Content
                    {
                        Name = data.GetPropertyValue<string>(nameof(Name), null),
                        Version = version == null ? null : new Version(version),
                        Items = items?.Cast<object>().ToArray() ?? new object[0]
                    };
                }

                public void FillProperties(IDeserializationData data, object item)
                {
                }
            }
        }

        #endregion
    }
}
